/*
 * View model for a converter's settings page. It mirrors one profile as bindable properties, and
 * most setters copy each value straight into ConfigsCloneObject, so that object must be assigned
 * before the setters run. ExitSaveConfirm compares that working copy with ConfigsOriginalObject to
 * detect unsaved edits. ParseData decodes a configuration block read from the device into the
 * properties and the turbo, remap and macro lists, and CombinData encodes the clone back into a
 * block for syncing. During a stick test a background task streams live reports into
 * RunReceiveGamepadData, and during macro recording a 20 ms timer drives
 * RunReceiveMacroRecordData, which turns button changes into timed macro steps. Both receive paths
 * share lockObject, and recorded steps are added to the bound collections through the dispatcher.
 */
using CommandBase;
using ConverterPC.device;
using ConverterPC.dialogs;
using ConverterPC.models;
using ConverterPC.Properties;
using ConverterPC.pages;
using Newtonsoft.Json.Serialization;
using Microsoft.Win32;
using PropertyBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;
using System.Diagnostics;

namespace ConverterPC.viewmodels
{
    internal class SettingViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Static, so every instance shares it. It keeps RunReceiveGamepadData and
        /// RunReceiveMacroRecordData from interleaving their updates of the shared key lists and
        /// cached values when they run on worker threads.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// When true, a change of DeviceName to a real device name makes the DeviceName setter ask
        /// whether to read the configuration from the device.
        /// </summary>
        public bool IsNewCreate { get; set; }

        /// <summary>
        /// Uses plain assignment for the status callback, so constructing another instance replaces
        /// any callback registered earlier.
        /// </summary>
        public SettingViewModel()
        {
            StaticNotifyPropertyHelper.CurrentStatusChanged = (DeviceStatus status) =>
            {
                // Clears all three capability flags first, so any status other than a plug leaves
                // them false.
                CheckFunctionEnState(null);

                if (status == DeviceStatus.DEVICE_PLUG)
                {
                    // Show DeviceName
                    DeviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " + MainWindow.UsbDeviceIndexer[0]?.Version;

                    // The flags are decoded from the same first device entry. When that entry is
                    // null, both the name and the flags fall back to their defaults: the name
                    // becomes " - " and the flags stay cleared.
                    CheckFunctionEnState(MainWindow.UsbDeviceIndexer[0]?.FunctionEnState);
                }
            };
        }

        /// <summary>
        /// Reads capability bits from the device's state bytes and needs at least two bytes. Bit
        /// value 16 of byte 0 sets NoSupportVirbration, bit value 32 of byte 0 sets
        /// NoSupportVirbrationLevel, and bit value 1 of byte 1 sets NoSupportTouchpad. For example,
        /// states[0] = 0x10 and states[1] = 0x01 turn on the vibration and touchpad flags.
        /// </summary>
        public void CheckFunctionEnState(byte[] states)
        {
            if (states == null)
            {
                NoSupportVirbration = false;
                NoSupportVirbrationLevel = false;
                NoSupportTouchpad = false;

                return;
            }

            NoSupportVirbration = ((states[0] & 16) == 16) ? true : false;

            // The level flag is only evaluated while vibration is reported as supported. Otherwise
            // it keeps its previous value, which is false right after the status callback's reset.
            if (!NoSupportVirbration)
                NoSupportVirbrationLevel = ((states[0] & 32) == 32) ? true : false;

            NoSupportTouchpad = ((states[1] & 1) == 1) ? true : false;
        }

        bool noSupportVibration;
        public bool NoSupportVirbration
        {
            get { return noSupportVibration; }
            set
            {
                // The equality check skips SetProperty when the value is unchanged, so bindings
                // only see real changes. The other plain properties follow the same pattern.
                if (noSupportVibration != value)
                {
                    SetProperty(ref noSupportVibration, value, "NoSupportVirbration");
                }
            }
        }

        bool noSupportVibrationLevel;
        public bool NoSupportVirbrationLevel
        {
            get { return noSupportVibrationLevel; }
            set
            {
                if (noSupportVibrationLevel != value)
                {
                    SetProperty(ref noSupportVibrationLevel, value, "NoSupportVirbrationLevel");
                }
            }
        }

        bool noSupportTouchpad;
        public bool NoSupportTouchpad
        {
            get { return noSupportTouchpad; }
            set
            {
                if (noSupportTouchpad != value)
                {
                    SetProperty(ref noSupportTouchpad, value, "NoSupportTouchpad");
                }
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (deviceName != value)
                {
                    SetProperty(ref deviceName, value, "DeviceName");

                    // Prompts only for a newly created profile, and only when a real name arrives.
                    // The bare separator " - " is what the status callback produces when the first
                    // device entry is null.
                    if (IsNewCreate)
                    {
                        if (!DeviceName.Equals(" - "))
                        {
                            AskReadData();
                        }
                    }
                }
            }
        }

        private string configName;
        public string ConfigName
        {
            get { return configName; }
            set
            {
                if (configName != value)
                {
                    SetProperty(ref configName, value, "ConfigName");
                };
            }
        }

        private bool isShock;
        public bool IsShock
        {
            get { return isShock; }
            set
            {
                if (isShock != value)
                {
                    SetProperty(ref isShock, value, "IsShock");
                }
                // Copied into the clone on every assignment, even an unchanged one, so the clone
                // always holds what ParseData or the view last set. The other profile-backed
                // setters below follow the same rule.
                ConfigsCloneObject.GamepadShock = value;
            }
        }

        private bool isAnalogZoom;
        public bool IsAnalogZoom
        {
            get { return isAnalogZoom; }
            set
            {
                if (isAnalogZoom != value)
                {
                    SetProperty(ref isAnalogZoom, value, "IsAnalogZoom");
                }
                ConfigsCloneObject.AnalogZoom = value;
            }
        }

        private double analogLeftValue;
        public double AnalogLeftValue
        {
            get { return analogLeftValue; }
            set
            {
                if (analogLeftValue != value)
                {
                    SetProperty(ref analogLeftValue, value, "AnalogLeftValue");
                }
                ConfigsCloneObject.AnalogLeft = value;
            }
        }

        private double analogRightValue;
        public double AnalogRightValue
        {
            get { return analogRightValue; }
            set
            {
                if (analogRightValue != value)
                {
                    SetProperty(ref analogRightValue, value, "AnalogRightValue");
                }
                ConfigsCloneObject.AnalogRight = value;
            }
        }

        private bool isDeadzone;
        public bool IsDeadZone
        {
            get { return isDeadzone; }
            set
            {
                if (isDeadzone != value)
                {
                    SetProperty(ref isDeadzone, value, "IsDeadZone");
                }
                ConfigsCloneObject.DeadZone = value;

                // Raised on every assignment, not only on change, so listeners can redraw the
                // deadzone display even when ParseData reassigns the same value.
                DeadzoneEnabledChanged?.Invoke(value);
            }
        }

        private double deadLeftValue;
        public double DeadLeftValue
        {
            get { return deadLeftValue; }
            set
            {
                if (deadLeftValue != value)
                {
                    SetProperty(ref deadLeftValue, value, "DeadLeftValue");
                }
                ConfigsCloneObject.DeadLeft = value;

                // Listeners receive the deadzone as a fraction. ParseData produces it from the
                // device byte divided by 128.
                LeftDeadzoneValueChanged?.Invoke(value);
            }
        }

        private double deadRightValue;
        public double DeadRightValue
        {
            get { return deadRightValue; }
            set
            {
                if (deadRightValue != value)
                {
                    SetProperty(ref deadRightValue, value, "DeadRightValue");
                }
                ConfigsCloneObject.DeadRight = value;

                RightDeadzoneValueChanged?.Invoke(value);
            }
        }

        private bool isRename;
        public bool IsRename
        {
            get { return isRename; }
            set
            {
                if (isRename != value)
                {
                    SetProperty(ref isRename, value, "IsRename");
                }
            }
        }

        private bool isTestStick;
        public bool IsTestStick
        {
            get { return isTestStick; }
            set
            {
                if (isTestStick != value)
                {
                    SetProperty(ref isTestStick, value, "IsTestStick");
                };
            }
        }

        private bool isMacroRecord;
        public bool IsMacroRecord
        {
            get { return isMacroRecord; }
            set
            {
                if (isMacroRecord != value)
                {
                    SetProperty(ref isMacroRecord, value, "IsMacroRecord");
                };
            }
        }

        private string leftStickXY = "X : 0, Y : 0";
        public string LeftStickXY
        {
            get { return leftStickXY; }
            set
            {
                if (leftStickXY != value)
                {
                    SetProperty(ref leftStickXY, value, "LeftStickXY");
                };
            }
        }

        private string rightStickXY = "X : 0, Y : 0";
        public string RightStickXY
        {
            get { return rightStickXY; }
            set
            {
                if (rightStickXY != value)
                {
                    SetProperty(ref rightStickXY, value, "RightStickXY");
                };
            }
        }

        /// <summary>
        /// Defaults to 4. ParseData also substitutes 4 when the device reports a shock value of 0.
        /// </summary>
        private double shockValue = 4;
        public double ShockValue
        {
            get { return shockValue; }
            set
            {
                if (shockValue != value)
                {
                    SetProperty(ref shockValue, value, "ShockValue");
                };
                ConfigsCloneObject.ShockValue = value;
            }
        }

