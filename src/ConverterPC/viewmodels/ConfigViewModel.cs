/*
 * Backs a controller-profile editing page by holding an editable Configs copy (ConfigsCloneObject)
 * beside the last saved one (ConfigsOriginalObject). Settings setters and commands write their
 * changes into the copy. Turbo, remap and macro entries live in two lists at once, an observable
 * collection for binding and the matching list on the copy, and every add, delete, reorder and
 * parse path puts the same item instance into both. ParseData decodes the byte image read from the
 * device and CombinData builds the 1344-byte image written back, using one shared offset layout. A
 * stick test polls the device every 20 ms until ended, and leaving, saving or ending the mode
 * compares or refreshes the two Configs objects.
 */
using CommandBase;
using ConverterPC.device;
using ConverterPC.dialogs;
using ConverterPC.Properties;
using ConverterPC.viewmodels;
using PropertyBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using ConverterPC.pages;
using System.Threading;
using ConverterPC.models;
using System.Runtime.CompilerServices;

namespace ConverterPC.viewmodels
{
    internal class ConfigViewModel : NotifyPropertyBase
    {
        /// <summary>
        /// Registers the device-status callback by assignment, which replaces any handler set
        /// before, so only the most recently built instance gets DeviceName updates; every status
        /// other than DEVICE_PLUG is ignored.
        /// </summary>
        public ConfigViewModel()
        {
            StaticNotifyPropertyHelper.CurrentStatusChanged = (status) =>
            {
                if (status != DeviceStatus.DEVICE_PLUG)
                {
                    return;
                }
                // Slot 0 of UsbDeviceIndexer is the only device this class uses; if that slot is
                // null both parts concatenate as empty strings and the name reads as just " - ".
                DeviceName = MainWindow.UsbDeviceIndexer[0]?.DeviceName + " - " +
                                            MainWindow.UsbDeviceIndexer[0]?.Version;
            };
        }

