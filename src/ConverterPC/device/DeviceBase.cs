/*
 * Holds static lookup tables that map GamepadKeys values to display labels and to pairs of image
 * URIs. There is one name table and one image table for each of the XB, PS and SW layouts, and
 * within each layout the two tables hold the same key set. Nothing in the class computes anything:
 * callers pick the table pair for the active layout and index it with a key. Key coverage differs
 * by layout, so a key present in one table can be missing from another.
 */
#nullable disable

#region

using System.Collections.Generic;

#endregion

namespace ConverterPC.device
{
    /// <summary>
    /// Has no instance members; all state lives in the static tables, which are public and not
    /// readonly, so reassigning or editing one changes what every caller sees.
    /// </summary>
    public class DeviceBase
    {
        /// <summary>
        /// Holds 26 keys: face buttons, d-pad, stick clicks, bumpers and triggers, four paddles,
        /// and eight stick directions. Labels are plain display text, e.g. KEY_L2 reads "Left
        /// Trigger" here, while the same key reads "L2" in Dict_PS_KeyName and "ZL Button" in
        /// Dict_SW_KeyName.
        /// </summary>
        public static Dictionary<GamepadKeys, string> Dict_XB_KeyName = new Dictionary<GamepadKeys, string>
        {
            { GamepadKeys.KEY_CROSS, "A" },
            { GamepadKeys.KEY_CIRCLE, "B" },
            { GamepadKeys.KEY_SQUARE, "X" },
            { GamepadKeys.KEY_TRIANGLE, "Y" },
            { GamepadKeys.KEY_DPAD_UP, "↑" },
            { GamepadKeys.KEY_DPAD_RIGHT, "→" },
            { GamepadKeys.KEY_DPAD_DOWN, "↓" },
            { GamepadKeys.KEY_DPAD_LEFT, "←" },
            { GamepadKeys.KEY_L3, "Left Stick Button" },
            { GamepadKeys.KEY_R3, "Right Stick Button" },
            { GamepadKeys.KEY_L1, "Left Bumper" },
            { GamepadKeys.KEY_L2, "Left Trigger" },
            { GamepadKeys.KEY_R1, "Right Bumper" },
            { GamepadKeys.KEY_R2, "Right Trigger" },
            { GamepadKeys.KEY_PADDLE1, "P1 Paddle" },
            { GamepadKeys.KEY_PADDLE2, "P2 Paddle" },
            { GamepadKeys.KEY_PADDLE3, "P3 Paddle" },
            { GamepadKeys.KEY_PADDLE4, "P4 Paddle" },
            { GamepadKeys.KEY_L_STICK_LEFT, "Left Stick ←" },
            { GamepadKeys.KEY_L_STICK_RIGHT, "Left Stick →" },
            { GamepadKeys.KEY_L_STICK_UP, "Left Stick ↑" },
            { GamepadKeys.KEY_L_STICK_DOWN, "Left Stick ↓" },
            { GamepadKeys.KEY_R_STICK_LEFT, "Right Stick ←" },
            { GamepadKeys.KEY_R_STICK_RIGHT, "Right Stick →" },
            { GamepadKeys.KEY_R_STICK_UP, "Right Stick ↑" },
            { GamepadKeys.KEY_R_STICK_DOWN, "Right Stick ↓" }
        };

        /// <summary>
        /// Holds the same 26 keys as Dict_XB_KeyName, so any key with an XB label also has images.
        /// Each list holds two pack URIs: index 0 is the plain image and index 1 is the _select
        /// variant, e.g. Dict_XB_KeyImage[GamepadKeys.KEY_CROSS][1] ends in A_select.png. Code that
        /// reads index 1 relies on every list keeping exactly this order and count.
        /// </summary>
        public static Dictionary<GamepadKeys, List<string>> Dict_XB_KeyImage =
            new Dictionary<GamepadKeys, List<string>>
            {
                {
                    GamepadKeys.KEY_CROSS, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/A.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/A_select.png"}
                },
                {
                    GamepadKeys.KEY_CIRCLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/B.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/B_select.png"}
                },
                {
                    GamepadKeys.KEY_SQUARE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/X.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/X_select.png"}
                },
                {
                    GamepadKeys.KEY_TRIANGLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/Y.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/Y_select.png"}
                },
                {
                    GamepadKeys.KEY_L3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/LS.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/LS_select.png"}
                },
                {
                    GamepadKeys.KEY_R3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/RS.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/RS_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/top.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/top_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/right.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/right_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/down.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/down_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/left.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/left_select.png"}
                },
                {
                    GamepadKeys.KEY_L1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/lb.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/lb_select.png"}
                },
                {
                    GamepadKeys.KEY_L2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/lt.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/lt_select.png"}
                },
                {
                    GamepadKeys.KEY_R1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/rb.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/rb_select.png"}
                },
                {
                    GamepadKeys.KEY_R2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/rt.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/rt_select.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/p1.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/p1_select.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/p2.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/p2_select.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/p3.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/p3_select.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE4, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/p4.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/p4_select.png"}
                },

                {
                    GamepadKeys.KEY_L_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/left_stick_left_select.png"}
                },

                {
                    GamepadKeys.KEY_R_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/xb/right_stick_left_select.png"}
                },
            };

