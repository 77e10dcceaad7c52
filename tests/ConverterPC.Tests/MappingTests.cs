/*
 * Checks rules that need no device. It checks the bit layout of GamepadKeys and the byte-to-ratio
 * trigger lock map with its percent round trip. It checks that a macro area splits into eight-byte
 * steps. It runs Globals.DoRename against a temporary Profiles folder made the working directory.
 */
using System;
using System.IO;
using System.Linq;
using ConverterPC;
using ConverterPC.device;
using Xunit;

namespace ConverterPC.Tests
{
    /// <summary>
    /// The rules that reading, syncing and importing settings rest on
    /// </summary>
    public class MappingTests
    {
        [Fact]
        public void KeysFollowTheRemapSlotsAndSticksComeLast()
        {
            // the remap table's key slots once the on-board keys 0, 3, 16 and 17 are dropped
            int[] slots = { 1, 2, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 18, 19, 20, 21 };
            GamepadKeys[] keys = Enum.GetValues(typeof(GamepadKeys)).Cast<GamepadKeys>().ToArray();

            Assert.Equal(slots.Length + 8, keys.Length);
            for (int i = 0; i < slots.Length; i++)
            {
                // Key i must be the single bit 1 << slots[i]; for example the first key is 1u << 1
                // = 2 and the fifteenth is 1u << 18 = 262144.
                Assert.Equal(1u << slots[i], (uint)keys[i]);
            }
            // The eight values after the key bits must all be stick directions, judged by their
            // names.
            Assert.All(keys.Skip(slots.Length), key => Assert.Contains("_STICK_", key.ToString()));
        }

        [Fact]
        public void TriggerLockMapsBetweenByteAndRatio()
        {
            Assert.Equal(1.0, LockValueMapper.MapForward(0));
            Assert.Equal(0.25, LockValueMapper.MapForward(255));
            Assert.Equal(0, LockValueMapper.MapReverse(1.0));
            Assert.Equal(255, LockValueMapper.MapReverse(0.25));

            // a percent read from the converter is written back as the same percent
            for (int percent = 25; percent <= 100; percent++)
            {
                byte value = LockValueMapper.MapReverse(percent / 100.0);
                // For 40, MapReverse gives (0.4 - 1) * 255 / -0.75 = 204, and MapForward(204)
                // gives 1 - 0.75 * 0.8 = 0.4, so the percent survives the rounding to a byte.
                Assert.Equal(percent, (int)Math.Round(LockValueMapper.MapForward(value) * 100));
            }
        }

        [Fact]
        public void MacroStepsAreEightBytesAndEmptyStepsAreNone()
        {
            byte[] area = new byte[24];
            area[0] = 0x10;
            area[4] = 100;
            area[23] = 1;

            // Steps 0 and 2 hold nonzero bytes and step 1 is all zeros, so two steps come back in
            // order; an all-zero area gives none.
            byte[][] steps = area.MacroStepArray();

            Assert.Equal(2, steps.Length);
            Assert.Equal(area.SubArray(0, 8), steps[0]);
            Assert.Equal(area.SubArray(16, 8), steps[1]);
            Assert.Empty(new byte[8].MacroStepArray());
        }

        [Fact]
        public void RenameMovesTheProfileUnlessTheNameIsEmpty()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ConverterPC.Tests." + Guid.NewGuid().ToString("N"));
            string current = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "Profiles"));
            // The test's relative Profiles paths resolve against the working directory, so it is
            // moved to the temporary folder and restored in finally even when an assertion fails.
            Environment.CurrentDirectory = folder;
            try
            {
                File.WriteAllText("Profiles/old.xml", "<Configs/>");

                Assert.False(Globals.DoRename("old", " "));
                // The refused name leaves the original file in place.
                Assert.True(File.Exists("Profiles/old.xml"));

                Assert.True(Globals.DoRename("old", "new"));
                Assert.False(File.Exists("Profiles/old.xml"));
                Assert.Equal("<Configs/>", File.ReadAllText("Profiles/new.xml"));
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
        }
    }
}