        #region 參數
        /// <summary>
        /// Callbacks set by the view to move the stick indicators; they receive raw axis values
        /// from 0 to 255, and 128 is sent as the centre when a test ends.
        /// </summary>
        public Action<double> LeftThumbXChange;
        public Action<double> LeftThumbYChange;
        public Action<double> RightThumbXChange;
        public Action<double> RightThumbYChange;
        /// <summary>
        /// Called after MacroResetCommand has emptied both macro lists; it does nothing when unset.
        /// </summary>
        public Action MacroResetTriggerKeyAction;
        /// <summary>
        /// Last saved state, compared against the copy by ExitSaveConfirm; SaveCommand replaces it
        /// with a fresh load of the saved file, so it never shares item instances with the copy.
        /// </summary>
        public Configs ConfigsOriginalObject;
        /// <summary>
        /// Working copy written by the settings setters, the list commands and ParseData; it must
        /// be set before any of them run, since they dereference it without a null check.
        /// </summary>
        public Configs ConfigsCloneObject;
        private string configName;
        private string deviceName;
        private bool isShock;
        private bool isAnalogZoom;
        private double analogLeftValue;
        private double analogRightValue;
        private bool isDeadzone;
        private double deadLeftValue;
        private double deadRightValue;
        private bool isRename;
        private bool isTestStick;
        /// <summary>
        /// Non-null while a stick test is polling; IsTestingSitckConfirm and EndMode use that to
        /// decide whether to stop the test first.
        /// </summary>
        private Timer runReceiveTimer;
        /// <summary>
        /// Last raw axis bytes seen by RunReceiveStickData, starting at 0, so an unchanged sample
        /// causes no UI update.
        /// </summary>
        private int LeftThumbXData;
        private int LeftThumbYData;
        private int RightThumbXData;
        private int RightThumbYData;
        private ObservableCollection<TurboItem> turboItemCollection;
        private ObservableCollection<RemapItem> remapItemCollection;
        private KeyNameImage macroTirggerKeySelected;
        private ObservableCollection<MacroItem> macroItemCollection;
        #endregion
        #region UI設定
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (deviceName == value)
                    return;
                SetProperty(ref deviceName, value);
            }
        }
        public string ConfigName
        {
            get { return configName; }
            set
            {
                if(configName == value)
                    return;
                SetProperty(ref configName, value);
            }
        }
        /// <summary>
        /// Change notification fires only on a real change, but the copy is written on every set,
        /// so assigning an equal value still updates ConfigsCloneObject; the six settings below
        /// follow the same pattern.
        /// </summary>
        public bool IsShock
        {
            get { return isShock; }
            set
            {
                if (isShock != value)
                    SetProperty(ref isShock, value);
                ConfigsCloneObject.GamepadShock = value;
            }
        }
        public bool IsAnalogZoom
        {
            get { return isAnalogZoom; }
            set
            {
                if (isAnalogZoom != value)
                    SetProperty(ref isAnalogZoom, value);
                ConfigsCloneObject.AnalogZoom = value;
            }
        }
        public double AnalogLeftValue
        {
            get { return analogLeftValue; }
            set
            {
                if (analogLeftValue != value)
                    SetProperty(ref analogLeftValue, value);
                ConfigsCloneObject.AnalogLeft = value;
            }
        }
        public double AnalogRightValue
        {
            get { return analogRightValue; }
            set
            {
                if (analogRightValue != value)
                    SetProperty(ref analogRightValue, value);
                ConfigsCloneObject.AnalogRight = value;
            }
        }
        public bool IsDeadZone
        {
            get { return isDeadzone; }
            set
            {
                if (isDeadzone != value)
                    SetProperty(ref isDeadzone, value);
                ConfigsCloneObject.DeadZone = value;
            }
        }
        public double DeadLeftValue
        {
            get { return deadLeftValue; }
            set
            {
                if (deadLeftValue != value)
                    SetProperty(ref deadLeftValue, value);
                ConfigsCloneObject.DeadLeft = value;
            }
        }
        public double DeadRightValue
        {
            get { return deadRightValue; }
            set
            {
                if (deadRightValue != value)
                    SetProperty(ref deadRightValue, value);
                ConfigsCloneObject.DeadRight = value;
            }
        }
        public bool IsRename
        {
            get { return isRename; }
            set { if (isRename == value) return; SetProperty(ref isRename, value); }
        }
        public bool IsTestStick
        {
            get { return isTestStick; }
            set { if (isTestStick == value) return; SetProperty(ref isTestStick, value); }
        }
        private string leftStickXY = "X : 0, Y : 0";
        public string LeftStickXY
        {
            get { return leftStickXY; }
            set { if (leftStickXY == value) return; SetProperty(ref leftStickXY, value); }
        }
        private string rightStickXY = "X : 0, Y : 0";
        public string RightStickXY
        {
            get { return rightStickXY; }
            set { if (rightStickXY == value) return; SetProperty(ref rightStickXY, value); }
        }
        /// <summary>
        /// Choices for the macro trigger key; ParseData searches it, so it must be filled before a
        /// device read.
        /// </summary>
        public ObservableCollection<KeyNameImage> MacroTriggerKeyName { get; set; }
        public ObservableCollection<TurboItem> TurboItemCollection
        {
            get { return turboItemCollection; }
            set { if (turboItemCollection == value) return; SetProperty(ref turboItemCollection, value); }
        }
        public ObservableCollection<RemapItem> RemapItemCollection
        {
            get { return remapItemCollection; }
            set { if (remapItemCollection == value) return; SetProperty(ref remapItemCollection, value); }
        }
        /// <summary>
        /// The copy's trigger key changes only while a selection exists; setting null clears the
        /// selection but leaves the previous key in ConfigsCloneObject.
        /// </summary>
        public KeyNameImage MacroTirggerKeySelected
        {
            get { return macroTirggerKeySelected; }
            set
            {
                if (macroTirggerKeySelected != value)
                    SetProperty(ref macroTirggerKeySelected, value);
                if (macroTirggerKeySelected != null)
                    ConfigsCloneObject.MacroTriggerKey = value.Key;
            }
        }
        public ObservableCollection<MacroItem> MacroItemCollection
        {
            get { return macroItemCollection; }
            set { if (macroItemCollection == value) return; SetProperty(ref macroItemCollection, value); }
        }
        #endregion
        #region Command
        /// <summary>
        /// Each get builds a new RelayCommand, so the commands carry no state of their own.
        /// </summary>
        public ICommand TurboAddCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    ControllerType controllerType = (ControllerType)ConfigsCloneObject.ControllerType;
                    var editTurbo = new SetTurboWindow(controllerType, ConfigsCloneObject.Turbo);
                    editTurbo.Owner = Application.Current.MainWindow;
                    // Only an explicit false cancels; a true or null result goes on to add the
                    // item.
                    bool? showDialog = editTurbo.ShowDialog();
                    if (showDialog == false)
                        return;

                    if (TurboItemCollection == null)
                    {
                        TurboItemCollection = new ObservableCollection<TurboItem>();
                    }

                    // The same TurboItem instance goes into both the observable collection and
                    // ConfigsCloneObject.Turbo, and its row callbacks route back to this class, so
                    // later edits or deletes reach both lists.
                    var turboItem = new TurboItem
                    {
                        KeyValue = editTurbo.SelectKeyName.Key,
                        Speed = editTurbo.SelectSpeed,
                        Controller = controllerType,
                        EditTurbo = (item) =>
                        {
                            EidtTurboItem(item);
                        },
                        DeleteTurbo = (item) =>
                        {
                            DeleteTurboItem(item);
                        }
                    };
                    TurboItemCollection.Add(turboItem);
                    ConfigsCloneObject.Turbo.Add(turboItem);
                });
            }
        }
        public ICommand TurboResetCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Only No aborts; the null-conditional calls let a list that was never created
                    // pass without error.
                    if (MessageBox.Show(Resources.MsgText_ClearTurbo, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;
                    TurboItemCollection?.Clear();
                    ConfigsCloneObject.Turbo?.Clear();
                });
            }
        }
        /// <summary>
        /// The dialog receives the existing item plus the current turbo list; on confirmation the
        /// shared instance is changed in place, so neither list needs updating.
        /// </summary>
        public void EidtTurboItem(TurboItem item)
        {
            var editTurbo = new SetTurboWindow(item, ConfigsCloneObject.Turbo);
            editTurbo.Owner = Application.Current.MainWindow;
            bool? showDialog = editTurbo.ShowDialog();
            if (showDialog == false)
                return;
            item.KeyValue = editTurbo.SelectKeyName.Key;
            item.Speed = editTurbo.SelectSpeed;
        }
        /// <summary>
        /// Removes by reference from both lists, which works because the add and parse paths store
        /// one instance in each.
        /// </summary>
        public void DeleteTurboItem(TurboItem item)
        {
            TurboItemCollection.Remove(item);
            ConfigsCloneObject.Turbo.Remove(item);
        }
        public ICommand RemapAddCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    ControllerType controllerType = (ControllerType)ConfigsCloneObject.ControllerType;
                    var setRemap = new SetRemapWindow(controllerType, ConfigsCloneObject.Remap);
                    setRemap.Owner = Application.Current.MainWindow;
                    bool? showDialog = setRemap.ShowDialog();
                    if (showDialog == false)
                        return;

                    if (RemapItemCollection == null)
                    {
                        RemapItemCollection = new ObservableCollection<RemapItem>();
                    }

                    RemapItem remapItem = new RemapItem
                    {
                        KeyValue = setRemap.SelectKeyName.Key,
                        RemapKeys = setRemap.SelectRemapKey.Select(i => i.Key).ToList(),
                        Controller = controllerType,
                        EditRemap = (item) =>
                        {
                            EditRemapItem(item);
                        },
                        DeleteRemap = (item) =>
                        {
                            DeleteRemapItem(item);
                        }
                    };
                    RemapItemCollection.Add(remapItem);
                    ConfigsCloneObject.Remap.Add(remapItem);
                });
            }
        }
        public ICommand RemapResetCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    if (MessageBox.Show(Resources.MsgText_ClearRemap, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;
                    RemapItemCollection?.Clear();
                    ConfigsCloneObject.Remap?.Clear();
                });
            }
        }
        /// <summary>
        /// Same in-place pattern as EidtTurboItem: the shared RemapItem is mutated, so both lists
        /// see the new key and targets.
        /// </summary>
        public void EditRemapItem(RemapItem item)
        {
            var editRemap = new SetRemapWindow(item, ConfigsCloneObject.Remap);
            editRemap.Owner = Application.Current.MainWindow;
            bool? showDialog = editRemap.ShowDialog();
            if (showDialog == false)
                return;
            item.KeyValue = editRemap.SelectKeyName.Key;
            item.RemapKeys = editRemap.SelectRemapKey.Select(i => i.Key).ToList();
        }
        public void DeleteRemapItem(RemapItem item)
        {
            RemapItemCollection.Remove(item);
            ConfigsCloneObject.Remap.Remove(item);
        }
        public ICommand MacroAddCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    ControllerType controllerType = (ControllerType)ConfigsCloneObject.ControllerType;
                    // Unlike the turbo and remap dialogs, this one receives only the controller
                    // type, not the existing macro list.
                    var setMacro = new SetMacroWindow(controllerType);
                    setMacro.Owner = Application.Current.MainWindow;
                    bool? showDialog = setMacro.ShowDialog();
                    if (showDialog == false)
                        return;

                    if (MacroItemCollection == null)
                    {
                        MacroItemCollection = new ObservableCollection<MacroItem>();
                    }

                    // List position matters for macros, since CombinData writes steps in list
                    // order; that is why this item also gets MoveUp and MoveDown callbacks.
                    MacroItem macroItem = new MacroItem
                    {
                        MacroKeys = setMacro.SelectMacroKey.Select(i => i.Key).ToList(),
                        PressTime = setMacro.PressTime,
                        ReleaseTime = setMacro.ReleaseTime,
                        Controller = controllerType,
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
                return new RelayCommand((param) =>
                {
                    if (MessageBox.Show(Resources.MsgText_ClearMacro, Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        return;
                    MacroItemCollection?.Clear();
                    ConfigsCloneObject.Macro?.Clear();
                    // Runs only after both macro lists are cleared.
                    MacroResetTriggerKeyAction?.Invoke();
                });
            }
        }
        /// <summary>
        /// Swaps the item with its predecessor in the collection, then replaces
        /// ConfigsCloneObject.Macro with a new list copied from it so the copy keeps the displayed
        /// order; for example [A,B,C] with B moved up becomes [B,A,C] in both. The first item stays
        /// put.
        /// </summary>
        public void MacroMoveUp(MacroItem item)
        {
            int index = MacroItemCollection.IndexOf(item);
            if (index == 0)
                return;

            MacroItem move = MacroItemCollection[index - 1];
            MacroItemCollection[index - 1] = item;
            MacroItemCollection[index] = move;

            ConfigsCloneObject.Macro = MacroItemCollection.ToList();
        }
        /// <summary>
        /// Mirror of MacroMoveUp; the last item (index + 1 == Count) stays put.
        /// </summary>
        public void MacroMoveDown(MacroItem item)
        {
            int index = MacroItemCollection.IndexOf(item);
            if (index + 1 == MacroItemCollection.Count)
                return;

            MacroItem move = MacroItemCollection[index + 1];
            MacroItemCollection[index + 1] = item;
            MacroItemCollection[index] = move;

            ConfigsCloneObject.Macro = MacroItemCollection.ToList();
        }

        public void EditMacroItem(MacroItem item)
        {
            var setMacro = new SetMacroWindow(item);
            setMacro.Owner = Application.Current.MainWindow;
            bool? showDialog = setMacro.ShowDialog();
            if (showDialog == false)
                return;
            item.MacroKeys = setMacro.SelectMacroKey.Select(i => i.Key).ToList();
            item.PressTime = setMacro.PressTime;
            item.ReleaseTime = setMacro.ReleaseTime;
        }
        public void DeleteMacroItem(MacroItem item)
        {
            MacroItemCollection.Remove(item);
            ConfigsCloneObject.Macro.Remove(item);
        }
        /// <summary>
        /// Opens the device window in READ mode and, unless it returns false, decodes its
        /// DataArray; any exception from the window or the decoding is shown in an error box, and
        /// whatever ParseData had already changed stays changed.
        /// </summary>
        public ICommand DeviceReadCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    try
                    {
                        var deviceWriteRead = new DeviceWriteReadWindow();
                        deviceWriteRead.Owner = Application.Current.MainWindow;
                        deviceWriteRead.DeviceInfoStaut = DeviceInfoStatus.READ;
                        bool? showDialog = deviceWriteRead.ShowDialog();
                        if (showDialog == false)
                            return;
                        ParseData(deviceWriteRead.DataArray);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Resources.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                });
            }
        }

        public ICommand DeviceSyncCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    try
                    {
                        // CombinData runs inside the initializer, so an error while building the
                        // image is caught below before the window opens.
                        DeviceWriteReadWindow deviceWriteRead = new DeviceWriteReadWindow
                        {
                            Owner = Application.Current.MainWindow,
                            DeviceInfoStaut = DeviceInfoStatus.SYNC,
                            DataArray = CombinData()
                        };
                        bool? showDialog = deviceWriteRead.ShowDialog();
                        if (showDialog == false)
                            return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Resources.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                });
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Stops a running stick test before the save prompt; ExitSaveConfirm returning
                    // true means the user cancelled, so the page stays.
                    IsTestingSitckConfirm();
                    if (ExitSaveConfirm()) return;
                    // The page type is looked up by name at run time; Type.GetType returns null
                    // for a name it cannot resolve, and CreateInstance then throws.
                    StaticNotifyPropertyHelper.CurrentPage = Activator.CreateInstance(Type.GetType("ConverterPC.pages.FileListPage")) as FrameworkElement;
                });
            }
        }
        public ICommand RenameCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    IsRename = true;
                });
            }
        }
        public ICommand TestStickCommand
        {
            get
            {
                // Sends the current system settings in the same byte order as the first 16 bytes
                // of CombinData's system block, except that byte 0 stays 0. Example: DeadLeft 0.5
                // gives byte 64, and AnalogLeft 1.25 gives 81920, written little-endian as 00 40
                // 01 00 in bytes 8 to 11.
                return new RelayCommand((param) =>
                {
                    // Set before sending, so the flag stays true even when enabling fails and no
                    // timer starts.
                    IsTestStick = true;
                    byte[] cmd = new byte[16];
                    cmd[1] = Convert.ToByte(ConfigsCloneObject.AnalogZoom);
                    cmd[3] = Convert.ToByte(ConfigsCloneObject.DeadZone);
                    cmd[5] = Convert.ToByte(ConfigsCloneObject.GamepadShock);
                    cmd[6] = (byte)(ConfigsCloneObject.DeadLeft * 128);
                    cmd[7] = (byte)(ConfigsCloneObject.DeadRight * 128);
                    var analogValueL = Math.Round((ConfigsCloneObject.AnalogLeft * 65536));
                    cmd[8] = (byte)analogValueL;
                    cmd[9] = (byte)((int)analogValueL >> 8);
                    cmd[10] = (byte)((int)analogValueL >> 16);
                    cmd[11] = (byte)((int)analogValueL >> 24);
                    var analogValueR = Math.Round((ConfigsCloneObject.AnalogRight * 65536));
                    cmd[12] = (byte)analogValueR;
                    cmd[13] = (byte)((int)analogValueR >> 8);
                    cmd[14] = (byte)((int)analogValueR >> 16);
                    cmd[15] = (byte)((int)analogValueR >> 24);
                    // packno starts at 0 and is passed by reference; its value is not used after
                    // the call.
                    int packno = 0;
                    bool result = Commands.EnableStickDataRealTime(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packno, cmd);
                    if (result)
                    {
                        // System.Threading.Timer fires on thread-pool threads, not the UI thread;
                        // Change(0, 20) starts polling at once and repeats every 20 ms.
                        runReceiveTimer = new Timer(obj =>
                        {
                            RunReceiveStickData();
                        });
                        runReceiveTimer.Change(0, 20);
                    }
                });
            }
        }

        public ICommand EndTestStickCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // Cleared first so a poll still in flight drops its sample in
                    // RunReceiveStickData.
                    IsTestStick = false;
                    int packno = 0;
                    bool result = Commands.DisableGamepadDataRealTime(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packno);
                    if (result)
                    {
                        // On success the timer is disposed and both indicators return to 128, with
                        // labels reading 0.00 (0 / 128 formatted); the last-seen axis fields keep
                        // their values.
                        if (runReceiveTimer != null)
                        {
                            runReceiveTimer.Dispose();
                            runReceiveTimer = null;
                            LeftThumbXChange?.Invoke((double)128);
                            LeftThumbYChange?.Invoke((double)128);
                            LeftStickXY = "X : " + ((0) / 128f).ToString("0.00") + ",   Y : " + ((0) / 128f).ToString("0.00");
                            RightThumbXChange?.Invoke((double)128);
                            RightThumbYChange?.Invoke((double)128);
                            RightStickXY = "X : " + ((0) / 128f).ToString("0.00") + ",   Y : " + ((0) / 128f).ToString("0.00");
                        }
                    }
                    else
                    {
                        // On failure the timer is still stopped, so polling ends either way, but
                        // the indicators keep their last positions.
                        runReceiveTimer?.Dispose();
                        runReceiveTimer = null;
                        MessageBox.Show("Disable Failed");
                    }
                });
            }
        }

        public ICommand EndModeCommand
        {
            get
            {
                return new RelayCommand((param) =>
                {
                    // EndMode runs inside the call, so the box reports its outcome; with no device
                    // present it reports Done.
                    MessageBox.Show(EndMode() ? Resources.Done : Resources.Failed,
                        Resources.Title, MessageBoxButton.OK);
                });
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
                        // Writes the copy to Profiles/<ConfigName>.xml relative to the current
                        // directory, then reloads that file as the new original, which gives
                        // ConfigsOriginalObject its own instances so later edits still register as
                        // changes. A failure in either step shows Failed, and the original is
                        // replaced only after a successful load.
                        SerializeClass.SerializeToXml("Profiles/" + ConfigName + ".xml", ConfigsCloneObject);
                        ConfigsOriginalObject = SerializeClass.DeserializeFromXml<Configs>("Profiles/" + ConfigName + ".xml");
                        MessageBox.Show(Resources.Done, Resources.Title, MessageBoxButton.OK);
                    }
                    catch
                    {
                        MessageBox.Show(Resources.Failed,Resources.Title,MessageBoxButton.OK);
                    }
                });
            }
        }
        #endregion
        #region 函式
        /// <summary>
        /// Returns true only when the user picks Cancel, meaning stay on the page. Every public
        /// property of the copy is read by reflection and compared with the same-named property on
        /// the original; the three item-list types get element checks and everything else uses
        /// Equals. Yes writes the copy to disk and No discards, and both return false.
        /// </summary>
        public bool ExitSaveConfirm()
        {
            // 先判斷ConfigsCloneObject、ConfigsOriginalObject是否有所不同
            bool isModified = false;
            var propertyInfos = ConfigsCloneObject.GetType().GetProperties();
            foreach (var info in propertyInfos)
            {
                var cloneValue = info.GetValue(ConfigsCloneObject);
                var originalValue = ConfigsOriginalObject.GetType().GetProperty(info.Name).GetValue(ConfigsOriginalObject);

                // Types must match exactly, so only these three List types get item comparison; a
                // null copy value falls through to Equals, which reports a change unless the
                // original is null too.
                if (cloneValue?.GetType() == typeof(List<TurboItem>))
                {
                    var cloneList = (List<TurboItem>)cloneValue;
                    var originalList = (List<TurboItem>)originalValue;
                    // A missing original list or a different length counts as a change; items are
                    // compared by position, so swapping two different turbo entries also counts.
                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        // This break leaves the property loop; the inner breaks below only leave
                        // their own loops, but isModified is already set, so the result is the
                        // same.
                        break;
                    }
                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        if (!(cloneList[i].KeyValue.Equals(originalList[i].KeyValue) &&
                            cloneList[i].Speed.Equals(originalList[i].Speed)))
                        {
                            isModified = true;
                            break;
                        }
                    }
                }
                else if (cloneValue?.GetType() == typeof(List<RemapItem>))
                {
                    var cloneList = (List<RemapItem>)cloneValue;
                    var originalList = (List<RemapItem>)originalValue;
                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        break;
                    }
                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        // Remap entries must match by position and key, while their RemapKeys are
                        // compared by count plus containment, so targets [A,B] and [B,A] count as
                        // equal.
                        if (!(cloneList[i].KeyValue.Equals(originalList[i].KeyValue) && cloneList[i].RemapKeys.Count == originalList[i].RemapKeys.Count))
                        {
                            isModified = true;
                            break;
                        }
                        foreach (var key in cloneList[i].RemapKeys)
                        {
                            if (!originalList[i].RemapKeys.Contains(key))
                            {
                                isModified = true;
                                break;
                            }
                        }
                    }
                }
                else if (cloneValue?.GetType() == typeof(List<MacroItem>))
                {
                    var cloneList = (List<MacroItem>)cloneValue;
                    var originalList = (List<MacroItem>)originalValue;
                    if (originalList == null || cloneList.Count != originalList.Count)
                    {
                        isModified = true;
                        break;
                    }
                    for (int i = 0; i < cloneList.Count; i++)
                    {
                        // Macro steps must match by position; their keys are compared like remap
                        // targets, and both times must be equal.
                        if (cloneList[i].MacroKeys.Count != originalList[i].MacroKeys.Count)
                        {
                            isModified = true;
                            break;
                        }
                        foreach (var key in cloneList[i].MacroKeys)
                        {
                            if (!originalList[i].MacroKeys.Contains(key))
                            {
                                isModified = true;
                                break;
                            }
                        }
                        if (!(cloneList[i].PressTime == originalList[i].PressTime && cloneList[i].ReleaseTime == originalList[i].ReleaseTime))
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
            if (isModified)
            {
                MessageBoxResult result = MessageBox.Show(Resources.MsgText_SaveTip + " " + ConfigName + "?", Resources.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    // Unlike SaveCommand, this does not reload ConfigsOriginalObject, and a write
                    // error propagates to the caller instead of showing a message.
                    SerializeClass.SerializeToXml("Profiles/" + ConfigName + ".xml", ConfigsCloneObject);
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Decodes four back-to-back blocks: system at 0 (56 bytes), turbo at 56 (56), remap at 112
        /// (168, which is 42 four-byte words) and macro header at 280 (56), with macro steps from
        /// 336, the same layout CombinData writes. Settings go through the public properties, so
        /// the bound fields and the copy both change, and each list is cleared before refilling, so
        /// a read replaces rather than merges. A null image changes nothing.
        /// </summary>
        private void ParseData(byte[] rawData)
        {
            if (rawData == null) return;

            byte[] systemByte = rawData.SubArray(0, 56);
            byte[] turboByte = rawData.SubArray(56, 56);
            byte[] remapByte = rawData.SubArray(112, 168);
            byte[] macroHeadByte = rawData.SubArray(280, 56);

            #region 系統設定讀取
            IsAnalogZoom = Convert.ToBoolean(systemByte[1]);
            IsDeadZone = Convert.ToBoolean(systemByte[3]);
            IsShock = Convert.ToBoolean(systemByte[5]);
            // Dead zones are stored as value × 128 and read back rounded up to two decimals: 64
            // gives 0.50, and 13 gives 0.1015625, then 10.15625, ceiling 11, so 0.11.
            double deadLeft = Math.Ceiling((Convert.ToDouble(systemByte[6]) / 128.0) * 100) / 100.0;
            double deadRight = Math.Ceiling((Convert.ToDouble(systemByte[7]) / 128.0) * 100) / 100.0;
            DeadLeftValue = deadLeft;
            DeadRightValue = deadRight;
            // Analog values are 32-bit little-endian fixed point with 16 fraction bits: bytes 00
            // 40 01 00 give 81920 / 65536 = 1.25, then rounded to two decimals.
            double analogL = (systemByte[8] + (systemByte[9] << 8) + (systemByte[10] << 16) + (systemByte[11] << 24)) / 65536.0;
            double analogR = (systemByte[12] + (systemByte[13] << 8) + (systemByte[14] << 16) + (systemByte[15] << 24)) / 65536.0;
            AnalogLeftValue = Math.Round(analogL, 2);
            AnalogRightValue = Math.Round(analogR, 2);
            #endregion
            #region Enumerate Keys
            // The remap step pairs keyList positions with word positions, so order matters here;
            // Enum.GetValues yields values sorted by unsigned magnitude.
            var keyList = Enum.GetValues(typeof(GamepadKeys)).Cast<GamepadKeys>().ToArray();
            #endregion
            #region Turbo 設定讀取
            if (ConfigsCloneObject.Turbo == null)
                ConfigsCloneObject.Turbo = new List<TurboItem>();
            else
                ConfigsCloneObject.Turbo.Clear();
            if (TurboItemCollection == null)
            {
                TurboItemCollection = new ObservableCollection<TurboItem>();
            }
            else
            {
                TurboItemCollection.Clear();
            }

            // Bytes 0 to 3 hold the turbo key mask; the four D-pad directions are skipped even
            // when their bits are set.
            int turboKeys = turboByte[0] + (turboByte[1] << 8) + (turboByte[2] << 16) + (turboByte[3] << 24);
            foreach (var keyName in keyList)
            {
                switch (keyName)
                {
                    case GamepadKeys.KEY_DPAD_UP:
                    case GamepadKeys.KEY_DPAD_RIGHT:
                    case GamepadKeys.KEY_DPAD_DOWN:
                    case GamepadKeys.KEY_DPAD_LEFT:
                        continue;

                }
                // A key counts as on only when all of its bits are set in the mask.
                if ((turboKeys & (int)keyName) == (int)keyName)
                {
                    // keyIndex is the position of the key's lowest set bit: 8 is binary 1000,
                    // reversed 0001, so index 3 and its speed byte is turboByte[8]. Speeds are
                    // stored divided by 5, so a stored 3 reads back as 15.
                    var keyIndex = Convert.ToString((int)keyName, 2).Reverse().ToList().IndexOf('1');
                    var turboItem = new TurboItem
                    {
                        Controller = (ControllerType)ConfigsCloneObject.ControllerType,
                        KeyValue = (uint)keyName,
                        Speed = turboByte[5 + keyIndex] * 5,
                        EditTurbo = (item) =>
                        {
                            EidtTurboItem(item);
                        },
                        DeleteTurbo = (item) =>
                        {
                            DeleteTurboItem(item);
                        }
                    };
                    ConfigsCloneObject.Turbo.Add(turboItem);
                    TurboItemCollection.Add(turboItem);
                }
            }
            #endregion
            #region Remap 設定讀取
            if (ConfigsCloneObject.Remap == null)
                ConfigsCloneObject.Remap = new List<RemapItem>();
            else
                ConfigsCloneObject.Remap.Clear();
            if (RemapItemCollection == null)
            {
                RemapItemCollection = new ObservableCollection<RemapItem>();
            }
            else
            {
                RemapItemCollection.Clear();
            }

            // Splits the 168 remap bytes into 42 four-byte words; Array.IndexOf on these arrays
            // compares references, so each word's index is its own position. The filter keeps
            // positions 1, 2, 4 to 15 and 18 to 21, 18 words in all, decoded little-endian.
            byte[][] remapTotalList = Enumerable.Range(0, remapByte.Length / 4).Select(i => remapByte.Skip(i * 4).Take(4).ToArray()).ToArray();
            List<int> remapKeys = remapTotalList.Where(x => Array.IndexOf(remapTotalList, x) != 0 && Array.IndexOf(remapTotalList, x) != 3 && Array.IndexOf(remapTotalList, x) != 16 && Array.IndexOf(remapTotalList, x) != 17 && Array.IndexOf(remapTotalList, x) <= 21).Select(y => y[0] + (y[1] << 8) + (y[2] << 16) + (y[3] << 24)).ToList();
            for (int i = 0; i < keyList.Length; i++)
            {
                // keyList[i] is paired with the i-th kept word, not with word i; the eight
                // stick-direction keys never get a remap item.
                if (keyList[i] == GamepadKeys.KEY_L_STICK_LEFT || keyList[i] == GamepadKeys.KEY_L_STICK_RIGHT || keyList[i] == GamepadKeys.KEY_L_STICK_UP || keyList[i] == GamepadKeys.KEY_L_STICK_DOWN || keyList[i] == GamepadKeys.KEY_R_STICK_LEFT || keyList[i] == GamepadKeys.KEY_R_STICK_RIGHT || keyList[i] == GamepadKeys.KEY_R_STICK_UP || keyList[i] == GamepadKeys.KEY_R_STICK_DOWN)
                    continue;
                // Taken together the two tests mean the word differs from the key's own value, so
                // a key still mapped to itself produces no item. Example: key 4 with word 4 is
                // skipped, while word 12 yields an item whose targets are every keyList value
                // fully contained in 12, such as 4 and 8 when those are key values.
                if ((remapKeys[i] & (int)keyList[i]) != (int)keyList[i] || (remapKeys[i] & (~(int)keyList[i])) != 0)
                {
                    RemapItem remapItem = new RemapItem();
                    remapItem.Controller = (ControllerType)ConfigsCloneObject.ControllerType;
                    if (remapItem.RemapKeys == null)
                        remapItem.RemapKeys = new List<uint>();
                    remapItem.KeyValue = (uint)keyList[i];
                    foreach (var remapKey in keyList)
                    {
                        if ((remapKeys[i] & (int)remapKey) == (int)remapKey)
                        {
                            remapItem.RemapKeys.Add((uint)remapKey);
                        }
                    }
                    remapItem.EditRemap = (item) =>
                    {
                        EditRemapItem(item);
                    };
                    remapItem.DeleteRemap = (item) =>
                    {
                        DeleteRemapItem(item);
                    };
                    ConfigsCloneObject.Remap.Add(remapItem);
                    RemapItemCollection.Add(remapItem);
                }
            }
            #endregion
            #region Macro 設定讀取
            if (ConfigsCloneObject.Macro == null)
                ConfigsCloneObject.Macro = new List<MacroItem>();
            else
                ConfigsCloneObject.Macro.Clear();
            if (MacroItemCollection == null)
            {
                MacroItemCollection = new ObservableCollection<MacroItem>();
            }
            else
            {
                MacroItemCollection.Clear();
            }
            // Header bytes 0 to 3 are the trigger key; if no choice matches, the selection becomes
            // null and, per the setter, the copy keeps its previous trigger key.
            MacroTirggerKeySelected = MacroTriggerKeyName.Cast<KeyNameImage>().FirstOrDefault(i => (int)i.Key == (macroHeadByte[0] + ((macroHeadByte[1]) << 8) + ((macroHeadByte[2]) << 16) + ((macroHeadByte[3]) << 24)));

            // Byte 4 holds the step count minus one, so 0 always reads back as one step;
            // CombinData writes 0 for an empty list as well.
            int totalStepCount = macroHeadByte[4] + 1;
            // Steps start at offset 336, eight bytes each.
            byte[][] macroStepByteArray = rawData.SubArray(336, totalStepCount * 8).MacroStepArray();
            if (macroStepByteArray != null)
            {
                foreach (var array in macroStepByteArray)
                {
                    // Each step holds the key mask in bytes 0 to 3, the press time in 4 and 5 and
                    // the release time in 6 and 7, all little-endian; bytes 2C 01 give 300, for
                    // example.
                    uint macroKey = (uint)(array[0] + ((ulong)array[1] << 8) + ((ulong)array[2] << 16) + ((ulong)array[3] << 24));
                    int pressTime = (array[4] + (array[5] << 8));
                    int releaseTime = (array[6] + (array[7] << 8));
                    MacroItem macroItem = new MacroItem();
                    macroItem.Controller = (ControllerType)(ConfigsCloneObject.ControllerType);
                    if (macroItem.MacroKeys == null)
                        macroItem.MacroKeys = new List<uint>();
                    macroItem.PressTime = pressTime;
                    macroItem.ReleaseTime = releaseTime;
                    for (int i = 0; i < keyList.Length; i++)
                    {
                        // Every keyList value fully contained in the mask becomes one macro key.
                        if ((macroKey & ((uint)keyList[i])) == ((uint)keyList[i]))
                        {
                            macroItem.MacroKeys.Add((uint)keyList[i]);
                        }
                    }
                    macroItem.EditMacro = (macro) =>
                    {
                        EditMacroItem(macro);
                    };
                    macroItem.DeleteMacro = (macro) =>
                    {
                        DeleteMacroItem(macro);
                    };
                    macroItem.MoveUp = (macro) =>
                    {
                        MacroMoveUp(macro);
                    };
                    macroItem.MoveDown = (macro) =>
                    {
                        MacroMoveDown(macro);
                    };
                    ConfigsCloneObject.Macro.Add(macroItem);
                    MacroItemCollection.Add(macroItem);
                }
            }
            #endregion
        }
        /// <summary>
        /// Builds the 1344-byte image ParseData reads: 56-byte system block, 56-byte turbo block,
        /// 168-byte remap block and 56-byte macro header (336 bytes), then a zero-filled step area
        /// of 1008 bytes, room for 126 eight-byte steps. Bytes not set below stay 0. It reads only
        /// ConfigsCloneObject, whose Turbo, Remap and Macro lists must be non-null.
        /// </summary>
        private byte[] CombinData()
        {
            byte[] totalDataArray = new byte[0];
            #region 系統設定
            byte[] systemByte = new byte[56];
            // Byte 0 is 1 here, while the 16-byte command built by TestStickCommand leaves it 0.
            systemByte[0] = 1;
            systemByte[1] = Convert.ToByte(ConfigsCloneObject.AnalogZoom);
            systemByte[3] = Convert.ToByte(ConfigsCloneObject.DeadZone);
            systemByte[5] = Convert.ToByte(ConfigsCloneObject.GamepadShock);
            // The double-to-byte cast truncates: 0.5 becomes 64, and 0.11 becomes 14.08, so 14,
            // which ParseData reads back as 0.11.
            systemByte[6] = (byte)(ConfigsCloneObject.DeadLeft * 128);
            systemByte[7] = (byte)(ConfigsCloneObject.DeadRight * 128);
            // Rounded to the nearest 1/65536 and split little-endian; 1.25 gives 81920, written as
            // 00 40 01 00.
            var leftValue = Math.Round((ConfigsCloneObject.AnalogLeft * 65536));
            systemByte[8] = (byte)leftValue;
            systemByte[9] = (byte)((int)leftValue >> 8);
            systemByte[10] = (byte)((int)leftValue >> 16);
            systemByte[11] = (byte)((int)leftValue >> 24);
            var rightValue = Math.Round((ConfigsCloneObject.AnalogRight * 65536));
            systemByte[12] = (byte)rightValue;
            systemByte[13] = (byte)((int)rightValue >> 8);
            systemByte[14] = (byte)((int)rightValue >> 16);
            systemByte[15] = (byte)((int)rightValue >> 24);
            totalDataArray = totalDataArray.Concat(systemByte).ToArray();
            #endregion
            #region Turbo
            byte[] turboByteArray = new byte[56];
            // The mask is the sum of key values, which equals a bitwise OR only while no two turbo
            // items share a bit.
            var turboKey = ConfigsCloneObject.Turbo.Sum(turbo => (long)turbo.KeyValue);
            turboByteArray[0] = (byte)turboKey;
            turboByteArray[1] = (byte)(turboKey >> 8);
            turboByteArray[2] = (byte)(turboKey >> 16);
            turboByteArray[3] = (byte)(turboKey >> 24);
            // Byte 4 is written as 1; ParseData does not read it.
            turboByteArray[4] = 1;
            ConfigsCloneObject.Turbo.ForEach(turbo =>
            {
                // Speed goes into slot 5 plus the index of the key's lowest set bit, divided by 5
                // and truncated, so 17 is stored as 3 and reads back as 15.
                var keyIndex = Convert.ToString((long)turbo.KeyValue, 2).Reverse().ToList().IndexOf('1');
                turboByteArray[5 + keyIndex] = (byte)(turbo.Speed / 5);
            });
            totalDataArray = totalDataArray.Concat(turboByteArray).ToArray();
            #endregion
            #region Remap
            byte[] remapByteArray = new byte[168];
            // The new array is all zero, so this yields 42 zero words; the loop then sets word i
            // to 2^i, so each key slot defaults to its own bit.
            List<uint> remapItems = Enumerable.Range(0, remapByteArray.Length / 4).Select(i => BitConverter.ToUInt32(remapByteArray.Skip(i * 4).Take(4).ToArray(), 0)).ToList();
            for (int i = 0; i < remapItems.Count; i++)
            {
                remapItems[i] = (uint)(remapItems[i] + Math.Pow(2, i));
            }
            ConfigsCloneObject.Remap.ForEach(remap =>
            {
                // Each item finds its slot by value among those defaults, so its KeyValue must be
                // one of them and each key may appear once; after a slot is overwritten a second
                // item with the same key gets -1 from IndexOf and the assignment throws.
                var index = remapItems.IndexOf(remap.KeyValue);
                // The slot receives the sum of the target keys, so targets 4 and 8 give 12.
                remapItems[index] = (uint)(remap.RemapKeys.Sum(x => (long)x));
            });
            for (int i = 0; i < remapItems.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Words are written little-endian.
                    remapByteArray[i * 4 + j] = (byte)(remapItems[i] >> (j * 8));
                }
            }
            totalDataArray = totalDataArray.Concat(remapByteArray).ToArray();
            #endregion
            #region Macro
            byte[] macroHeadByte = new byte[56];
            macroHeadByte[0] = (byte)ConfigsCloneObject.MacroTriggerKey;
            macroHeadByte[1] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 8);
            macroHeadByte[2] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 16);
            macroHeadByte[3] = (byte)(ConfigsCloneObject.MacroTriggerKey >> 24);
            // Count minus one, with 0 for an empty list: three macros write 2.
            macroHeadByte[4] = (ConfigsCloneObject.Macro.Count == 0) ? (byte)0 : (byte)(ConfigsCloneObject.Macro.Count - 1);
            totalDataArray = totalDataArray.Concat(macroHeadByte).ToArray();
            // The step area pads the image to 1344 bytes: 1344 − 336 = 1008.
            byte[] macroByteArray = new byte[1344 - totalDataArray.Length];
            for (int i = 0; i < ConfigsCloneObject.Macro.Count; i++)
            {
                var macro = ConfigsCloneObject.Macro[i];
                // Each step is eight bytes: the key mask as a sum of keys, then press and release
                // times as 16-bit little-endian values, so any bits above 65535 are dropped.
                uint macroKeys = (uint)macro.MacroKeys.Sum(k => (long)k);
                macroByteArray[i * 8] = (byte)macroKeys;
                macroByteArray[i * 8 + 1] = (byte)(macroKeys >> 8);
                macroByteArray[i * 8 + 2] = (byte)(macroKeys >> 16);
                macroByteArray[i * 8 + 3] = (byte)(macroKeys >> 24);

                macroByteArray[i * 8 + 4] = (byte)macro.PressTime;
                macroByteArray[i * 8 + 5] = (byte)(macro.PressTime >> 8);

                macroByteArray[i * 8 + 6] = (byte)macro.ReleaseTime;
                macroByteArray[i * 8 + 7] = (byte)(macro.ReleaseTime >> 8);
            }
            totalDataArray = totalDataArray.Concat(macroByteArray).ToArray();
            #endregion
            return totalDataArray;
        }

        /// <summary>
        /// Runs on a timer thread and reads one gamepad report, taking bytes 9 to 12 as left X,
        /// left Y, right X and right Y; a null report or an ended test leaves everything unchanged.
        /// Each axis that differs from its stored byte updates the field, fires its callback with
        /// the raw value and rebuilds that stick's label.
        /// </summary>
        private void RunReceiveStickData()
        {
            byte[] receive = Commands.ReadGamepadData(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path);
            if (receive == null || !IsTestStick)
                return;

            byte leftThumbX = receive[9];
            byte leftThumbY = receive[10];
            byte rightThumbX = receive[11];
            byte rightThumbY = receive[12];

            if (!LeftThumbXData.Equals(leftThumbX))
            {
                LeftThumbXData = leftThumbX;
                LeftThumbXChange?.Invoke((double)leftThumbX);
                // Labels map 0 to 255 onto -1.00 to 1.00 around 127.5: 0 gives -1.00, 255 gives
                // 1.00, and 128 gives 0.0039, shown as 0.00.
                LeftStickXY = "X : " + ((LeftThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((LeftThumbYData - 127.5) / 127.5).ToString("0.00");
            }
            if (!LeftThumbYData.Equals(leftThumbY))
            {
                LeftThumbYData = leftThumbY;
                LeftThumbYChange?.Invoke((double)leftThumbY);
                LeftStickXY = "X : " + ((LeftThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((LeftThumbYData - 127.5) / 127.5).ToString("0.00");
            }
            if (!RightThumbXData.Equals(rightThumbX))
            {
                RightThumbXData = rightThumbX;
                RightThumbXChange?.Invoke((double)rightThumbX);
                RightStickXY = "X : "+((RightThumbXData - 127.5)/127.5).ToString("0.00") + ",   Y : "+((RightThumbYData - 127.5) / 127.5).ToString("0.00");
            }
            if (!RightThumbYData.Equals(rightThumbY))
            {
                RightThumbYData = rightThumbY;
                RightThumbYChange?.Invoke((double)rightThumbY);
                RightStickXY = "X : " + ((RightThumbXData - 127.5) / 127.5).ToString("0.00") + ",   Y : " + ((RightThumbYData - 127.5) / 127.5).ToString("0.00");
            }
        }

        /// <summary>
        /// Stops a running stick test; does nothing when no timer exists.
        /// </summary>
        public void IsTestingSitckConfirm()
        {                              
            if (runReceiveTimer != null)
            {
                EndTestStickCommand.Execute(null);               
            }
        }

        /// <summary>
        /// Stops any stick test, pauses through Globals.Delay(50), then, with a device in slot 0,
        /// syncs the packet number and sends end mode with it; success clears slot 0 of
        /// UsbDeviceIndexer. With no device it returns true without sending anything.
        /// </summary>
        public bool EndMode()
        {
            if (runReceiveTimer != null)
            {
                EndTestStickCommand.Execute(null);
            }
            Globals.Delay(50);
            int packno = 0;
            if (MainWindow.UsbDeviceIndexer[0] != null)
            {
                // The result of SyncPackNo is ignored; only the packno it leaves is passed on to
                // EndMode.
                Commands.SyncPackNo(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packno);
                bool result = Commands.EndMode(MainWindow.UsbApi, MainWindow.UsbDeviceIndexer[0].Path, ref packno);
                if (result)
                {
                    MainWindow.UsbDeviceIndexer[0] = null;
                }
                return result;
            }
            return true;
        }
        #endregion



    }
}
