/*
 * Gamepad inputs as single-bit flags of a 32-bit mask, so keys combine with bitwise OR.
 */
namespace ConverterPC.device
{
    /// <summary>
    /// Gamepad keys as bits of the converter's key mask
    /// </summary>
    public enum GamepadKeys : uint
    {
        /// <summary>
        /// Bits 0, 3, 16, 17, 30 and 31 have no name here.
        /// </summary>
        KEY_L3 = 0x2,
        KEY_R3 = 0x4,
        KEY_DPAD_UP = 0x10,
        KEY_DPAD_RIGHT = 0x20,
        KEY_DPAD_DOWN = 0x40,
        KEY_DPAD_LEFT = 0x80,
        KEY_L2 = 0x100,
        KEY_R2 = 0x200,
        KEY_L1 = 0x400,
        KEY_R1 = 0x800,
        KEY_TRIANGLE = 0x1000,
        KEY_CIRCLE = 0x2000,
        KEY_CROSS = 0x4000,
        KEY_SQUARE = 0x8000,
        KEY_PADDLE1 = 0x40000,
        KEY_PADDLE2 = 0x80000,
        KEY_PADDLE3 = 0x100000,
        KEY_PADDLE4 = 0x200000,

        // sticks sort after every button
        KEY_L_STICK_LEFT = 1u << 22,
        KEY_L_STICK_RIGHT = 1u << 23,
        KEY_L_STICK_UP = 1u << 24,
        KEY_L_STICK_DOWN = 1u << 25,
        /// <summary>
        /// Right-stick directions take bits 26 to 29, so KEY_R_STICK_DOWN is 0x20000000.
        /// </summary>
        KEY_R_STICK_LEFT = 1u << 26,
        KEY_R_STICK_RIGHT = 1u << 27,
        KEY_R_STICK_UP = 1u << 28,
        KEY_R_STICK_DOWN = 1u << 29
    }
}