        /// <summary>
        /// Holds 22 keys and no paddle entries, so Dict_PS_KeyName[GamepadKeys.KEY_PADDLE1] throws
        /// KeyNotFoundException; callers that cover paddles must use TryGetValue or ContainsKey.
        /// Face buttons are labelled with symbol characters instead of letters.
        /// </summary>
        public static Dictionary<GamepadKeys, string> Dict_PS_KeyName = new Dictionary<GamepadKeys, string>
        {
            { GamepadKeys.KEY_CROSS, "✕" },
            { GamepadKeys.KEY_CIRCLE, "◯" },
            { GamepadKeys.KEY_SQUARE, "☐" },
            { GamepadKeys.KEY_TRIANGLE, "ㅿ" },
            { GamepadKeys.KEY_DPAD_UP, "↑" },
            { GamepadKeys.KEY_DPAD_RIGHT, "→" },
            { GamepadKeys.KEY_DPAD_DOWN, "↓" },
            { GamepadKeys.KEY_DPAD_LEFT, "←" },

            { GamepadKeys.KEY_L3, "L3" },
            { GamepadKeys.KEY_R3, "R3" },
            { GamepadKeys.KEY_L1, "L1" },
            { GamepadKeys.KEY_L2, "L2" },
            { GamepadKeys.KEY_R1, "R1" },
            { GamepadKeys.KEY_R2, "R2" },

            { GamepadKeys.KEY_L_STICK_LEFT, "Left Stick ←" },
            { GamepadKeys.KEY_L_STICK_RIGHT, "Left Stick →" },
            { GamepadKeys.KEY_L_STICK_UP, "Left Stick ↑" },
            { GamepadKeys.KEY_L_STICK_DOWN, "Left Stick ↓" },
            { GamepadKeys.KEY_R_STICK_LEFT, "Right Stick ←" },
            { GamepadKeys.KEY_R_STICK_RIGHT, "Right Stick →" },
            { GamepadKeys.KEY_R_STICK_UP, "Right Stick ↑" },
            { GamepadKeys.KEY_R_STICK_DOWN, "Right Stick ↓" }
        };

        /// <summary>
        /// Holds the same 22 keys as Dict_PS_KeyName, with the same plain-then-_select order under
        /// images/ps. Because the name and image key sets are equal, a caller that found a label
        /// can also index the image list.
        /// </summary>
        public static Dictionary<GamepadKeys, List<string>> Dict_PS_KeyImage =
            new Dictionary<GamepadKeys, List<string>>
            {
                {
                    GamepadKeys.KEY_CROSS, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/cross.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/cross_select.png"}
                },
                {
                    GamepadKeys.KEY_CIRCLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/circle.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/circle_select.png"}
                },
                {
                    GamepadKeys.KEY_SQUARE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/square.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/square_select.png"}
                },
                {
                    GamepadKeys.KEY_TRIANGLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/triangle.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/triangle_select.png"}
                },
                {
                    GamepadKeys.KEY_L3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/L3.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/L3_select.png"}
                },
                {
                    GamepadKeys.KEY_R3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/R3.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/R3_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/up.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/up_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/right.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/right_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/down.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/down_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/left.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/left_select.png"}
                },
                {
                    GamepadKeys.KEY_L1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/L1.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/L1_select.png"}
                },
                {
                    GamepadKeys.KEY_L2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/L2.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/L2_select.png"}
                },
                {
                    GamepadKeys.KEY_R1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/R1.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/R1_select.png"}
                },
                {
                    GamepadKeys.KEY_R2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/R2.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/R2_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/left_stick_left_select.png"}
                },

                {
                    GamepadKeys.KEY_R_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/ps/right_stick_left_select.png"}
                },
            };

