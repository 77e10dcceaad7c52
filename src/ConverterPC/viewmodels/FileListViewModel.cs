/*
 * Lists the XML profiles stored in the Profiles folder and lets the user create, import, rename,
 * export, edit and delete them. GetProfiles rebuilds ProfileList from disk and gives each
 * FileItemModel callbacks bound to its own file path; imports and renames call it again to
 * refresh. New and edited profiles open a SettingPage, created by reflection, filled with USB
 * device 0's name and function state, and shown by assigning
 * StaticNotifyPropertyHelper.CurrentPage. Imported .trm files are decoded from fixed byte offsets
 * into a Configs and saved as XML. The item classes at the end hold turbo, remap and macro entries
 * and forward their button commands to callbacks.
 */
using ConverterPC.device;
using ConverterPC.dialogs;
using ConverterPC.models;
using ConverterPC.pages;
using ConverterPC.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Resources = ConverterPC.Properties.Resources;

namespace ConverterPC.viewmodels
{
    class FileListViewModel : PropertyBase.NotifyPropertyBase
    {
        ObservableCollection<FileItemModel> profileList;
        /// <summary>
        /// Maps each controller type to the pack URI of the image shown beside a profile;
        /// GetProfiles looks up the type stored in each file.
        /// </summary>
        Dictionary<ControllerType, string> ControllerDict = new Dictionary<ControllerType, string>
        {
            { ControllerType.XB, "pack://application:,,,/Bramezo Converter Center;component/images/controllers_xbox.png"},
            { ControllerType.PS, "pack://application:,,,/Bramezo Converter Center;component/images/controllers_ps.png"},
            { ControllerType.SW, "pack://application:,,,/Bramezo Converter Center;component/images/controllers_switch.png"}
        };
        /// <summary>
        /// Built as device 0's name, " - ", then its version; if that entry is null, both parts are
        /// null and the text is just " - ".
        /// </summary>
        string deviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " + MainWindow.UsbDeviceIndexer[0]?.Version;

        public FileListViewModel()
        {
            GetProfiles();

            // Assigning replaces any earlier handler on the shared helper. Only DEVICE_PLUG
            // refreshes the name; other statuses keep the last text.
            StaticNotifyPropertyHelper.CurrentStatusChanged = new Action<DeviceStatus>((status) =>
            {
                if (status != DeviceStatus.DEVICE_PLUG) return;

                DeviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " + MainWindow.UsbDeviceIndexer[0]?.Version;
            });
        }

        /// <summary>
        /// 配置文件列表
        /// </summary>
        public ObservableCollection<FileItemModel> ProfileList
        {
            get => profileList;
            set
            {
                if (profileList != value)
                {
                    SetProperty(ref profileList, value);
                }
            }
        }

        /// <summary>
        /// 当前连接的设备
        /// </summary>
        public string DeviceName
        {
            get => deviceName;
            set
            {
                if (deviceName != value)
                {
                    SetProperty(ref deviceName, value);
                }
            }
        }

        /// <summary>
        /// 新建配置文件
        /// </summary>
        public ICommand NewFileCommand => new CommandBase.RelayCommand((parm) =>
        {
            // Each read of NewFileCommand builds a fresh RelayCommand. The dialog supplies the
            // profile name and controller, and cancelling ends the command with nothing written.
            SaveConfigWindow saveConfigWindow = new SaveConfigWindow();
            saveConfigWindow.Owner = System.Windows.Application.Current.MainWindow;
            if (saveConfigWindow.ShowDialog() == false) return;

            Configs config = new Configs()
            {
                ControllerType = (int)saveConfigWindow.Controller
            };
            // The new profile is written to disk, holding only its controller type, before the
            // page opens, so it is in Profiles even if editing goes no further.
            SerializeClass.SerializeToXml($"Profiles/{saveConfigWindow.ConfigName}.xml", config);

            // SettingPage is created by reflection with the name, the config and true; EditFile
            // makes the same call with false. The next two lines need the page's DataContext to be
            // a SettingViewModel.
            FrameworkElement settingPage = Activator.CreateInstance(Type.GetType("ConverterPC.pages.SettingPage"), saveConfigWindow.ConfigName, config, true) as FrameworkElement;

            ((SettingViewModel)settingPage.DataContext).DeviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " + MainWindow.UsbDeviceIndexer[0]?.Version;
            ((SettingViewModel)settingPage.DataContext).CheckFunctionEnState(MainWindow.UsbDeviceIndexer[0]?.FunctionEnState);

            // Assigning the shared CurrentPage is what shows the page.
            StaticNotifyPropertyHelper.CurrentPage = settingPage;
        });