        private bool isTouchPad;
        public bool IsTouchPad
        {
            get { return isTouchPad; }
            set
            {
                if (isTouchPad != value)
                {
                    SetProperty(ref isTouchPad, value, "IsTouchPad");
                }
                ConfigsCloneObject.TouchPad = value;
            }
        }

        private bool touchPadMode0;
        public bool TouchPadMode0
        {
            get { return touchPadMode0; }
            set
            {
                if (touchPadMode0 != value)
                {
                    SetProperty(ref touchPadMode0, value, "TouchPadMode0");
                }
                // TouchPadMode0 and TouchPadMode1 act as a radio pair. Only the flag that becomes
                // true writes TouchPadMode (0 or 1), and clearing a flag leaves the clone
                // unchanged.
                if (value)
                {
                    ConfigsCloneObject.TouchPadMode = 0;
                }
            }
        }

        private bool touchPadMode1;
        public bool TouchPadMode1
        {
            get { return touchPadMode1; }
            set
            {
                if (touchPadMode1 != value)
                {
                    SetProperty(ref touchPadMode1, value, "TouchPadMode1");
                }
                if (value)
                {
                    ConfigsCloneObject.TouchPadMode = 1;
                }
            }
        }

        private int ltLockValue;
        public int LTLockValue
        {
            get { return ltLockValue; }
            set
            {
                // Unlike the other setters, this one calls SetProperty without a prior equality
                // check and guards against a null clone. The value is a percentage: ParseData
                // rounds LockValueMapper.MapForward(byte) × 100, and CombinData sends
                // MapReverse(value / 100).
                SetProperty(ref ltLockValue, value, "LTLockValue");
                if (ConfigsCloneObject != null)
                    ConfigsCloneObject.LTLock = value;
            }
        }

        private int rtLockValue;
        public int RTLockValue
        {
            get { return rtLockValue; }
            set
            {
                SetProperty(ref rtLockValue, value, "RTLockValue");
                if (ConfigsCloneObject != null)
                    ConfigsCloneObject.RTLock = value;
            }
        }

        /// <summary>
        /// Holds the measured report rate in Hz as text with two decimals. The stick-test loop sets
        /// it through the dispatcher.
        /// </summary>
        string pollingRate;
        public string PollingRate
        {
            get { return pollingRate; }
            set
            {
                if (pollingRate != value)
                {
                    SetProperty(ref pollingRate, value, "PollingRate");
                }
            }
        }

        //MainPage
        public Action<double> LeftThumbXChange, LeftThumbYChange, RightThumbXChange, RightThumbYChange;
        /// <summary>
        /// Callbacks raised from RunReceiveGamepadData on the stick-test worker thread. The thumb
        /// and trigger callbacks fire only when a byte changes, while the two key-list callbacks
        /// fire on every report.
        /// </summary>
        public Action<double> OriginalLeftThumbXChange, OriginalLeftThumbYChange, OriginalRightThumbXChange, OriginalRightThumbYChange;
        public Action<List<uint>> OriginalKeysChange, ModifyKeysChange;
        public Action<double> LeftTriggerPressValueChange, RightTriggerPressValueChange;
        /// <summary>
        /// Timer that polls reports during macro recording. It is created by
        /// StartMacroRecordCommand and disposed by StopMacroRecordCommand.
        /// </summary>
        System.Threading.Timer runReceiveTimer = null;
        /// <summary>
        /// Last seen axis and trigger bytes, used to detect changes. They start at 0, so the first
        /// report with non-zero values fires every matching callback.
        /// </summary>
        int LeftThumbXData, LeftThumbYData, RightThumbXData, RightThumbYData,
            OriginalLeftThumbXData, OriginalLeftThumbYData, OriginalRightThumbXData, OriginalRightThumbYData,
            LeftTriggerPressValue, RightTriggerPressValue;
        /// <summary>
        /// These two list instances are reused for every report. They are cleared, refilled, and
        /// then passed to the callbacks, so a receiver that keeps a reference sees it change on the
        /// next report.
        /// </summary>
        List<uint> modifykeysValue = new List<uint>(), originalkeysValue = new List<uint>();

        //TURBO
        ObservableCollection<TurboItem> turboItemCollection;
        public ObservableCollection<TurboItem> TurboItemCollection
        {
            get { return turboItemCollection; }
            set
            {
                if (turboItemCollection != value)
                {
                    SetProperty(ref turboItemCollection, value, "TurboItemCollection");
                }
            }
        }

        public ICommand TurboResetCommand
        {
            get
            {
                // Each read of this property builds a new RelayCommand. After a Yes confirmation,
                // the command clears both the bound collection and the clone's Turbo list, then
                // raises TurboClearAction so the page can reset its display.
                return new RelayCommand(param =>
                {
                    var Result = MessageBox.Show(Resources.MsgText_ClearTurbo, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.No) return;
                    if (Result == MessageBoxResult.Yes)
                    {
                        TurboItemCollection?.Clear();
                        ConfigsCloneObject.Turbo?.Clear();
                        TurboClearAction?.Invoke();
                    }
                });
            }
        }
        public Action TurboClearAction;
        /// <summary>
        /// ParseData puts the same TurboItem instance into both lists, so removing it by reference
        /// from each keeps the view and the clone in step.
        /// </summary>
        public void DeleteTurboItem(TurboItem item)
        {
            TurboItemCollection.Remove(item);
            ConfigsCloneObject.Turbo.Remove(item);

            TurboClearAction?.Invoke();
        }

        //REMAP
        ObservableCollection<RemapItem> remapItemCollection;
        public ObservableCollection<RemapItem> RemapItemCollection
        {
            get { return remapItemCollection; }
            set
            {
                if (remapItemCollection != value)
                {
                    SetProperty(ref remapItemCollection, value, "RemapItemCollection");
                }
            }
        }

        public ICommand RemapResetCommand
        {
            get
            {
                // Mirrors the turbo reset: after a Yes confirmation it clears the view list and
                // the clone's Remap list, then notifies through RemapClearAction.
                return new RelayCommand(param =>
                {
                    var Result = MessageBox.Show(Resources.MsgText_ClearRemap, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.No) return;
                    if (Result == MessageBoxResult.Yes)
                    {
                        RemapItemCollection?.Clear();
                        ConfigsCloneObject.Remap?.Clear();
                        RemapClearAction?.Invoke();
                    }
                });
            }
        }
        public Action RemapClearAction;
        /// <summary>
        /// Removes the same RemapItem instance from the bound collection and the clone, then raises
        /// RemapClearAction so the page can refresh.
        /// </summary>
        public void DeleteRemapItem(RemapItem item)
        {
            RemapItemCollection.Remove(item);
            ConfigsCloneObject.Remap.Remove(item);

            RemapClearAction?.Invoke();
        }

        //MACRO
        public ObservableCollection<KeyNameImage> MacroTriggerKeyName { get; set; }

        KeyNameImage macroTirggerKeySelected;
        public KeyNameImage MacroTirggerKeySelected
        {
            get { return macroTirggerKeySelected; }
            set
            {
                if (macroTirggerKeySelected != value)
                {
                    SetProperty(ref macroTirggerKeySelected, value, "MacroTirggerKeySelected");
                };
                // The clone's trigger key changes only when a non-null key is selected. A failed
                // lookup in ParseData therefore leaves the previous trigger key in the clone.
                if (macroTirggerKeySelected != null)
                    ConfigsCloneObject.MacroTriggerKey = value.Key;
            }
        }

        ObservableCollection<MacroItem> macroItemCollection;
        public ObservableCollection<MacroItem> MacroItemCollection
        {
            get { return macroItemCollection; }
            set
            {
                if (macroItemCollection != value)
                {
                    SetProperty(ref macroItemCollection, value, "MacroItemCollection");
                }
            }
        }

        public ICommand MacroAddCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // The controller type from the clone is passed both to the dialog and to the
                    // new item, so the key choices match the profile's controller.
                    ControllerType controller = (ControllerType)ConfigsCloneObject.ControllerType;

                    var setMacroWindow = new SetMacroWindow(controller)
                    {
                        Owner = System.Windows.Application.Current.MainWindow
                    };

                    if (setMacroWindow.ShowDialog() == false) return;

                    if (MacroItemCollection == null)
                        MacroItemCollection = new ObservableCollection<MacroItem>();

                    // The new step gets the chosen keys, press time and release time, plus
                    // callbacks wired to this view model's edit, delete and move methods. The same
                    // instance goes into the bound collection and the clone's Macro list, which
                    // must not be null.
                    var macroItem = new MacroItem
                    {
                        MacroKeys = setMacroWindow.SelectMacroKey.Select(i => i.Key).ToList(),
                        PressTime = setMacroWindow.PressTime,
                        ReleaseTime = setMacroWindow.ReleaseTime,
                        Controller = controller,

                        EditMacro = (item) =>
                        {
                            EditMacroItem(item);
                        },

                        DeleteMacro = (item) =>
                        {
                            DeleteMacroItem(item);
                        },

                        MoveUp = (item) =>
                        {
                            MacroMoveUp(item);
                        },

                        MoveDown = (item) =>
                        {
                            MacroMoveDown(item);
                        }
                    };