        /// <summary>
        /// Holds 24 keys: the XB set without KEY_PADDLE2 and KEY_PADDLE4. The face-button letters
        /// differ from Dict_XB_KeyName: KEY_CROSS reads "B" here but "A" there, and KEY_SQUARE
        /// reads "Y" here but "X" there, so a label has to come from the table of the active
        /// layout.
        /// </summary>
        public static Dictionary<GamepadKeys, string> Dict_SW_KeyName = new Dictionary<GamepadKeys, string>
        {
            { GamepadKeys.KEY_CROSS, "B" },
            { GamepadKeys.KEY_CIRCLE, "A" },
            { GamepadKeys.KEY_SQUARE, "Y" },
            { GamepadKeys.KEY_TRIANGLE, "X" },
            { GamepadKeys.KEY_DPAD_UP, "↑" },
            { GamepadKeys.KEY_DPAD_RIGHT, "→" },
            { GamepadKeys.KEY_DPAD_DOWN, "↓" },
            { GamepadKeys.KEY_DPAD_LEFT, "←" },
            { GamepadKeys.KEY_L3, "Left Stick Button" },
            { GamepadKeys.KEY_R3, "Right Stick Button" },
            { GamepadKeys.KEY_L1, "L Button" },
            { GamepadKeys.KEY_L2, "ZL Button" },
            { GamepadKeys.KEY_R1, "R Button" },
            { GamepadKeys.KEY_R2, "ZR Button" },
            { GamepadKeys.KEY_L_STICK_LEFT, "Left Stick ←" },
            { GamepadKeys.KEY_L_STICK_RIGHT, "Left Stick →" },
            { GamepadKeys.KEY_L_STICK_UP, "Left Stick ↑" },
            { GamepadKeys.KEY_L_STICK_DOWN, "Left Stick ↓" },
            { GamepadKeys.KEY_R_STICK_LEFT, "Right Stick ←" },
            { GamepadKeys.KEY_R_STICK_RIGHT, "Right Stick →" },
            { GamepadKeys.KEY_R_STICK_UP, "Right Stick ↑" },
            { GamepadKeys.KEY_R_STICK_DOWN, "Right Stick ↓" },
            { GamepadKeys.KEY_PADDLE1, "GR Button" },
            { GamepadKeys.KEY_PADDLE3, "GL Button" }
        };

        /// <summary>
        /// Holds the same 24 keys as Dict_SW_KeyName. Most lists follow the plain-then-_select
        /// pattern, but the two paddle entries pair GRR/GRY and GLR/GLY files instead. Code that
        /// builds a selected path by appending _select to the first entry would not find these
        /// files, while reading index 1 does.
        /// </summary>
        public static Dictionary<GamepadKeys, List<string>> Dict_SW_KeyImage =
            new Dictionary<GamepadKeys, List<string>>
            {
                {
                    GamepadKeys.KEY_CROSS, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/B.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/B_select.png"}
                },
                {
                    GamepadKeys.KEY_CIRCLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/A.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/A_select.png"}
                },
                {
                    GamepadKeys.KEY_SQUARE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/Y.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/Y_select.png"}
                },
                {
                    GamepadKeys.KEY_TRIANGLE, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/X.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/X_select.png"}
                },
                {
                    GamepadKeys.KEY_L3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/LS.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/LS_select.png"}
                },
                {
                    GamepadKeys.KEY_R3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/RS.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/RS_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/up.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/up_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/right.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/right_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/down.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/down_select.png"}
                },
                {
                    GamepadKeys.KEY_DPAD_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/left.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/left_select.png"}
                },
                {
                    GamepadKeys.KEY_L1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/L.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/L_select.png"}
                },
                {
                    GamepadKeys.KEY_L2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/ZL.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/ZL_select.png"}
                },
                {
                    GamepadKeys.KEY_R1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/R.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/R_select.png"}
                },
                {
                    GamepadKeys.KEY_R2, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/ZR.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/ZR_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_L_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/left_stick_left_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_UP, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_up.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_up_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_RIGHT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_right.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_right_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_DOWN, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_down.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_down_select.png"}
                },
                {
                    GamepadKeys.KEY_R_STICK_LEFT, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_left.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/right_stick_left_select.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE1, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/GRR.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/GRY.png"}
                },
                {
                    GamepadKeys.KEY_PADDLE3, new List<string>
                        {"pack://application:,,,/Bramezo Converter Center;component/images/sw/GLR.png", "pack://application:,,,/Bramezo Converter Center;component/images/sw/GLY.png"}
                },
            };
    }
}