        /// <summary>
        /// 导入配置文件
        /// </summary>
        public ICommand ImportFileCommand => new CommandBase.RelayCommand((param) =>
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The first filter entry admits both formats. The chosen file's extension, lowercased,
            // picks the import path below, so ".XML" also matches; any other extension is ignored.
            openFileDialog.Filter = "Support Files|*.trm;*.xml|Converter PC|*.xml|User Profile Settings|*.trm";
            if (openFileDialog.ShowDialog() == false) return;

            switch (Path.GetExtension(openFileDialog.FileName).Trim().ToLower())
            {
                case ".trm":
                    // Decodes the binary file and writes Profiles/<name>.xml from it.
                    ParseTRMFile(openFileDialog.FileName);
                    break;

                case ".xml":
                    // Deserializing first rejects a file that does not read as Configs, showing a
                    // message and copying nothing.
                    Configs configs = SerializeClass.DeserializeFromXml<Configs>(openFileDialog.FileName);
                    if (configs == null)
                    {
                        MessageBox.Show(Resources.MsgText_4, Resources.Title, MessageBoxButton.OK);
                    }
                    else if (File.Exists($"Profiles/{Path.GetFileName(openFileDialog.FileName)}"))
                    {
                        // An existing profile with the same file name is not overwritten; the user
                        // is told instead.
                        MessageBox.Show($"{Path.GetFileNameWithoutExtension(openFileDialog.FileName)} {Resources.MsgText_1}", Resources.Title, MessageBoxButton.OK);
                    }
                    else
                    {
                        // The imported XML is copied unchanged under its own file name.
                        File.Copy(openFileDialog.FileName, $"Profiles/{Path.GetFileName(openFileDialog.FileName)}");
                    }
                    break;
            }

            // Runs after every branch, including a failed import, so the list reflects the folder
            // after any import attempt.
            GetProfiles();
        });

        /// <summary>
        /// 获取配置文件列表
        /// </summary>
        void GetProfiles()
        {
            // The collection is created once, then cleared and refilled, so bindings to
            // ProfileList keep the same instance.
            if (ProfileList == null)
            {
                ProfileList = new ObservableCollection<FileItemModel>();
            }

            ProfileList.Clear();

            // Every file in Profiles is tried; any that fail to deserialize are skipped without a
            // message.
            Directory.GetFiles("Profiles").ToList().ForEach(path =>
            {
                FileInfo fileInfo = new FileInfo(path);
                Configs configs = SerializeClass.DeserializeFromXml<Configs>(path);
                if (configs == null) return;

                ProfileList.Add(new FileItemModel()
                {
                    FileName = Path.GetFileNameWithoutExtension(path),
                    CreationTime = File.GetCreationTime(path).ToString(),
                    FileSize = FileSizeToString(fileInfo.Length),
                    ControllerImage = ControllerDict[(ControllerType)configs.ControllerType],
                    FileNameChangedAction = (item, newName) =>
                    {
                        // Each lambda captures this file's path, so an item's rename, export, edit
                        // and delete act on the file it was built from. After a rename,
                        // GetProfiles rebuilds the items with their new paths.
                        FileRename(item, path, newName);
                    },
                    ExportAction = () =>
                    {
                        ExportFile(path);
                    },
                    EditAction = () =>
                    {
                        EditFile(path);
                    },
                    DeleteAction = (x) =>
                    {
                        DeleteFile(x, path);
                    }
                });
            });
        }