                    MacroItemCollection.Add(macroItem);
                    ConfigsCloneObject.Macro.Add(macroItem);
                });
            }
        }

        public ICommand MacroResetCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    var Result = MessageBox.Show(Resources.MsgText_ClearMacro, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.No) return;
                    if (Result == MessageBoxResult.Yes)
                    {
                        MacroItemCollection?.Clear();
                        ConfigsCloneObject.Macro?.Clear();

                        // Clearing the macro also lets the page reset its trigger-key selection
                        // through MacroResetTriggerKeyAction. The clone's MacroTriggerKey itself
                        // is not changed here.
                        MacroResetTriggerKeyAction?.Invoke();
                    }
                });
            }
        }
        public Action MacroResetTriggerKeyAction;

        //UpMoveMethod
        public void MacroMoveUp(MacroItem item)
        {
            // Swaps the item with its upper neighbour. For example, moving C up in [A, B, C] finds
            // index 2 and yields [A, C, B]. The first item stays where it is.
            var index = MacroItemCollection.IndexOf(item);

            if (index == 0)
            {
                return;
            }

            var temp = MacroItemCollection[(index - 1)];

            MacroItemCollection[(index - 1)] = item;
            MacroItemCollection[index] = temp;

            // Replaces the clone's list with a fresh list in display order. ExitSaveConfirm
            // compares macros by position, so a reorder counts as an unsaved change.
            ConfigsCloneObject.Macro = MacroItemCollection.ToList();
        }

        //DownMoveMethod
        public void MacroMoveDown(MacroItem item)
        {
            var index = MacroItemCollection.IndexOf(item);

            // Uses the same swap as MacroMoveUp, but with the next item. The last item, whose
            // index + 1 equals Count, stays in place.
            if (index + 1 == MacroItemCollection.Count)
            {
                return;
            }

            var temp = MacroItemCollection[(index + 1)];

            MacroItemCollection[(index + 1)] = item;
            MacroItemCollection[index] = temp;

            ConfigsCloneObject.Macro = MacroItemCollection.ToList();
        }

        //EditMethod
        public void EditMacroItem(MacroItem item)
        {
            // The dialog opens prefilled from the item. On OK, the item is edited in place, and
            // the clone's Macro list holds the same instance, so it sees the new keys and times.
            var setMacroWindow = new SetMacroWindow(item)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };

            if (setMacroWindow.ShowDialog() == false) return;

            item.MacroKeys = setMacroWindow.SelectMacroKey.Select(i => i.Key).ToList();
            item.PressTime = setMacroWindow.PressTime;
            item.ReleaseTime = setMacroWindow.ReleaseTime;
        }

        //MacroDeleteMethod
        public void DeleteMacroItem(MacroItem item)
        {
            // Copies the list, removes the first occurrence of the item, then clears and re-adds
            // the rest. The bound view therefore sees a reset followed by adds rather than a
            // single removal. The clone's list is updated separately afterwards.
            List<MacroItem> temp = new List<MacroItem>();

            foreach (var macroitem in MacroItemCollection)
            {
                temp.Add(macroitem);
            }

            temp.Remove(item);

            MacroItemCollection.Clear();

            foreach (var tempitem in temp)
            {
                MacroItemCollection.Add(tempitem);
            }

            ConfigsCloneObject.Macro.Remove(item);
        }

        public ICommand DeviceReadCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        // The dialog performs the device read in READ mode. Its DataArray is
                        // decoded only when the dialog does not return false, and any exception is
                        // shown in an error box instead of escaping the command.
                        var dialog = new DeviceWriteReadWindow()
                        {
                            Owner = Application.Current.MainWindow,

                            DeviceInfoStaut = DeviceInfoStatus.READ
                        };

                        if (dialog.ShowDialog() == false) return;

                        ParseData(dialog.DataArray);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, Resources.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                });
            }
        }

        public ICommand DeviceSyncCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        // CombinData runs while the dialog is being built. An exception from
                        // encoding the clone is therefore caught and shown, just like one from the
                        // dialog.
                        var dialog = new DeviceWriteReadWindow()
                        {
                            Owner = Application.Current.MainWindow,

                            DeviceInfoStaut = DeviceInfoStatus.SYNC,

                            DataArray = CombinData()
                        };

                        dialog.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, Resources.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                });
            }
        }

        public ICommand DeviceResetCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    try
                    {
                        // Sends the default block from ResetData. After a successful reset it
                        // offers to read the device again, so the page reflects the restored
                        // defaults.
                        var dialog = new DeviceWriteReadWindow()
                        {
                            Owner = Application.Current.MainWindow,

                            DeviceInfoStaut = DeviceInfoStatus.RESET,

                            DataArray = ResetData()
                        };

                        if (dialog.ShowDialog() == false) return;

                        AskReadData();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message, Resources.Title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                });
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Stops a running stick test before leaving the page. ExitSaveConfirm returns
                    // true only when the user cancels, which keeps the page open.
                    IsTestingSitckConfirm();

                    if (ExitSaveConfirm())
                    {
                        return;
                    }

                    // Navigates by creating the file list page from its type name through
                    // reflection and publishing it through the shared CurrentPage.
                    StaticNotifyPropertyHelper.CurrentPage = Activator.CreateInstance(Type.GetType("ConverterPC.pages.FileListPage")) as FrameworkElement;
                }
                );
            }
        }

        public ICommand RenameCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    IsRename = true;
                }
                );
            }
        }

        public ICommand TestStickCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Sets the flag before real-time streaming is enabled. If enabling fails, the
                    // flag stays true and no reader task runs.
                    IsTestStick = true;
                    // packNo starts at 0 and is passed by reference to the Commands call, which
                    // can update it.
                    int packNo = 0;

                    var enable = Commands.EnableGamepadDataRealTime(MainWindow.UsbApi,
                        MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                    if (enable)
                    {
                        // A new cancellation source is created on every successful start.
                        // EndTestStickCommand cancels whichever source is stored last.
                        cts = new CancellationTokenSource();
                        CancellationToken token = cts.Token;

                        Task.Run(() =>
                        {
                            byte[] buffer;

                            // The first interval is measured from just before the first read, so
                            // it includes that read's latency.
                            DateTime lastTime = DateTime.UtcNow;

                            int count = 0;

                            double totalIntervalMs = 0;

                            while (!token.IsCancellationRequested)
                            {
                                buffer = Commands.ReadGamepadData(MainWindow.UsbApi,
                                    MainWindow.UsbDeviceIndexer[0]?.Path);

                                DateTime now = DateTime.UtcNow;
                                // Intervals are measured between successive reads, so the rate
                                // reflects how fast reports arrive, including read overhead.
                                double interval = (now - lastTime).TotalMilliseconds;
                                lastTime = now;

                                totalIntervalMs += interval;
                                count++;

                                if (count >= 30) // 每30笔更新一次
                                {
                                    // Averages the intervals over the batch. For example, 30 reads
                                    // spanning 240 ms give an 8 ms average and a rate of 1000 / 8
                                    // = 125.00 Hz. Both accumulators are zeroed after each update.
                                    double avgIntervalMs = totalIntervalMs / count;
                                    double pollingRate = 1000.0 / avgIntervalMs; // Hz

                                    // Invoke blocks the loop until the UI thread has applied the
                                    // new rate.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // 在主执行绪执行这段程式码 Your code to be executed on the main thread
                                        PollingRate = $"{pollingRate:F2}";
                                    });

                                    count = 0;
                                    totalIntervalMs = 0;
                                }

                                // The buffer can be null. RunReceiveGamepadData returns without
                                // changes in that case.
                                RunReceiveGamepadData(buffer);

                            }

                            // After cancellation the loop waits about 50 ms, then disables
                            // real-time streaming with a fresh packNo of 0.
                            Task.Delay(50).Wait();

                            packNo = 0;
                            var disable = Commands.DisableGamepadDataRealTime(MainWindow.UsbApi,
                                MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                        }, token);
                    }
                }
                );
            }
        }

        /// <summary>
        /// Cancellation source for the most recent stick-test loop. It stays null until the first
        /// test starts.
        /// </summary>
        CancellationTokenSource cts;
        bool BuffersEqual(byte[] a, byte[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return false;
            }
            return true;
        }

        public ICommand EndTestStickCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Cancels without waiting. The worker task itself waits briefly and then
                    // disables streaming, so the device may still stream for a moment after this
                    // returns.
                    IsTestStick = false;

                    if (cts != null)
                        cts.Cancel();
                }
                );
            }
        }

        public ICommand EndModeCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // EndMode returns true when no device is present, so in that case the user
                    // sees Done.
                    var bRet = EndMode();

                    MessageBox.Show((bRet) ? Resources.Done : Resources.Failed, Resources.Title, MessageBoxButton.OK);
                }
                );
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new RelayCommand(parm =>
                {
                    try
                    {
                        // Paths are relative to the working directory and named after ConfigName.
                        // Reloading the file as the new original gives ExitSaveConfirm a separate
                        // object that matches the saved state. Any exception, from either step,
                        // shows Failed.
                        SerializeClass.SerializeToXml(@"Profiles/" + ConfigName + ".xml", ConfigsCloneObject);

                        ConfigsOriginalObject = SerializeClass.DeserializeFromXml<Configs>(@"Profiles/" + ConfigName + ".xml");

                        MessageBox.Show(Resources.Done, Resources.Title, MessageBoxButton.OK);
                    }
                    catch
                    {
                        MessageBox.Show(Resources.Failed, Resources.Title, MessageBoxButton.OK);
                    }
                }
                );
            }
        }

        /// <summary>
        /// Raised after each recorded macro step is added, so the page can scroll the list to the
        /// newest entry.
        /// </summary>
        public Action ScrollToBottom;
        /// <summary>
        /// The last loaded or saved state of the profile. It must be a separate object from
        /// ConfigsCloneObject for change detection to work.
        /// </summary>
        public Configs ConfigsOriginalObject;
        /// <summary>
        /// The working copy that every profile-backed setter and list operation writes into. It is
        /// what gets saved and what CombinData encodes.
        /// </summary>
        public Configs ConfigsCloneObject;

        public ICommand StartMacroRecordCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // The stick test and macro recording both use the device's real-time stream.
                    // Recording therefore proceeds only if the user agrees to stop the test, and
                    // otherwise the command exits.
                    if (IsTestStick)
                    {
                        var confirm = MessageBox.Show("The gamepad test is running. Do you need to end it?",
                            Resources.Title, MessageBoxButton.YesNo);

                        if (confirm == MessageBoxResult.Yes)
                        {
                            EndTestStickCommand.Execute(null);
                        }
                        else
                        {
                            return;
                        }
                    }

                    var Result = MessageBox.Show(Resources.Tip_MacroRecord, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (Result == MessageBoxResult.No) return;
                    if (Result == MessageBoxResult.Yes)
                    {
                        // Recording replaces the whole macro. The existing steps and the previous
                        // key snapshots are cleared, so the first poll treats any held keys as a
                        // new press.
                        MacroItemCollection?.Clear();
                        ConfigsCloneObject.Macro?.Clear();

                        gamepadKeyList.Clear();
                        gamepadKeyListTemp.Clear();

                        IsMacroRecord = true;

                        //RUN STATUS
                        var packNo = 0;
                        var ret = Commands.EnableGamepadDataRealTime(MainWindow.UsbApi,
                            MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                        //RECEIVE TIMER
                        if (ret)
                        {
                            // The callback runs on a thread-pool thread. Callbacks can overlap
                            // when a poll runs long, and the shared lock in
                            // RunReceiveMacroRecordData serializes them.
                            runReceiveTimer = new System.Threading.Timer(obj =>
                            {
                                RunReceiveMacroRecordData();
                            });

                            // The first poll runs immediately, then one every 20 ms, which also
                            // sets the resolution of recorded press and release times.
                            runReceiveTimer.Change(0, 20);
                        }
                    }
                }
                );
            }
        }

        public ICommand StopMacroRecordCommand
        {
            get
            {
                return new RelayCommand(param =>
                {
                    // Clears the flag first, so a timer callback still in progress returns after
                    // its read instead of adding a step.
                    IsMacroRecord = false;

                    //STOP STATUS
                    Int32 packNo = 0;
                    var ret = Commands.DisableGamepadDataRealTime(MainWindow.UsbApi,
                        MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                    if (ret)
                    {
                        if (runReceiveTimer != null)
                        {
                            runReceiveTimer.Dispose();
                            runReceiveTimer = null;
                        }

                        // Resetting both watches means the next recording starts from zero. The
                        // step in progress keeps whatever times were last written, which is 0 if
                        // none were.
                        if (pressWatch.IsRunning)
                        {
                            pressWatch.Stop();
                            pressWatch.Reset();
                        }

                        if (releaseWatch.IsRunning)
                        {
                            releaseWatch.Stop();
                            releaseWatch.Reset();
                        }
                    }
                    else
                    {
                        // The timer is disposed even when disabling fails, so polling stops either
                        // way before the error is shown.
                        runReceiveTimer?.Dispose();
                        runReceiveTimer = null;
                        MessageBox.Show("Disable Failed");
                    }
                }
                );
            }
        }

        /// <summary>
        /// Returns true only when the user picks Cancel, which tells the caller to stay. Yes saves
        /// the clone and No discards it, and both return false.
        /// </summary>
        public bool ExitSaveConfirm()
        {
            bool isModified = false;
            // Walks every public property of the clone and reads the property of the same name
            // from the original. Only public properties take part in the comparison.
            foreach (PropertyInfo p in ConfigsCloneObject.GetType().GetProperties())
            {
                object cloneValue = p.GetValue(ConfigsCloneObject);
                object originalValue = ConfigsOriginalObject.GetType().GetProperty(p.Name).GetValue(ConfigsOriginalObject);

                // Check if the properties are lists and compare their contents
                if (cloneValue?.GetType() == typeof(List<TurboItem>))
                {
                    List<TurboItem> cloneList = (List<TurboItem>)cloneValue;
                    List<TurboItem> originalList = (List<TurboItem>)originalValue;

                    // A null original list with a non-null clone list counts as modified. A null
                    // clone value fails every type test and falls through to the Equals branch,
                    // where two nulls compare equal.
                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        break;
                    }

                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        // Turbo entries are matched by position and compare only KeyValue and
                        // Speed. Controller and the delete callback are ignored.
                        if (!(cloneList[i].KeyValue.Equals(originalList[i].KeyValue))
                            || !cloneList[i].Speed.Equals(originalList[i].Speed))
                        {
                            isModified = true;
                            break;
                        }
                    }
                }
                else if (cloneValue?.GetType() == typeof(List<RemapItem>))
                {
                    List<RemapItem> cloneList = (List<RemapItem>)cloneValue;
                    List<RemapItem> originalList = (List<RemapItem>)originalValue;

                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        break;
                    }

                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        // Remap entries are matched by position. Their target keys are compared as
                        // count plus membership, so [A, B] against [B, A] counts as unchanged.
                        if (!(cloneList[i].KeyValue.Equals(originalList[i].KeyValue))
                            || cloneList[i].RemapKeys.Count != originalList[i].RemapKeys.Count)
                        {
                            isModified = true;
                            break;
                        }

                        foreach (uint item in cloneList[i].RemapKeys)
                        {
                            if (!originalList[i].RemapKeys.Contains(item))
                            {
                                isModified = true;
                                break;
                            }
                        }
                    }
                }
                else if (cloneValue?.GetType() == typeof(List<MacroItem>))
                {
                    List<MacroItem> cloneList = (List<MacroItem>)cloneValue;
                    List<MacroItem> originalList = (List<MacroItem>)originalValue;

                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        break;
                    }

                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        // Macro keys within a step are also order-insensitive. Press and release
                        // times must match exactly, and steps are compared by position, so
                        // reordering steps is detected.
                        if (cloneList[i].MacroKeys.Count != originalList[i].MacroKeys.Count)
                        {
                            isModified = true;
                            break;
                        }

                        foreach (uint item in cloneList[i].MacroKeys)
                        {
                            if (!originalList[i].MacroKeys.Contains(item))
                            {
                                isModified = true;
                                break;
                            }
                        }

                        if (!cloneList[i].PressTime.Equals(originalList[i].PressTime)
                            || !cloneList[i].ReleaseTime.Equals(originalList[i].ReleaseTime))
                        {
                            isModified = true;
                            break;
                        }
                    }
                }
                else if (!Equals(cloneValue, originalValue))
                {
                    isModified = true;
                    break;
                }
            }

            // Yes writes the file but leaves ConfigsOriginalObject as it was. This is harmless
            // here because a false result lets the caller leave the page.
            if (isModified)
            {
                // The prompt names the profile so the user knows which file a Yes will overwrite.
                var confirm = MessageBox.Show(Resources.MsgText_SaveTip + " " + ConfigName + "?",
                        Resources.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                if (confirm == MessageBoxResult.Yes)
                {
                    SerializeClass.SerializeToXml(@"Profiles/" + ConfigName + ".xml", ConfigsCloneObject);
                }

                if (confirm == MessageBoxResult.Cancel)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Raised by the deadzone setters on every assignment. The page uses them to update its
        /// deadzone preview.
        /// </summary>
        public Action<bool> DeadzoneEnabledChanged;
        public Action<double> LeftDeadzoneValueChanged, RightDeadzoneValueChanged;

        /// <summary>
        /// Decodes a device configuration block. The offsets chain 0, 56, 112, 280, 336, giving a
        /// 56-byte basic section, a 56-byte turbo section, 168 bytes of remap words, a 56-byte
        /// macro header, and 8-byte macro steps from 336 onward. A null block leaves everything
        /// unchanged.
        /// </summary>
        void ParseData(byte[] rawData)
        {
            if (rawData == null)
            {
                return;
            }

            // Every property assigned below also writes the clone, so after parsing the clone
            // holds the device's values. ExitSaveConfirm will then report them as changes against
            // the saved original.
            var basicConfigArray = rawData.SubArray(0, 56);
            var turboConfigArray = rawData.SubArray(56, 56);
            var remapArray = rawData.SubArray(112, 168);
            var macroHeadArray = rawData.SubArray(280, 56);

            IsAnalogZoom = Convert.ToBoolean(basicConfigArray[1]);
            IsDeadZone = Convert.ToBoolean(basicConfigArray[3]);
            IsShock = Convert.ToBoolean(basicConfigArray[5]);
            var ShockValue = Convert.ToDouble(basicConfigArray[18]);
            // A stored shock value of 0 is shown as the default 4.
            this.ShockValue = ShockValue == 0 ? 4 : ShockValue;

            IsTouchPad = Convert.ToBoolean(basicConfigArray[16]);
            // Both radio flags are derived from byte 17. A value other than 0 or 1 leaves both
            // false and does not change the clone's TouchPadMode.
            TouchPadMode0 = Convert.ToInt32(basicConfigArray[17]) == 0;
            TouchPadMode1 = Convert.ToInt32(basicConfigArray[17]) == 1;

            LTLockValue = (int)Math.Round(LockValueMapper.MapForward(basicConfigArray[20]) * 100);
            RTLockValue = (int)Math.Round(LockValueMapper.MapForward(basicConfigArray[21]) * 100);

            // The deadzone byte is a fraction of 128, rounded up to two decimals. For example,
            // byte 13 gives 13 / 128 = 0.1016, then ceil(10.16) / 100 = 0.11.
            var deadleft = Math.Ceiling(basicConfigArray[6] / 128.0 * 100) / 100;
            var deadright = Math.Ceiling(basicConfigArray[7] / 128.0 * 100) / 100;
            DeadLeftValue = deadleft;
            DeadRightValue = deadright;

            // The analog scale is a little-endian 32-bit value in 1/65536 units. For example,
            // bytes 00 80 01 00 make 0x18000 = 98304, and 98304 / 65536 = 1.5.
            var analogLeftValue = (basicConfigArray[8] + (basicConfigArray[9] << 8) +
                (basicConfigArray[10] << 16) + (basicConfigArray[11] << 24)) / 65536.0;
            var analogRightValue = (basicConfigArray[12] + (basicConfigArray[13] << 8) +
                (basicConfigArray[14] << 16) + (basicConfigArray[15] << 24)) / 65536.0;

            AnalogLeftValue = Math.Round(analogLeftValue, 2);
            AnalogRightValue = Math.Round(analogRightValue, 2);

            // Enum.GetValues returns the values sorted by numeric magnitude. The remap loop pairs
            // keyEnums[i] with remapValueList[i], so this order must match the order of the
            // device's remap slots.
            var keyEnums = Enum.GetValues(typeof(GamepadKeys)).Cast<GamepadKeys>().ToArray();

            if (ConfigsCloneObject.Turbo == null)
                ConfigsCloneObject.Turbo = new List<TurboItem>();
            else
                ConfigsCloneObject.Turbo.Clear();

            if (TurboItemCollection == null)
                TurboItemCollection = new ObservableCollection<TurboItem>();
            else
                TurboItemCollection.Clear();

            // Lets the page clear its turbo display before the new items are added.
            TurboClearAction?.Invoke();

            // The turbo key mask is little-endian. Every set bit except the four d-pad keys
            // becomes a TurboItem.
            var keyValue = turboConfigArray[0] + (turboConfigArray[1] << 8) + (turboConfigArray[2] << 16) + (turboConfigArray[3] << 24);

            foreach (var pair in keyEnums)
            {
                if (pair == GamepadKeys.KEY_DPAD_UP || pair == GamepadKeys.KEY_DPAD_RIGHT || pair == GamepadKeys.KEY_DPAD_DOWN || pair == GamepadKeys.KEY_DPAD_LEFT)
                {
                    continue;
                }
                if ((keyValue & (uint)pair) == (uint)pair)
                {
                    // Finds the bit position of a single-bit key value. For example, 0x20 gives
                    // "100000", reversed to "000001", so the first '1' is at index 5 and the speed
                    // byte is turboConfigArray[10]. A byte of 6 there yields speed 30.
                    var index = Convert.ToString((int)pair, 2).Reverse().ToList().IndexOf('1');

                    var turboItem = new TurboItem
                    {
                        Controller = (ControllerType)ConfigsCloneObject.ControllerType,
                        KeyValue = (uint)pair,
                        Speed = turboConfigArray[5 + index] * 5,

                        DeleteTurbo = (item) => { DeleteTurboItem(item); }
                    };
                    // The same instance goes into both lists, so later deletes and edits affect
                    // the clone and the view together.
                    ConfigsCloneObject.Turbo.Add(turboItem);
                    TurboItemCollection.Add(turboItem);
                }
            }

            if (ConfigsCloneObject.Remap == null)
                ConfigsCloneObject.Remap = new List<RemapItem>();
            else
                ConfigsCloneObject.Remap.Clear();

            if (RemapItemCollection == null)
                RemapItemCollection = new ObservableCollection<RemapItem>();
            else
                RemapItemCollection.Clear();

            RemapClearAction?.Invoke();

            // Splits the 168 remap bytes into 42 four-byte words. Array.IndexOf compares the chunk
            // arrays by reference, and each chunk is a distinct array, so it returns the word's
            // position.
            var remapTotalList = Enumerable.Range(0, remapArray.Length / 4).Select(i => remapArray.Skip(i * 4).Take(4).ToArray()).ToArray();

            // Drops positions 0, 3, 16 and 17 and keeps positions up to 21. That leaves 22 − 4 =
            // 18 little-endian words, in slot order.
            var remapValueList = remapTotalList.Where(x => (Array.IndexOf(remapTotalList, x) != 0)) // remove ON_BOARD_KEY_UP
                .Where(x => (Array.IndexOf(remapTotalList, x) != 3)) // remove ON_BOARD_KEY_DOWN
                .Where(x => (Array.IndexOf(remapTotalList, x) != 16)) // remove ON_BOARD_KEY_LEFT
                .Where(x => (Array.IndexOf(remapTotalList, x) != 17)) // remove ON_BOARD_KEY_RIGHT
                .Where(x => (Array.IndexOf(remapTotalList, x) <= 21)).Select(y => y[0] + (y[1] << 8) + (y[2] << 16) + (y[3] << 24))
                .ToList();

            for (int i = 0; i < keyEnums.Length; i++)
            {
                // The stick direction keys are never offered for remapping here, but they still
                // advance i, so they keep their position in the pairing with remapValueList.
                if (keyEnums[i] == GamepadKeys.KEY_L_STICK_LEFT || keyEnums[i] == GamepadKeys.KEY_L_STICK_RIGHT
                                                                || keyEnums[i] == GamepadKeys.KEY_L_STICK_UP || keyEnums[i] == GamepadKeys.KEY_L_STICK_DOWN
                                                                || keyEnums[i] == GamepadKeys.KEY_R_STICK_LEFT || keyEnums[i] == GamepadKeys.KEY_R_STICK_RIGHT
                                                                || keyEnums[i] == GamepadKeys.KEY_R_STICK_UP || keyEnums[i] == GamepadKeys.KEY_R_STICK_DOWN)
                {
                    continue;
                }

                // A slot becomes a RemapItem unless it holds exactly its own key's bit. For key K,
                // a word of K is the identity mapping and is skipped, while a word of K | J or 0
                // produces an item.
                if (((remapValueList[i] & (uint)keyEnums[i]) != (uint)keyEnums[i])
                    || ((remapValueList[i] & ~(uint)keyEnums[i]) != 0))
                {
                    // Paddle slots are skipped for the X360 and XBOX controller types, even when
                    // they hold a non-identity value.
                    if ((ConfigsCloneObject.ControllerType == (int)ControllerType.X360 ||
                         ConfigsCloneObject.ControllerType == (int)ControllerType.XBOX) &&
                        (keyEnums[i] == GamepadKeys.KEY_PADDLE1 || keyEnums[i] == GamepadKeys.KEY_PADDLE2 ||
                         keyEnums[i] == GamepadKeys.KEY_PADDLE3 || keyEnums[i] == GamepadKeys.KEY_PADDLE4))
                        continue;

                    var remapItem = new RemapItem()
                    {
                        Controller = (ControllerType)ConfigsCloneObject.ControllerType
                    };

                    if (remapItem.RemapKeys == null)
                        remapItem.RemapKeys = new List<uint>();

                    remapItem.KeyValue = (uint)keyEnums[i];

                    // Every key whose bit is set in the slot word becomes a target, so one button
                    // can map to several keys. A word of 0 produces an item with an empty target
                    // list.
                    foreach (var value in keyEnums)
                    {
                        if ((remapValueList[i] & (uint)value) == (uint)value)
                        {
                            remapItem.RemapKeys.Add((uint)value);
                        }
                    }

                    remapItem.DeleteRemap = (item) => { DeleteRemapItem(item); };

                    ConfigsCloneObject.Remap.Add(remapItem);
                    RemapItemCollection.Add(remapItem);
                }
            }

            if (ConfigsCloneObject.Macro == null)
                ConfigsCloneObject.Macro = new List<MacroItem>();
            else
                ConfigsCloneObject.Macro.Clear();

            if (MacroItemCollection == null)
                MacroItemCollection = new ObservableCollection<MacroItem>();
            else
                MacroItemCollection.Clear();

            //macro_trigger_key
            MacroTirggerKeySelected = MacroTriggerKeyName.Cast<KeyNameImage>().FirstOrDefault(i => i.Key == (macroHeadArray[0] + (macroHeadArray[1] << 8) +
            (macroHeadArray[2] << 16) + (macroHeadArray[3] << 24)));

            // Header byte 4 holds the step count minus one. A value of 0 reads one 8-byte step,
            // and 119 reads 120 steps.
            var totalStep = macroHeadArray[4] + 1;

            var macroStepArray = rawData.SubArray(336, totalStep * 8).MacroStepArray();

            if (macroStepArray != null)
            {
                foreach (var item in macroStepArray)
                {
                    // Each step is used as eight bytes: a 32-bit key mask in bytes 0–3, a 16-bit
                    // press time in bytes 4–5, and a 16-bit release time in bytes 6–7, all
                    // little-endian. For example, 03 00 00 00 64 00 C8 00 gives mask 3, press 100
                    // and release 200.
                    var keyList = (uint)(item[0] + ((uint)item[1] << 8) + ((uint)item[2] << 16) + ((uint)item[3] << 24));
                    var pressTime = item[4] + (item[5] << 8);
                    var releaseTime = item[6] + (item[7] << 8);

                    var macroItem = new MacroItem()
                    {
                        Controller = (ControllerType)ConfigsCloneObject.ControllerType
                    };

                    if (macroItem.MacroKeys == null)
                        macroItem.MacroKeys = new List<uint>();

                    macroItem.PressTime = pressTime;
                    macroItem.ReleaseTime = releaseTime;

                    //MACRO KEY ADD

                    for (int i = 0; i < keyEnums.Length; i++)
                    {
                        // Every enum value whose bits are all present in the mask is added, so a
                        // step can hold several simultaneous keys.
                        if ((keyList & (uint)keyEnums[i]) == (uint)keyEnums[i])
                        {
                            macroItem.MacroKeys.Add((uint)keyEnums[i]);
                        }
                    }

                    // Steps read from the device get the same edit, delete and move callbacks as
                    // added or recorded steps, so they behave the same in the list.
                    macroItem.EditMacro = (macro) => { EditMacroItem(macro); };

                    macroItem.DeleteMacro = (macro) => { DeleteMacroItem(macro); };

                    macroItem.MoveUp = (macro) => { MacroMoveUp(macro); };

                    macroItem.MoveDown = (macro) => { MacroMoveDown(macro); };

                    ConfigsCloneObject.Macro.Add(macroItem);
                    MacroItemCollection.Add(macroItem);
                }
            }
        }

        /// <summary>
        /// Builds the block ParseData reads: 56 basic bytes, 56 turbo bytes, 168 remap bytes and a
        /// 56-byte macro header, 336 bytes in all, padded with step data to a total of 1344 bytes.
        /// Bytes that are not assigned stay 0.
        /// </summary>
        byte[] CombinData()
        {
            var totalDataArray = new byte[0];


            var basicConfigArray = new byte[56];

            // Byte 0 of the basic section is always written as 1. ParseData does not read it back.
            basicConfigArray[0] = 1;
            basicConfigArray[1] = Convert.ToByte(ConfigsCloneObject.AnalogZoom);

            basicConfigArray[3] = Convert.ToByte(ConfigsCloneObject.DeadZone);
            basicConfigArray[5] = Convert.ToByte(ConfigsCloneObject.GamepadShock);
            // Convert.ToInt32 rounds half to even before the byte cast, so 4.5 becomes 4 and 5.5
            // becomes 6.
            basicConfigArray[18] = (byte)Convert.ToInt32(ConfigsCloneObject.ShockValue);

            basicConfigArray[16] = Convert.ToByte(ConfigsCloneObject.TouchPad);
            basicConfigArray[17] = (byte)ConfigsCloneObject.TouchPadMode;

            // The deadzone fraction is scaled by 128 and truncated. For example, 0.11 × 128 =
            // 14.08 gives 14.
            basicConfigArray[6] = (byte)(ConfigsCloneObject.DeadLeft * 128);
            basicConfigArray[7] = (byte)(ConfigsCloneObject.DeadRight * 128);

            // This is the inverse of ParseData's analog decoding. For example, 1.5 × 65536 = 98304
            // = 0x00018000, written low byte first as 00 80 01 00.
            var analogLeft = Math.Round(ConfigsCloneObject.AnalogLeft * 65536);
            basicConfigArray[8] = (byte)analogLeft;
            basicConfigArray[9] = (byte)((int)analogLeft >> 8);
            basicConfigArray[10] = (byte)((int)analogLeft >> 16);
            basicConfigArray[11] = (byte)((int)analogLeft >> 24);

            var analogRight = Math.Round(ConfigsCloneObject.AnalogRight * 65536);
            basicConfigArray[12] = (byte)analogRight;
            basicConfigArray[13] = (byte)((int)analogRight >> 8);
            basicConfigArray[14] = (byte)((int)analogRight >> 16);
            basicConfigArray[15] = (byte)((int)analogRight >> 24);

            basicConfigArray[20] = LockValueMapper.MapReverse(LTLockValue / 100.0);
            basicConfigArray[21] = LockValueMapper.MapReverse(RTLockValue / 100.0);

            totalDataArray = totalDataArray.Concat(basicConfigArray).ToArray();

            var turboConfigArray = new byte[56];

            // Summing the key values equals their bitwise OR only while each turbo key appears
            // once and has a single bit. For example, keys 0x1 and 0x4 give 5.
            var activeTurboKeys = ConfigsCloneObject.Turbo
                .Sum(turbo => turbo.KeyValue);

            turboConfigArray[0] = (byte)activeTurboKeys;
            turboConfigArray[1] = (byte)(activeTurboKeys >> 8);
            turboConfigArray[2] = (byte)(activeTurboKeys >> 16);
            turboConfigArray[3] = (byte)(activeTurboKeys >> 24);
            turboConfigArray[4] = 0;

            ConfigsCloneObject.Turbo.ForEach(turbo =>
            {
                // Uses the same bit-index lookup as ParseData. Speed is stored divided by 5 with
                // integer division, so 30 is written as 6 and reads back as 30, while 32 would
                // also become 6.
                var index = Convert.ToString((int)turbo.KeyValue, 2).Reverse().ToList().IndexOf('1');
                turboConfigArray[5 + index] = (byte)(turbo.Speed / 5);
            });

            totalDataArray = totalDataArray.Concat(turboConfigArray).ToArray();

            var remapBytes = new byte[168];
            // Converts the zero-filled buffer into 42 zero words. The buffer is filled back in
            // from these words at the end.
            var remapItems = Enumerable.Range(0, remapBytes.Length / 4)
                .Select(i => BitConverter.ToUInt32(remapBytes.Skip(i * 4).Take(4).ToArray(), 0))
                .ToList();

            for (int i = 0; i < remapItems.Count; i++) // Init value
            {
                // Gives every slot its identity value first. Slot i holds 2^i, for example slot 3
                // holds 8, which ParseData treats as not remapped.
                remapItems[i] += (uint)Math.Pow(2, i);
            }

            ConfigsCloneObject.Remap.ForEach(remap =>
            {
                // A single-bit key value's base-2 logarithm is its slot. For example, key 0x10
                // goes to slot 4, and the slot is overwritten with the sum of its target keys.
                var index = (int)(Math.Log(remap.KeyValue, 2));

                remapItems[index] = (uint)remap.RemapKeys.Sum(x => x);
            });

            for (int i = 0; i < remapItems.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // The buffer still contains only zeros, so the OR acts as a plain
                    // little-endian write of each word.
                    remapBytes[i * 4 + j] |= (byte)((remapItems[i] >> j * 8) & 0xff);
                }
            }

            totalDataArray = totalDataArray.Concat(remapBytes).ToArray();

            var macroHeadArray = new byte[56];

            macroHeadArray[0] = (byte)(ConfigsCloneObject.MacroTriggerKey);
            macroHeadArray[1] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 8);
            macroHeadArray[2] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 16);
            macroHeadArray[3] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 24);
            // Stores the step count minus one to match ParseData. Both an empty list and a single
            // step write 0.
            macroHeadArray[4] = ConfigsCloneObject.Macro.Count == 0 ? (byte)0 : (byte)((ConfigsCloneObject.Macro.Count) - 1);

            totalDataArray = totalDataArray.Concat(macroHeadArray).ToArray();

            // Leaves 1344 − 336 = 1008 bytes for steps, room for 126 eight-byte steps. Recording
            // stops at 120.
            var macroStepArray = new byte[1344 - totalDataArray.Length];

            for (int i = 0; i < ConfigsCloneObject.Macro.Count; i++)
            {
                var keyList = (uint)ConfigsCloneObject.Macro[i].MacroKeys.Sum(k => k);

                macroStepArray[i * 8] = (byte)(keyList);
                macroStepArray[i * 8 + 1] = (byte)(keyList >> 8);
                macroStepArray[i * 8 + 2] = (byte)(keyList >> 16);
                macroStepArray[i * 8 + 3] = (byte)(keyList >> 24);

                // Times are written as 16-bit little-endian values, and higher bits are dropped.
                // For example, 300 ms becomes 2C 01.
                macroStepArray[i * 8 + 4] = (byte)(ConfigsCloneObject.Macro[i].PressTime);
                macroStepArray[i * 8 + 5] = (byte)(ConfigsCloneObject.Macro[i].PressTime >> 8);

                macroStepArray[i * 8 + 6] = (byte)(ConfigsCloneObject.Macro[i].ReleaseTime);
                macroStepArray[i * 8 + 7] = (byte)(ConfigsCloneObject.Macro[i].ReleaseTime >> 8);
            }

            totalDataArray = totalDataArray.Concat(macroStepArray).ToArray();

            return totalDataArray;
        }

        /// <summary>
        /// Asks before reading from the device. On Yes it runs the read command directly, including
        /// its own dialog and error handling.
        /// </summary>
        public void AskReadData()
        {
            var Result = MessageBox.Show(Resources.AskReadData, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (Result == MessageBoxResult.Yes)
            {
                DeviceReadCommand.Execute(null);
            }
        }

        /***************Method********************/
        private int LockMapValue(int x, int inMin = 0, int inMax = 255, double outMin = 0.25, double outMax = 1)
        {
            return (int)(((outMax + (outMin - outMax) * (x - inMin) / (inMax - inMin))) * 100);
        }

        /// <summary>
        /// Loads the default configuration embedded in the application as a resource and returns
        /// its raw bytes for the reset dialog.
        /// </summary>
        private byte[] ResetData()
        {
            var resourceUri = new Uri("pack://application:,,,/Bramezo Converter Center;component/Sample");

            using (var stream = System.Windows.Application.GetResourceStream(resourceUri)?.Stream)
            {
                // A missing resource throws here. DeviceResetCommand catches the exception and
                // shows its message.
                if (stream == null)
                    throw new FileNotFoundException("找不到指定的資源。", resourceUri.ToString());

                using (var memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    var defaultConfigArray = memoryStream.ToArray();

                    return defaultConfigArray;
                }
            }
        }

        /// <summary>
        /// gamepadKeyList holds the keys seen in the current poll. gamepadKeyListTemp holds the
        /// last distinct non-empty key set, which is how RunReceiveMacroRecordData tells a held
        /// combination from a new one.
        /// </summary>
        List<GamepadKeys> gamepadKeyList = new List<GamepadKeys>();
        List<GamepadKeys> gamepadKeyListTemp = new List<GamepadKeys>();

        /// <summary>
        /// Decodes one real-time report on the stick-test worker thread. Bytes 0x9–0xc are the
        /// output axes and 0x13–0x16 the original axes, 0xd–0xf the output buttons and 0x17–0x19
        /// the original buttons, and 0x11 and 0x12 the triggers. All callbacks run on this worker
        /// thread.
        /// </summary>
        void RunReceiveGamepadData(byte[] data)
        {
            lock (lockObject)
            {
                if (data == null)
                {
                    return;
                }

                byte leftThumbX = data[0x9];
                byte leftThumbY = data[0xa];
                byte rightThumbX = data[0xb];
                byte rightThumbY = data[0xc];

                if (!LeftThumbXData.Equals(leftThumbX))
                {
                    LeftThumbXData = leftThumbX;

                    LeftThumbXChange?.Invoke(leftThumbX);

                    // Maps an axis byte to −1..1 around a centre of 127.5. For example, 0 gives
                    // −1.00, 255 gives 1.00, and 128 gives 0.0039, shown as 0.00. The Y part uses
                    // the cached value, so updating one axis keeps the other.
                    LeftStickXY = "X : " + ((LeftThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((LeftThumbYData - 127.5) / 127.5).ToString("0.00");
                }

                if (!LeftThumbYData.Equals(leftThumbY))
                {
                    LeftThumbYData = leftThumbY;

                    LeftThumbYChange?.Invoke(leftThumbY);

                    LeftStickXY = "X : " + ((LeftThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((LeftThumbYData - 127.5) / 127.5).ToString("0.00");
                }

                if (!RightThumbXData.Equals(rightThumbX))
                {
                    RightThumbXData = rightThumbX;

                    RightThumbXChange?.Invoke(rightThumbX);

                    RightStickXY = "X : " + ((RightThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((RightThumbYData - 127.5) / 127.5).ToString("0.00");
                }

                if (!RightThumbYData.Equals(rightThumbY))
                {
                    RightThumbYData = rightThumbY;

                    RightThumbYChange?.Invoke(rightThumbY);

                    RightStickXY = "X : " + ((RightThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((RightThumbYData - 127.5) / 127.5).ToString("0.00");
                }

                // The original axes only update cached values and raise callbacks. They do not
                // change the XY display text.
                byte oriLeftThumbX = data[0x13];
                byte oriLeftThumbY = data[0x14];
                byte oriRightThumbX = data[0x15];
                byte oriRightThumbY = data[0x16];

                if (!OriginalLeftThumbXData.Equals(oriLeftThumbX))
                {
                    OriginalLeftThumbXData = oriLeftThumbX;

                    OriginalLeftThumbXChange?.Invoke(oriLeftThumbX);
                }

                if (!OriginalLeftThumbYData.Equals(oriLeftThumbY))
                {
                    OriginalLeftThumbYData = oriLeftThumbY;

                    OriginalLeftThumbYChange?.Invoke(oriLeftThumbY);
                }

                if (!OriginalRightThumbXData.Equals(oriRightThumbX))
                {
                    OriginalRightThumbXData = oriRightThumbX;

                    OriginalRightThumbXChange?.Invoke(oriRightThumbX);
                }

                if (!OriginalRightThumbYData.Equals(oriRightThumbY))
                {
                    OriginalRightThumbYData = oriRightThumbY;

                    OriginalRightThumbYChange?.Invoke(oriRightThumbY);
                }

                // The output key list is rebuilt from scratch for each report and always passed
                // on, even when no button changed.
                modifykeysValue.Clear();

                // Each button is tested by its own bit in bytes 0xd–0xf. Several bits can be set
                // at once, so the list can hold any combination.
                if ((data[0xd] & 0x40) == 0x40)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_R3);

                if ((data[0xd] & 0x20) == 0x20)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_L3);

                if ((data[0xd] & 0x08) == 0x08)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_DPAD_LEFT);

                if ((data[0xd] & 0x04) == 0x04)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_DPAD_DOWN);

                if ((data[0xd] & 0x02) == 0x02)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_DPAD_RIGHT);

                if ((data[0xd] & 0x01) == 0x01)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_DPAD_UP);

                if ((data[0xe] & 0x80) == 0x80)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_SQUARE);

                if ((data[0xe] & 0x40) == 0x40)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_CROSS);

                if ((data[0xe] & 0x20) == 0x20)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_CIRCLE);

                if ((data[0xe] & 0x10) == 0x10)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_TRIANGLE);

                if ((data[0xe] & 0x08) == 0x08)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_R1);

                if ((data[0xe] & 0x04) == 0x04)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_L1);

                if ((data[0xe] & 0x02) == 0x02)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_R2);

                if ((data[0xe] & 0x01) == 0x01)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_L2);

                if ((data[0xf] & 0x04) == 0x04)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_PADDLE1);

                if ((data[0xf] & 0x08) == 0x08)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_PADDLE2);

                if ((data[0xf] & 0x10) == 0x10)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_PADDLE3);

                if ((data[0xf] & 0x20) == 0x20)
                    modifykeysValue.Add((uint)GamepadKeys.KEY_PADDLE4);

                ModifyKeysChange?.Invoke(modifykeysValue);


                // The original key list uses the same bit layout as the output keys, at offsets
                // 0x17–0x19.
                originalkeysValue.Clear();

                if ((data[0x17] & 0x40) == 0x40)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_R3);

                if ((data[0x17] & 0x20) == 0x20)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_L3);

                if ((data[0x17] & 0x08) == 0x08)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_DPAD_LEFT);

                if ((data[0x17] & 0x04) == 0x04)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_DPAD_DOWN);

                if ((data[0x17] & 0x02) == 0x02)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_DPAD_RIGHT);

                if ((data[0x17] & 0x01) == 0x01)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_DPAD_UP);

                if ((data[0x18] & 0x80) == 0x80)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_SQUARE);

                if ((data[0x18] & 0x40) == 0x40)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_CROSS);

                if ((data[0x18] & 0x20) == 0x20)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_CIRCLE);

                if ((data[0x18] & 0x10) == 0x10)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_TRIANGLE);

                if ((data[0x18] & 0x08) == 0x08)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_R1);

                if ((data[0x18] & 0x04) == 0x04)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_L1);

                if ((data[0x18] & 0x02) == 0x02)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_R2);

                if ((data[0x18] & 0x01) == 0x01)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_L2);

                if ((data[0x19] & 0x04) == 0x04)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_PADDLE1);

                if ((data[0x19] & 0x08) == 0x08)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_PADDLE2);

                if ((data[0x19] & 0x10) == 0x10)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_PADDLE3);

                if ((data[0x19] & 0x20) == 0x20)
                    originalkeysValue.Add((uint)GamepadKeys.KEY_PADDLE4);

                OriginalKeysChange?.Invoke(originalkeysValue);


                // Each trigger byte is forwarded only when it differs from the cached value.
                var leftTriggerValue = data[0x11];

                if (!LeftTriggerPressValue.Equals(leftTriggerValue))
                {
                    LeftTriggerPressValue = leftTriggerValue;

                    LeftTriggerPressValueChange?.Invoke(leftTriggerValue);
                }

                var rightTriggerValue = data[0x12];
                if (!RightTriggerPressValue.Equals(rightTriggerValue))
                {
                    RightTriggerPressValue = rightTriggerValue;

                    RightTriggerPressValueChange?.Invoke(rightTriggerValue);
                }
            }
        }

        /// <summary>
        /// pressWatch times how long the current key set is held, and releaseWatch times the gap
        /// after all keys are released. Both are started, stopped and reset only inside the locked
        /// poll and by StopMacroRecordCommand.
        /// </summary>
        volatile Stopwatch pressWatch = new Stopwatch();
        volatile Stopwatch releaseWatch = new Stopwatch();

        /// <summary>
        /// Runs on the recording timer, taking the lock for each poll. It reads a report itself and
        /// builds a key list from the original stick and button bytes. Each new distinct key set
        /// opens a step, and the elapsed times are written back into the last step.
        /// </summary>
        void RunReceiveMacroRecordData()
        {
            lock (lockObject)
            {
                // Cleared before the read, so an early return leaves it empty. The state that
                // survives between polls lives in gamepadKeyListTemp and the two watches.
                gamepadKeyList.Clear();

                var data = Commands.ReadGamepadData(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0]?.Path);

                // A poll that finishes after StopMacroRecordCommand cleared IsMacroRecord returns
                // here without recording.
                if (data == null || !IsMacroRecord)
                {
                    return;
                }

                // Reports whose byte 1 is not 0xa1 are ignored.
                if (data[1] != 0xa1) // Not gamepad data
                {
                    return;
                }

                byte leftThumbX = data[0x13];
                byte leftThumbY = data[0x14];

                // Each stick is split into a 3 × 3 grid with thresholds at 85 and 170. For
                // example, X = 40 and Y = 200 give left plus down, while X = Y = 128 adds nothing.
                if (leftThumbX <= 85)
                {
                    if (leftThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_LEFT);
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_UP);
                    }
                    else if (leftThumbY > 85 && leftThumbY < 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_LEFT);
                    }
                    else if (leftThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_LEFT);
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_DOWN);
                    }
                }
                else if (leftThumbX > 85 && leftThumbX < 170)
                {
                    if (leftThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_UP);
                    }
                    else if (leftThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_DOWN);
                    }
                }
                else if (leftThumbX >= 170)
                {
                    if (leftThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_RIGHT);
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_UP);
                    }
                    else if (leftThumbY > 85 && leftThumbY < 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_RIGHT);
                    }
                    else if (leftThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_RIGHT);
                        gamepadKeyList.Add(GamepadKeys.KEY_L_STICK_DOWN);
                    }
                }

                byte rightThumbX = data[0x15];
                byte rightThumbY = data[0x16];

                if (rightThumbX <= 85)
                {
                    if (rightThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_LEFT);
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_UP);
                    }
                    else if (rightThumbY > 85 && rightThumbY < 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_LEFT);
                    }
                    else if (rightThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_LEFT);
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_DOWN);
                    }
                }
                else if (rightThumbX > 85 && rightThumbX < 170)
                {
                    if (rightThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_UP);
                    }
                    else if (rightThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_DOWN);
                    }
                }
                else if (rightThumbX >= 170)
                {
                    if (rightThumbY <= 85)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_RIGHT);
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_UP);
                    }
                    else if (rightThumbY > 85 && rightThumbY < 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_RIGHT);
                    }
                    else if (rightThumbY >= 170)
                    {
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_RIGHT);
                        gamepadKeyList.Add(GamepadKeys.KEY_R_STICK_DOWN);
                    }
                }

                // Buttons are read from the original (pre-remap) bytes 0x17–0x19, using the same
                // bit layout as the live test.
                if ((data[0x17] & 0x40) == 0x40)
                    gamepadKeyList.Add(GamepadKeys.KEY_R3);

                if ((data[0x17] & 0x20) == 0x20)
                    gamepadKeyList.Add(GamepadKeys.KEY_L3);

                if ((data[0x17] & 0x08) == 0x08)
                    gamepadKeyList.Add(GamepadKeys.KEY_DPAD_LEFT);

                if ((data[0x17] & 0x04) == 0x04)
                    gamepadKeyList.Add(GamepadKeys.KEY_DPAD_DOWN);

                if ((data[0x17] & 0x02) == 0x02)
                    gamepadKeyList.Add(GamepadKeys.KEY_DPAD_RIGHT);

                if ((data[0x17] & 0x01) == 0x01)
                    gamepadKeyList.Add(GamepadKeys.KEY_DPAD_UP);

                if ((data[0x18] & 0x80) == 0x80)
                    gamepadKeyList.Add(GamepadKeys.KEY_SQUARE);

                if ((data[0x18] & 0x40) == 0x40)
                    gamepadKeyList.Add(GamepadKeys.KEY_CROSS);

                if ((data[0x18] & 0x20) == 0x20)
                    gamepadKeyList.Add(GamepadKeys.KEY_CIRCLE);

                if ((data[0x18] & 0x10) == 0x10)
                    gamepadKeyList.Add(GamepadKeys.KEY_TRIANGLE);

                if ((data[0x18] & 0x08) == 0x08)
                    gamepadKeyList.Add(GamepadKeys.KEY_R1);

                if ((data[0x18] & 0x04) == 0x04)
                    gamepadKeyList.Add(GamepadKeys.KEY_L1);

                if ((data[0x18] & 0x02) == 0x02)
                    gamepadKeyList.Add(GamepadKeys.KEY_R2);

                if ((data[0x18] & 0x01) == 0x01)
                    gamepadKeyList.Add(GamepadKeys.KEY_L2);

                if ((data[0x19] & 0x04) == 0x04)
                    gamepadKeyList.Add(GamepadKeys.KEY_PADDLE1);

                if ((data[0x19] & 0x08) == 0x08)
                    gamepadKeyList.Add(GamepadKeys.KEY_PADDLE2);

                if ((data[0x19] & 0x10) == 0x10)
                    gamepadKeyList.Add(GamepadKeys.KEY_PADDLE3);

                if ((data[0x19] & 0x20) == 0x20)
                    gamepadKeyList.Add(GamepadKeys.KEY_PADDLE4);

                // With no keys held, a running press is closed into the last step's PressTime and
                // the release gap starts timing. The snapshot is cleared so the next press counts
                // as new.
                if (gamepadKeyList.Count == 0)
                {
                    if (pressWatch.IsRunning)
                    {

                        pressWatch.Stop();

                        if (MacroItemCollection != null)
                        {
                            // The last item is the step whose press is being timed, because each
                            // press start appends its step below.
                            MacroItemCollection[MacroItemCollection.Count - 1].PressTime = (int)pressWatch.ElapsedMilliseconds;
                        }

                        pressWatch.Reset();

                        releaseWatch.Start();
                    }

                    gamepadKeyListTemp.Clear();

                    return;
                }


                // A press after an idle period closes the release gap into the previous step. For
                // example, a release at 120 ms followed by a press at 300 ms gives that step a
                // ReleaseTime of 180.
                if (gamepadKeyListTemp.Count == 0) // GamepadList no data
                {
                    gamepadKeyList.ForEach(key =>
                    {
                        gamepadKeyListTemp.Add(key);
                    });

                    if (releaseWatch.IsRunning)
                    {
                        releaseWatch.Stop();

                        if (MacroItemCollection != null)
                        {
                            MacroItemCollection[MacroItemCollection.Count - 1].ReleaseTime = (int)releaseWatch.ElapsedMilliseconds;
                        }

                        releaseWatch.Reset();
                    }
                }
                else
                {
                    // The same key set as last time means the press is still held. The poll
                    // returns so pressWatch keeps running and no duplicate step is added.
                    if (gamepadKeyListTemp.SequenceEqual(gamepadKeyList)) // Same as Last Data
                    {
                        return;
                    }

                    gamepadKeyListTemp.Clear();

                    gamepadKeyList.ForEach(key =>
                    {
                        gamepadKeyListTemp.Add(key);
                    });

                    // Switching directly from one key set to another closes the previous step's
                    // press time. Its release time stays 0 because no release happened between
                    // them.
                    if (pressWatch.IsRunning)
                    {
                        pressWatch.Stop();
                        if (MacroItemCollection != null)
                        {
                            MacroItemCollection[MacroItemCollection.Count - 1].PressTime = (int)pressWatch.ElapsedMilliseconds;
                        }
                        pressWatch.Reset();
                    }
                }

                // Starts timing the press of the step about to be added. The step's time is
                // written when its keys change or are released.
                pressWatch.Start();

                // At 120 steps, recording stops on the UI thread and the user is warned, and the
                // new key set is not added.
                if (MacroItemCollection?.Count == 120)
                {
                    //run in main thread
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        StopMacroRecordCommand.Execute(null);

                        MessageBox.Show(Resources.Tip_MacroRecordFull, Resources.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));

                    return;
                }

                // The step is created and added on the UI thread because the collection is bound
                // to the view. Invoke is synchronous, so the key list is copied while this poll
                // still holds the lock, before the next poll clears it.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    MacroItem macroItem = new MacroItem
                    {
                        MacroKeys = gamepadKeyList.Select(key => (uint)key).ToList(),
                        PressTime = 0,
                        ReleaseTime = 0,
                        Controller = (ControllerType)ConfigsCloneObject.ControllerType,

                        EditMacro = (item) =>
                        {
                            EditMacroItem(item);
                        },

                        DeleteMacro = (item) =>
                        {
                            DeleteMacroItem(item);
                        },

                        MoveUp = (item) =>
                        {
                            MacroMoveUp(item);
                        },

                        MoveDown = (item) =>
                        {
                            MacroMoveDown(item);
                        }
                    };

                    if (MacroItemCollection == null)
                        MacroItemCollection = new ObservableCollection<MacroItem>();

                    MacroItemCollection.Add(macroItem);

                    ConfigsCloneObject.Macro.Add(macroItem);

                    ScrollToBottom?.Invoke();
                }));
            }
        }

        /// <summary>
        /// Stops a running stick test without asking. Callers use it before leaving the page.
        /// </summary>
        public void IsTestingSitckConfirm()
        {
            if (IsTestStick)
            {
                EndTestStickCommand.Execute(null);
            }
        }

        /// <summary>
        /// Stops any stick test, pauses briefly, then synchronizes packNo and sends the end-mode
        /// request to the first device. On success, that device slot is cleared. With no device
        /// present, the method returns true without sending anything.
        /// </summary>
        public bool EndMode()
        {
            if (IsTestStick)
            {
                EndTestStickCommand.Execute(null);
            }

            Globals.Delay(50);

            var packNo = 0;
            if (MainWindow.UsbDeviceIndexer[0] != null)
            {
                Commands.SyncPackNo(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                var bRet = Commands.EndMode(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packNo);

                // Clearing the slot makes later code that checks UsbDeviceIndexer[0] see no
                // device.
                if (bRet)
                    MainWindow.UsbDeviceIndexer[0] = null;

                return bRet;
            }

            return true;
        }
    }
}
