/*
 * Writes Configs profiles through SerializeClass and reads them back. xUnit makes a new instance
 * per test, so each test gets its own temporary folder. The folder is created in the constructor
 * and deleted recursively in Dispose. One test fills scalar settings and one entry each of turbo,
 * remap and macro lists, then compares every field after the round trip. The other shows that
 * well-formed XML with a different root reads as null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConverterPC;
using ConverterPC.device;
using ConverterPC.models;
using ConverterPC.viewmodels;
using Xunit;

namespace ConverterPC.Tests
{
    public class ProfileStoreTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps concurrent runs from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ConverterPC.Tests." + Guid.NewGuid().ToString("N"));

        public ProfileStoreTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ProfileWithTurboRemapAndMacroReadsBackEqual()
        {
            string path = Path.Combine(folder, "profile.xml");
            // Each list holds one item with all its fields set, so Assert.Single below also
            // catches items added or lost in reading.
            Configs configs = new Configs
            {
                ControllerType = (int)ControllerType.PS,
                GamepadShock = true,
                ShockValue = 2,
                DeadZone = true,
                DeadLeft = 0.25,
                LTLock = 40,
                MacroTriggerKey = (uint)GamepadKeys.KEY_PADDLE1,
                Turbo = new List<TurboItem> { new TurboItem { KeyValue = (uint)GamepadKeys.KEY_CROSS, Speed = 15 } },
                Remap = new List<RemapItem>
                {
                    new RemapItem { KeyValue = (uint)GamepadKeys.KEY_L1, RemapKeys = new List<uint> { (uint)GamepadKeys.KEY_R1, (uint)GamepadKeys.KEY_R2 } }
                },
                Macro = new List<MacroItem>
                {
                    new MacroItem { MacroKeys = new List<uint> { (uint)GamepadKeys.KEY_SQUARE }, PressTime = 120, ReleaseTime = 30 }
                }
            };

            SerializeClass.SerializeToXml(path, configs);
            Configs read = SerializeClass.DeserializeFromXml<Configs>(path);

            Assert.Equal(configs.ControllerType, read.ControllerType);
            Assert.True(read.GamepadShock);
            Assert.Equal(2, read.ShockValue);
            Assert.True(read.DeadZone);
            Assert.Equal(0.25, read.DeadLeft);
            Assert.Equal(40, read.LTLock);
            Assert.Equal(configs.MacroTriggerKey, read.MacroTriggerKey);
            TurboItem turbo = Assert.Single(read.Turbo);
            Assert.Equal((uint)GamepadKeys.KEY_CROSS, turbo.KeyValue);
            Assert.Equal(15, turbo.Speed);
            RemapItem remap = Assert.Single(read.Remap);
            Assert.Equal((uint)GamepadKeys.KEY_L1, remap.KeyValue);
            // Lists are compared element by element in order, so remap targets must keep their
            // order through the file.
            Assert.Equal(configs.Remap[0].RemapKeys, remap.RemapKeys);
            MacroItem macro = Assert.Single(read.Macro);
            Assert.Equal(configs.Macro[0].MacroKeys, macro.MacroKeys);
            Assert.Equal(120, macro.PressTime);
            Assert.Equal(30, macro.ReleaseTime);
        }

        [Fact]
        public void FileThatIsNotAProfileReadsAsNull()
        {
            string path = Path.Combine(folder, "other.xml");
            // The content is well-formed XML with another root, so the null stands for a file that
            // is not a profile rather than a broken one.
            File.WriteAllText(path, "<?xml version=\"1.0\"?><settings><volume>3</volume></settings>");

            Assert.Null(SerializeClass.DeserializeFromXml<Configs>(path));
        }
    }
}