        /// <summary>
        /// Integer division rounds down: 0 to 1023 bytes show as 1 KB, 1536 bytes as 1 KB, and
        /// 5,000,000 bytes as 4 MB. A negative size gives null.
        /// </summary>
        string FileSizeToString(long size)
        {
            string sizeShow = null;
            if (size < 0)
            {
                sizeShow = null;
            }
            else if (size < 1024)
            {
                sizeShow = "1 KB";  // 最小单位
            }
            else if (size >= 1024 && size < 1024 * 1024)       // 小于1M KB为单位
            {
                sizeShow = string.Format("{0} KB", size / 1024);
            }
            else                                                // M为单位
            {
                sizeShow = string.Format("{0} MB", size / (1024 * 1024));
            }

            return sizeShow;
        }

        /// <summary>
        /// 文件重命名
        /// </summary>
        void FileRename(FileItemModel item, string oldFullName, string newFileName)
        {
            string oldFileName = Path.GetFileNameWithoutExtension(oldFullName);

            // Keeping the same name does nothing.
            if (oldFileName == newFileName) return;

            // Globals.DoRename receives names without extension. If it fails, the edited name on
            // the item is set back to the old one and the list is not reloaded.
            if (!Globals.DoRename(oldFileName, newFileName))
            {
                item.FileName = oldFileName;
                return;
            }

            GetProfiles();
        }

        /// <summary>
        /// 导出配置文件
        /// </summary>
        void ExportFile(string path)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Config File|*.xml";
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(path);
            if (saveFileDialog.ShowDialog() == false) return;

            // Passing true lets an existing destination file be replaced.
            File.Copy(path, saveFileDialog.FileName, true);
        }

        /// <summary>
        /// 编辑配置文件
        /// </summary>
        void EditFile(string path)
        {
            string configName = Path.GetFileNameWithoutExtension(path);
            Configs config = SerializeClass.DeserializeFromXml<Configs>(path);
            // Unlike NewFileCommand, the page gets the config read from disk, with false as the
            // last argument.
            FrameworkElement settingPage = Activator.CreateInstance(Type.GetType("ConverterPC.pages.SettingPage"), configName, config, false) as FrameworkElement;

            ((SettingViewModel)settingPage.DataContext).DeviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " + MainWindow.UsbDeviceIndexer[0]?.Version;
            ((SettingViewModel)settingPage.DataContext).CheckFunctionEnState(MainWindow.UsbDeviceIndexer[0]?.FunctionEnState);

            StaticNotifyPropertyHelper.CurrentPage = settingPage;
        }

        /// <summary>
        /// 删除配置文件
        /// </summary>
        void DeleteFile(FileItemModel fileModel, string path)
        {
            string msg = string.Empty;
            string selectedLanguage = Settings.Default.Lang;
            // For ja-JP and ko-KR the quoted file name goes before the message text; for every
            // other language it goes after.
            if (selectedLanguage == "ja-JP" || selectedLanguage == "ko-KR")
            {
                msg = $"\"{Path.GetFileNameWithoutExtension(path)}\" {Resources.Tip_DeleteFile}";
            }
            else
            {
                msg = $"{Resources.Tip_DeleteFile} \"{Path.GetFileNameWithoutExtension(path)}\"";
            }

            // Any answer other than Yes cancels, and nothing is removed.
            if (MessageBox.Show(msg, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;

            // The item is removed from the list directly instead of reloading, and then the file
            // is deleted.
            ProfileList.Remove(fileModel);
            File.Delete(path);
        }

        /// <summary>
        /// 解码脚本文件
        /// </summary>
        void ParseTRMFile(string path)
        {
            byte[] fileBytes = new byte[] { };
            // Reads the whole file in 1024-byte chunks, appending each to fileBytes; a 3000-byte
            // file takes reads of 1024, 1024 and 952 bytes.
            using (FileStream fsOpen = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                byte[] buffer = new byte[1024];
                int num = 0;
                while ((num = fsOpen.Read(buffer, 0, buffer.Length)) > 0)
                {
                    byte[] readBytes = new byte[num];
                    Array.Copy(buffer, readBytes, num);
                    fileBytes = fileBytes.Concat(readBytes).ToArray();
                }

                fsOpen.Flush();
                fsOpen.Close();
            }

            // Three fixed regions of the file, at offsets 56, 112 and 280, hold the turbo, remap
            // and macro data.
            byte[] turboArray = fileBytes.SubArray(56, 56);
            byte[] remapArray = fileBytes.SubArray(112, 168);
            byte[] macroArray = fileBytes.SubArray(280, 56);

            // Every GamepadKeys value in declaration order. The turbo, remap and macro loops test
            // each one as a bit flag.
            GamepadKeys[] keyArray = Enum.GetValues(typeof(GamepadKeys)).Cast<GamepadKeys>().ToArray();
            Configs config = new Configs();
            if (config.Turbo == null) config.Turbo = new List<TurboItem>();
            // Bytes 0 to 3 form a little-endian 32-bit word: bytes 01 02 00 00 give 1 + (2 << 8) =
            // 513.
            int turboKey = turboArray[0] + (turboArray[1] << 8) + (turboArray[2] << 16) + (turboArray[3] << 24);
            foreach (GamepadKeys key in keyArray)
            {
                // D-pad directions never become turbo entries.
                if (key == GamepadKeys.KEY_DPAD_UP || key == GamepadKeys.KEY_DPAD_RIGHT || key == GamepadKeys.KEY_DPAD_DOWN || key == GamepadKeys.KEY_DPAD_LEFT) continue;
                // A key counts as turbo when all its bits are set in the word. Each such key gets
                // the same speed, byte 4 times 5, so a byte value of 4 gives 20.
                if (((int)key & turboKey) == (int)key)
                {
                    config.Turbo.Add(new TurboItem()
                    {
                        KeyValue = (uint)key,
                        Speed = turboArray[4] * 5,
                    });
                }
            }

            if (config.Remap == null) config.Remap = new List<RemapItem>();
            // Splits the remap region into 4-byte groups, indexed by position.
            byte[][] remapTotalList = Enumerable.Range(0, remapArray.Length / 4).Select(i => remapArray.Skip(i * 4).Take(4).ToArray()).ToArray();
            // Keeps groups 0 to 21 except 0, 3, 16 and 17, eighteen in all, and turns each into a
            // little-endian word. The word at list position i is paired with keyArray[i] in the
            // loop below.
            List<int> remapKeyList = remapTotalList.Where(x => Array.IndexOf(remapTotalList, x) != 0 && Array.IndexOf(remapTotalList, x) != 3 && Array.IndexOf(remapTotalList, x) != 16 && Array.IndexOf(remapTotalList, x) != 17 && Array.IndexOf(remapTotalList, x) <= 21).Select(y => y[0] + (y[1] << 8) + (y[2] << 16) + (y[3] << 24)).ToList();
            for (int i = 0; i < keyArray.Length; i++)
            {
                // Stick directions are never remapped. Any other key gets an entry only when its
                // own bits are missing from its word, meaning it is not mapped to itself.
                if (keyArray[i] != GamepadKeys.KEY_L_STICK_LEFT && keyArray[i] != GamepadKeys.KEY_L_STICK_RIGHT && keyArray[i] != GamepadKeys.KEY_L_STICK_UP && keyArray[i] != GamepadKeys.KEY_L_STICK_DOWN && keyArray[i] != GamepadKeys.KEY_R_STICK_LEFT && keyArray[i] != GamepadKeys.KEY_R_STICK_RIGHT && keyArray[i] != GamepadKeys.KEY_R_STICK_UP && keyArray[i] != GamepadKeys.KEY_R_STICK_DOWN && (remapKeyList[i] & (uint)keyArray[i]) != (uint)keyArray[i])
                {
                    RemapItem remap = new RemapItem();
                    if (remap.RemapKeys == null) remap.RemapKeys = new List<uint>();
                    remap.KeyValue = (uint)keyArray[i];
                    foreach (GamepadKeys key in keyArray)
                    {
                        // Each key whose bits all appear in the word becomes a target of this
                        // remap.
                        if (((uint)key & remapKeyList[i]) == (uint)key)
                        {
                            remap.RemapKeys.Add((uint)key);
                        }
                    }
                    config.Remap.Add(remap);
                }
            }

            if (config.Macro == null) config.Macro = new List<MacroItem>();
            // Macro bytes 0 to 3 hold the trigger key as a little-endian word.
            config.MacroTriggerKey = (uint)(macroArray[0] + (macroArray[1] << 8) + (macroArray[2] << 16) + (macroArray[3] << 24));
            // Byte 4 stores the step count minus one, so 0 means one step.
            int macroStepNum = macroArray[4] + 1;
            // Steps start at byte 336 and take eight bytes each: a 4-byte key word, a 2-byte press
            // time and a 2-byte release time, all little-endian. Three steps span bytes 336 to
            // 359.
            byte[][] macroTotalList = fileBytes.SubArray(336, macroStepNum * 8).MacroStepArray();
            foreach (byte[] step in macroTotalList)
            {
                uint key = (uint)(step[0] + (step[1] << 8) + (step[2] << 16) + (step[3] << 24));
                int pressTime = step[4] + (step[5] << 8);
                int releaseTime = step[6] + (step[7] << 8);

                MacroItem macro = new MacroItem();
                if (macro.MacroKeys == null) macro.MacroKeys = new List<uint>();
                macro.PressTime = pressTime;
                macro.ReleaseTime = releaseTime;
                // Each key whose bits are all set in the step's word is pressed in that step.
                for (int i = 0; i < keyArray.Length; i++)
                {
                    if ((key & (uint)keyArray[i]) == (uint)keyArray[i])
                    {
                        macro.MacroKeys.Add((uint)keyArray[i]);
                    }
                }
                config.Macro.Add(macro);
            }

            // The decoded profile is saved under the .trm file's name with an .xml extension.
            SerializeClass.SerializeToXml($"Profiles/{Path.GetFileNameWithoutExtension(path)}.xml", config);
        }
    }

    /// <summary>
    /// 宏
    /// </summary>
    public class MacroItem : PropertyBase.NotifyPropertyBase
    {
        /// <summary>
        /// 编辑宏
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<MacroItem> EditMacro;

        /// <summary>
        /// 删除宏
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<MacroItem> DeleteMacro;

        /// <summary>
        /// 上移
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<MacroItem> MoveUp;

        /// <summary>
        /// 下移
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<MacroItem> MoveDown;

        /// <summary>
        /// The keys pressed in one macro step, each stored as a GamepadKeys value cast to uint.
        /// </summary>
        List<uint> macroKeys;
        /// <summary>
        /// 宏按钮
        /// </summary>
        public List<uint> MacroKeys
        {
            get => macroKeys;
            set
            {
                if (macroKeys != value)
                {
                    SetProperty(ref macroKeys, value);
                }
            }
        }

        /// <summary>
        /// Press duration for the step, read from two little-endian bytes when decoded from a .trm
        /// file.
        /// </summary>
        int pressTime;
        /// <summary>
        /// 按下时间
        /// </summary>
        public int PressTime
        {
            get => pressTime;
            set
            {
                if (pressTime != value)
                {
                    SetProperty(ref pressTime, value);
                }
            }
        }

        int releaseTime;
        /// <summary>
        /// 松开时间
        /// </summary>
        public int ReleaseTime
        {
            get => releaseTime;
            set
            {
                if (releaseTime != value)
                {
                    SetProperty(ref releaseTime, value);
                }
            }
        }

        /// <summary>
        /// Excluded from XML like the callback fields, so it is not stored with the profile.
        /// </summary>
        ControllerType controller;
        /// <summary>
        /// 功能映射场景，1.XB、2.PS、3.SW
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ControllerType Controller
        {
            get => controller;
            set
            {
                if (controller != value)
                {
                    SetProperty(ref controller, value);
                }
            }
        }

        /// <summary>
        /// 编辑集合中的宏
        /// </summary>
        public ICommand ButtonEdit => new CommandBase.RelayCommand((param) =>
        {
            // Each command only forwards to the callback assigned by the owner and does nothing
            // when none is set. Each property read returns a new command.
            EditMacro?.Invoke(this);
        });

        /// <summary>
        /// 删除集合中的宏
        /// </summary>
        public ICommand ButtonDelete => new CommandBase.RelayCommand((param) =>
        {
            DeleteMacro?.Invoke(this);
        });

        /// <summary>
        /// 上移
        /// </summary>
        public ICommand ButtonUp => new CommandBase.RelayCommand((param) =>
        {
            MoveUp?.Invoke(this);
        });

        /// <summary>
        /// 下移
        /// </summary>
        public ICommand ButtonDown => new CommandBase.RelayCommand((param) =>
        {
            MoveDown?.Invoke(this);
        });
    }

    /// <summary>
    /// 按键映射
    /// </summary>
    public class RemapItem : PropertyBase.NotifyPropertyBase
    {
        /// <summary>
        /// 编辑映射
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<RemapItem> EditRemap;

        /// <summary>
        /// 删除映射
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<RemapItem> DeleteRemap;

        /// <summary>
        /// The source key's GamepadKeys value, written as an XML attribute rather than an element.
        /// </summary>
        uint keyValue;
        /// <summary>
        /// 映射的按键
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public uint KeyValue
        {
            get => keyValue;
            set
            {
                if (keyValue != value)
                {
                    SetProperty(ref keyValue, value);
                }
            }
        }

        /// <summary>
        /// Targets the source key sends instead of itself; ParseTRMFile adds every key whose bits
        /// appear in the decoded word.
        /// </summary>
        List<uint> remapKeys;
        /// <summary>
        /// 集合按钮，（共11位）.索引值对应按键枚举值
        /// </summary>
        public List<uint> RemapKeys
        {
            get => remapKeys;
            set
            {
                if (remapKeys != value)
                {
                    SetProperty(ref remapKeys, value);
                }
            }
        }

        ControllerType controller;
        /// <summary>
        /// 功能映射场景，1.XB、2.PS、3.SW
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ControllerType Controller
        {
            get => controller;
            set
            {
                if (controller != value)
                {
                    SetProperty(ref controller, value);
                }
            }
        }

        /// <summary>
        /// 编辑按键映射
        /// </summary>
        public ICommand ButtonEdit => new CommandBase.RelayCommand((param) =>
        {
            // Forwards to EditRemap; does nothing if no callback was assigned.
            EditRemap?.Invoke(this);
        });

        /// <summary>
        /// 删除按键映射
        /// </summary>
        public ICommand ButtonDelete => new CommandBase.RelayCommand((param) =>
        {
            DeleteRemap?.Invoke(this);
        });
    }

    /// <summary>
    /// 连发
    /// </summary>
    public class TurboItem : PropertyBase.NotifyPropertyBase
    {
        /// <summary>
        /// 编辑连发
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<TurboItem> EditTurbo;

        /// <summary>
        /// 删除连发
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Action<TurboItem> DeleteTurbo;

        /// <summary>
        /// The turbo key's GamepadKeys value, written as an XML attribute.
        /// </summary>
        uint keyValue;
        /// <summary>
        /// 连发按键
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public uint KeyValue
        {
            get => keyValue;
            set
            {
                if (keyValue != value)
                {
                    SetProperty(ref keyValue, value);
                }
            }
        }

        /// <summary>
        /// A .trm import sets this to a byte value times 5, the same value for every turbo key in
        /// the file.
        /// </summary>
        int speed;
        /// <summary>
        /// 连发速度
        /// </summary>
        public int Speed
        {
            get => speed;
            set
            {
                if (speed != value)
                {
                    SetProperty(ref speed, value);
                }
            }
        }

        ControllerType controller;
        /// <summary>
        /// 功能映射场景，1.XB、2.PS、3.SW
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ControllerType Controller
        {
            get => controller;
            set
            {
                if (controller != value)
                {
                    SetProperty(ref controller, value);
                }
            }
        }

        /// <summary>
        /// 编辑连发按键
        /// </summary>
        public ICommand ButtonEdit => new CommandBase.RelayCommand((param) =>
        {
            // Forwards to EditTurbo; does nothing if no callback was assigned.
            EditTurbo?.Invoke(this);
        });

        /// <summary>
        /// 删除连发按键
        /// </summary>
        public ICommand ButtonDelete => new CommandBase.RelayCommand((param) =>
        {
            DeleteTurbo?.Invoke(this);
        });
    }
}
