/*
 * A WPF settings page that edits one named controller configuration: the turbo, remap and macro
 * lists, vibration, analog scaling, dead zone, touch pad and trigger lock values. The constructor
 * keeps the passed Configs as the original and edits only a copy made by SetClone, whose item
 * objects also populate the view model's observable collections, so every add or remove below
 * updates both the collection and the matching clone list. The view model reaches back into the
 * page through delegates wired in the parameterless constructor, and those handlers push live
 * stick, trigger and key state into the test component on the UI thread. Choosing a controller
 * image button retargets every item, the pad views and the macro trigger choices to that
 * controller, first removing items with keys the new pad lacks.
 */
using ConverterPC.device;
using ConverterPC.dialogs;
using ConverterPC.models;
using ConverterPC.Properties;
using ConverterPC.themes;
using ConverterPC.themes.controllers;
using ConverterPC.themes.settings;
using ConverterPC.viewmodels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using XB = ConverterPC.themes.controllers.XB;
using PS = ConverterPC.themes.controllers.PS;
using NS = ConverterPC.themes.controllers.NS;

namespace ConverterPC.pages
{
    /// <summary>
    /// SettingPage.xaml 的互動邏輯
    /// </summary>
    public partial class SettingPage : UserControl
    {
        /// <summary>
        /// True from a left press on a macro row until the left button is released over the grid;
        /// the move and release handlers do nothing while it is false.
        /// </summary>
        private bool IsDragging { get; set; }

        /// <summary>
        /// The macro row item picked up by the press; compared by reference against the drop target
        /// on release.
        /// </summary>
        private object DraggedItem { get; set; }

        /// <summary>
        /// Maps the controller image buttons' x:Name values to controller types; both the
        /// constructor and ImageButton_Click look up selections by button name, so these keys must
        /// match the XAML names.
        /// </summary>
        private Dictionary<string, ControllerType> DictController = new Dictionary<string, ControllerType>()
        {
            { "IB_XB", ControllerType.XB },
            { "IB_PS", ControllerType.PS },
            { "IB_SW", ControllerType.SW }
        };

        /// <summary>
        /// Keys left out of the macro trigger choices: the four d-pad directions, all eight stick
        /// directions and the four paddles.
        /// </summary>
        private List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>()
        {
            GamepadKeys.KEY_DPAD_UP,
            GamepadKeys.KEY_DPAD_RIGHT,
            GamepadKeys.KEY_DPAD_DOWN,
            GamepadKeys.KEY_DPAD_LEFT,
            GamepadKeys.KEY_L_STICK_LEFT,
            GamepadKeys.KEY_L_STICK_RIGHT,
            GamepadKeys.KEY_L_STICK_UP,
            GamepadKeys.KEY_L_STICK_DOWN,
            GamepadKeys.KEY_R_STICK_LEFT,
            GamepadKeys.KEY_R_STICK_RIGHT,
            GamepadKeys.KEY_R_STICK_UP,
            GamepadKeys.KEY_R_STICK_DOWN,
            GamepadKeys.KEY_PADDLE1,
            GamepadKeys.KEY_PADDLE2,
            GamepadKeys.KEY_PADDLE3,
            GamepadKeys.KEY_PADDLE4
        };

        /// <summary>
        /// Keys counted as unsupported when switching to the PS pad; turbo or remap items that use
        /// any of them are offered for removal.
        /// </summary>
        private List<uint> psUnsupportedKeys = new List<uint>()
        {
            (uint)GamepadKeys.KEY_PADDLE1,
            (uint)GamepadKeys.KEY_PADDLE2,
            (uint)GamepadKeys.KEY_PADDLE3,
            (uint)GamepadKeys.KEY_PADDLE4
        };

        /// <summary>
        /// Keys counted as unsupported when switching to the SW pad; only paddles 2 and 4, so
        /// paddles 1 and 3 survive the switch.
        /// </summary>
        private List<uint> swUnsupportedKeys = new List<uint>()
        {
            (uint)GamepadKeys.KEY_PADDLE2,
            (uint)GamepadKeys.KEY_PADDLE4
        };

        /// <summary>
        /// Base constructor, run first by both other constructors through this(), so the delegates
        /// below are wired before any configuration is loaded.
        /// </summary>
        public SettingPage()
        {
            // Must come first: settingVm, DG_Macro and the other named elements used below exist
            // only after the XAML has been loaded.
            InitializeComponent();
            // Each assignment hands the view model a page method to call; the view model raises
            // these and the page turns them into changes on the test component, the macro combo
            // box or the turbo and remap pads.
            settingVm.OriginalKeysChange = SettingVm_OriginalKeysChange;
            settingVm.ModifyKeysChange = SettingVm_ModifyKeysChange;
            settingVm.OriginalLeftThumbXChange = SettingVm_OriginalLeftThumbXChange;
            settingVm.OriginalLeftThumbYChange = SettingVm_OriginalLeftThumbYChange;
            settingVm.OriginalRightThumbXChange = SettingVm_OriginalRightThumbXChange;
            settingVm.OriginalRightThumbYChange = SettingVm_OriginalRightThumbYChange;
            settingVm.LeftThumbXChange = SettingVm_LeftThumbXChange;
            settingVm.LeftThumbYChange = SettingVm_LeftThumbYChange;
            settingVm.RightThumbXChange = SettingVm_RightThumbXChange;
            settingVm.RightThumbYChange = SettingVm_RightThumbYChange;
            settingVm.LeftTriggerPressValueChange = SettingVm_LeftTriggerPressValueChange;
            settingVm.RightTriggerPressValueChange = SettingVm_RightTriggerPressValueChange;
            settingVm.MacroResetTriggerKeyAction = SettingVm_MacroResetTriggerKey;
            settingVm.TurboClearAction = SettingVm_TurboClearAction;    
            settingVm.RemapClearAction = SettingVm_RemapClearAction;
            settingVm.DeadzoneEnabledChanged = settingVm_DeadzoneEnabledChange;
            settingVm.LeftDeadzoneValueChanged = settingVm_LeftDeadzoneValueChange;
            settingVm.RightDeadzoneValueChanged = settingVm_RightDeadzoneValueChange;
            // Finds the ScrollViewer inside the macro grid and scrolls it to the end; if the grid
            // has none yet, the null-conditional call makes this a no-op.
            settingVm.ScrollToBottom = () => { DG_Macro.FindVisualChild<ScrollViewer>()?.ScrollToBottom(); };
        }

        /// <summary>
        /// Loads a configuration into the page; the original object is kept untouched and all edits
        /// go to the clone built by SetClone.
        /// </summary>
        public SettingPage(string name, Configs configs) : this()
        {
            settingVm.ConfigsOriginalObject = configs;
            settingVm.ConfigsCloneObject = this.SetClone(configs);
            settingVm.ConfigName = name;

            #region 控制器
            // The trigger key choices are rebuilt for the stored controller before the macro
            // section below searches them for the saved trigger key.
            SetMacroTriggerItems((ControllerType)settingVm.ConfigsCloneObject.ControllerType);
            // Finds the button name for the stored controller number; if no entry matches, the
            // default pair has a null key, no button is selected and the child controls keep their
            // own controller type.
            var pair = DictController.ToList().FirstOrDefault(x => (int)x.Value == settingVm.ConfigsCloneObject.ControllerType);
            // Marks exactly the matching image button as selected and points the turbo, remap and
            // test views at that controller.
            ImageButton_UniformGrid.Children.Cast<ImageButton>().ToList().ForEach((ib) =>
            {
                ib.IsSelected = ib.Name == pair.Key;
                if (ib.IsSelected)
                {
                    turboSettings.ControllerType = pair.Value;
                    remapSettings.ControllerType = pair.Value;
                    testComponent.ControllerType = pair.Value;
                }
            });
            #endregion

            #region 連發鍵
            // Turbo items are copied into the view model only when the clone list is non-null and
            // non-empty; the collection itself is created lazily here and in the turbo handlers.
            if (settingVm.ConfigsCloneObject.Turbo != null)
            {
                if (settingVm.ConfigsCloneObject.Turbo?.Count != 0)
                {
                    if (settingVm.TurboItemCollection == null)
                    {
                        settingVm.TurboItemCollection = new ObservableCollection<TurboItem>();
                    }
                    settingVm.ConfigsCloneObject.Turbo?.ForEach((turbo) =>
                    {
                        // Items made by SetClone carry no delete callback, so one is attached here
                        // to route a row's delete request to the view model.
                        turbo.DeleteTurbo = (item) =>
                        {
                            settingVm.DeleteTurboItem(item);
                        };
                        // The same object is added to the view model collection and stays in the
                        // clone's Turbo list, which is why later removals touch both.
                        settingVm.TurboItemCollection.Add(turbo);
                    });
                }
            }
            #endregion

            #region 鍵盤按鍵重新映射
            // Remap items are loaded the same way as turbo items: shared objects, a delete
            // callback attached, collection created only when needed.
            if (settingVm.ConfigsCloneObject.Remap != null)
            {
                if (settingVm.ConfigsCloneObject.Remap?.Count != 0)
                {
                    if (settingVm.RemapItemCollection == null)
                    {
                        settingVm.RemapItemCollection = new ObservableCollection<RemapItem>();
                    }
                    settingVm.ConfigsCloneObject.Remap?.ForEach((remap) =>
                    {
                        remap.DeleteRemap = (item) =>
                        {
                            settingVm.DeleteRemapItem(item);
                        };
                        settingVm.RemapItemCollection.Add(remap);
                    });
                }
            }
            #endregion

            #region 宏
            // A trigger key of 0 means none; it maps to index 0, where SetMacroTriggerItems puts
            // the "None" entry whose Key is left at its default.
            if (settingVm.ConfigsCloneObject.MacroTriggerKey != 0)
            {
                // Looks up the saved trigger among the current controller's choices; if it is not
                // there, such as a filtered key, the combo box keeps whatever selection it already
                // had.
                var keyNameImage = cboMacoTriggerKeyName.Items.Cast<KeyNameImage>().FirstOrDefault(i => i.Key == settingVm.ConfigsCloneObject.MacroTriggerKey);
                if (keyNameImage != null)
                {
                    cboMacoTriggerKeyName.SelectedItem = keyNameImage;
                }
            }
            else
            {
                cboMacoTriggerKeyName.SelectedIndex = 0;
            }
            if (settingVm.ConfigsCloneObject.Macro != null)
            {
                if (settingVm.ConfigsCloneObject.Macro?.Count != 0)
                {
                    if (settingVm.MacroItemCollection == null)
                    {
                        settingVm.MacroItemCollection = new ObservableCollection<MacroItem>();
                    }

                    // Each macro row gets edit, delete, move up and move down callbacks that all
                    // forward to the view model with the row's item.
                    settingVm.ConfigsCloneObject.Macro?.ForEach((macro) =>
                    {
                        macro.EditMacro = (item) =>
                        {
                            settingVm.EditMacroItem(item);
                        };
                        macro.DeleteMacro = (item) =>
                        {
                            settingVm.DeleteMacroItem(item);
                        };
                        macro.MoveUp = (item) =>
                        {
                            settingVm.MacroMoveUp(item);
                        };
                        macro.MoveDown = (item) =>
                        {
                            settingVm.MacroMoveDown(item);
                        };
                        settingVm.MacroItemCollection.Add(macro);
                    });
                }
            }
            #endregion

            // Scalar settings are copied from the clone into view model properties for binding;
            // these copies are separate values from the clone fields.
            settingVm.IsShock = settingVm.ConfigsCloneObject.GamepadShock;
            settingVm.ShockValue = settingVm.ConfigsCloneObject.ShockValue;
            settingVm.IsAnalogZoom = settingVm.ConfigsCloneObject.AnalogZoom;
            settingVm.AnalogLeftValue = settingVm.ConfigsCloneObject.AnalogLeft;
            settingVm.AnalogRightValue = settingVm.ConfigsCloneObject.AnalogRight;
            settingVm.IsDeadZone = settingVm.ConfigsCloneObject.DeadZone;
            settingVm.DeadLeftValue = settingVm.ConfigsCloneObject.DeadLeft;
            settingVm.DeadRightValue = settingVm.ConfigsCloneObject.DeadRight;
            settingVm.IsTouchPad = settingVm.ConfigsCloneObject.TouchPad;
            // TouchPadMode becomes two exclusive flags: 0 sets only TouchPadMode0, 1 sets only
            // TouchPadMode1, and any other value leaves both false.
            settingVm.TouchPadMode0 = settingVm.ConfigsCloneObject.TouchPadMode == 0 ? true : false;
            settingVm.TouchPadMode1 = settingVm.ConfigsCloneObject.TouchPadMode == 1 ? true : false;
            settingVm.LTLockValue = settingVm.ConfigsCloneObject.LTLock;
            settingVm.RTLockValue = settingVm.ConfigsCloneObject.RTLock;
        }

        /// <summary>
        /// Same as the two-argument constructor, then records whether the configuration is being
        /// created for the first time.
        /// </summary>
        public SettingPage(string name, Configs configs,bool isNewCreate) : this(name,configs) 
        {
            settingVm.IsNewCreate = isNewCreate;
        }

        /// <summary>
        /// Builds an editable copy: scalar fields are assigned one by one and each turbo, remap and
        /// macro entry is rebuilt as a new item object, so adding or removing items on the copy
        /// does not change the original's lists.
        /// </summary>
        private Configs SetClone(Configs originalConfigs)
        {
            Configs cloneConfig = new Configs();
            cloneConfig.ControllerType = originalConfigs.ControllerType;
            cloneConfig.GamepadShock = originalConfigs.GamepadShock;
            cloneConfig.ShockValue = originalConfigs.ShockValue;
            cloneConfig.AnalogZoom = originalConfigs.AnalogZoom;
            cloneConfig.AnalogLeft = originalConfigs.AnalogLeft;
            cloneConfig.AnalogRight = originalConfigs.AnalogRight;
            cloneConfig.DeadZone = originalConfigs.DeadZone;
            cloneConfig.DeadLeft = originalConfigs.DeadLeft;
            cloneConfig.DeadRight = originalConfigs.DeadRight;
            cloneConfig.TouchPad = originalConfigs.TouchPad;
            cloneConfig.TouchPadMode = originalConfigs.TouchPadMode;
            cloneConfig.LTLock = originalConfigs.LTLock;
            cloneConfig.RTLock = originalConfigs.RTLock;

            #region 連發鍵
            // Creates the list only if the new Configs did not already provide one, so the Add
            // calls below always have a target.
            if (cloneConfig.Turbo == null)
            { 
                cloneConfig.Turbo = new List<TurboItem>(); 
            }

            // A null source list is skipped; each copied item takes its Controller from the
            // original's ControllerType number, not from the source item's own Controller.
            originalConfigs.Turbo?.ForEach((turbo) =>
            {
                cloneConfig.Turbo.Add(new TurboItem()
                { 
                    KeyValue= turbo.KeyValue,
                    Speed= turbo.Speed,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });
            #endregion

            #region 鍵盤按鍵重新映射
            if (cloneConfig.Remap == null)
            {
                cloneConfig.Remap = new List<RemapItem>();
            }
            originalConfigs.Remap?.ForEach((remap) =>
            {
                cloneConfig.Remap.Add(new RemapItem()
                {
                    KeyValue = remap.KeyValue,
                    RemapKeys = remap.RemapKeys,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });
            #endregion

            #region 宏
            // The trigger key is copied even when the macro list is empty or null.
            cloneConfig.MacroTriggerKey = originalConfigs.MacroTriggerKey;
            if (cloneConfig.Macro == null)
            {
                cloneConfig.Macro = new List<MacroItem>();
            }
            originalConfigs.Macro?.ForEach((macro) => 
            { 
                cloneConfig.Macro.Add(new MacroItem()
                { 
                    MacroKeys = macro.MacroKeys,
                    PressTime = macro.PressTime,
                    ReleaseTime = macro.ReleaseTime,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });
            #endregion

            return cloneConfig;
        }

        /// <summary>
        /// Called by the view model to reset the trigger selection to "None" at index 0.
        /// </summary>
        private void SettingVm_MacroResetTriggerKey()
        {
            cboMacoTriggerKeyName.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the macro trigger combo box for a controller and optionally reselects a
        /// position; idx is an index into the new list, not a key value.
        /// </summary>
        public void SetMacroTriggerItems(ControllerType controller,int? idx = null)
        {
            ObservableCollection<KeyNameImage> items = new ObservableCollection<KeyNameImage> ();
            switch (controller)
            {
                case ControllerType.XB:
                    // Takes every key that has images for this pad, minus filterNoUseKeys, and
                    // pairs it with the same pad's display name and its normal and selected image
                    // paths.
                    DeviceBase.Dict_XB_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach((pair) =>
                    {
                        items.Add(new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_XB_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        });
                    });
                    break;
                case ControllerType.PS:
                    DeviceBase.Dict_PS_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach((pair) =>
                    {
                        items.Add(new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_PS_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        });
                    });
                    break;
                case ControllerType.SW:
                    DeviceBase.Dict_SW_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach((pair) =>
                    {
                        items.Add(new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_SW_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        });
                    });
                    break;
            }
            // The "None" entry is always placed at index 0, after the switch, so it exists even
            // when the controller matched no case and the list is otherwise empty.
            items.Insert(0,new KeyNameImage()
            {
                Name = "None",
                NormalImage = ""
            });

            (this.DataContext as SettingViewModel).MacroTriggerKeyName = items;
            cboMacoTriggerKeyName.ItemsSource = items;
            // With idx null the new ItemsSource is set without choosing a selection;
            // ImageButton_Click passes the previous SelectedIndex so the same position stays
            // selected after a controller switch.
            if (idx != null)
            {
                cboMacoTriggerKeyName.SelectedIndex = (int)idx;
            }
        }

        #region 類比死區變化事件
        /// <summary>
        /// Shows the dead zone overlay on both test sticks when enabled and collapses it otherwise;
        /// both sticks always share the one flag.
        /// </summary>
        public void settingVm_DeadzoneEnabledChange(bool enabled)
        {
            testComponent.LeftStick.IsDeadzoneEnabled = enabled ? Visibility.Visible : Visibility.Collapsed;
            testComponent.RightStick.IsDeadzoneEnabled = enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Passes the left dead zone value straight to the left test stick; no scaling or range
        /// check happens here.
        /// </summary>
        private void settingVm_LeftDeadzoneValueChange(double value)
        {
            testComponent.LeftStick.DeadzoneRatio = value;
        }

        private void settingVm_RightDeadzoneValueChange(double value)
        {
            testComponent.RightStick.DeadzoneRatio = value;
        }
        #endregion

        #region 搖桿模擬座標事件
        /// <summary>
        /// These stick handlers use Dispatcher.Invoke so they can be raised from a non-UI thread;
        /// each call runs the assignment on the page's UI thread and waits for it to finish.
        /// </summary>
        private void SettingVm_LeftThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.LeftStick.ThumbX = obj);
        }

        private void SettingVm_LeftThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.LeftStick.ThumbY = obj);
        }

        private void SettingVm_RightThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.RightStick.ThumbX = obj);
        }

        private void SettingVm_RightThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.RightStick.ThumbY = obj);
        }
        #endregion

        #region 搖桿原始座標事件
        /// <summary>
        /// Same marshalling as above, but for the raw input coordinates the test stick shows next
        /// to the processed ones.
        /// </summary>
        private void SettingVm_OriginalLeftThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.LeftStick.OriginalThumbX = obj);
        }

        private void SettingVm_OriginalLeftThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.LeftStick.OriginalThumbY = obj);
        }

        private void SettingVm_OriginalRightThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.RightStick.OriginalThumbX = obj);
        }

        private void SettingVm_OriginalRightThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() => testComponent.RightStick.OriginalThumbY = obj);
        }
        #endregion

        #region 按鍵工具與指引圖同步更新事件
        /// <summary>
        /// Replaces the test component's selected keys with exactly those whose Key is in the given
        /// list, clearing first so keys released since the last call are deselected.
        /// </summary>
        private void SettingVm_OriginalKeysChange(List<uint> obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                testComponent.listKeyItems.SelectedItems.Clear();
                testComponent.listKeyItems.Items.Cast<KeyNameImage>().Where(x => obj.Contains(x.Key)).ToList().ForEach((kni) =>
                { 
                    testComponent.listKeyItems.SelectedItems.Add(kni);
                });
            });
        }

        /// <summary>
        /// Sets each key button on the test component's pad to checked if its Tag is in the list
        /// and unchecked otherwise.
        /// </summary>
        private void SettingVm_ModifyKeysChange(List<uint> obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Takes the first direct child of the test view whose base type is BaseGamepad; a
                // deeper subclass would not match and then nothing is updated.
                var controller = testComponent.main.Children.Cast<UIElement>().ToList().FirstOrDefault(x => x.GetType().BaseType == typeof(BaseGamepad));
                if (controller != null)
                {
                    // The pad is cast by remapSettings.ControllerType; this matches the test
                    // component's pad because the constructor and ImageButton_Click always set
                    // both types together.
                    switch (remapSettings.ControllerType)
                    {
                        case ControllerType.XB:
                            var xb = (XB.XBController)controller;
                            xb.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                            {
                                y.IsChecked = obj.Contains((uint)y.Tag);
                            });
                            break;
                        case ControllerType.PS:
                            var ps = (PS.PSController)controller;
                            ps.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                            {
                                y.IsChecked = obj.Contains((uint)y.Tag);
                            });
                            break;
                        case ControllerType.SW:
                            var ns = (NS.NSController)controller;
                            ns.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                            {
                                y.IsChecked = obj.Contains((uint)y.Tag);
                            });
                            break;
                    }
                }
            });
        }
        #endregion

        #region 模擬Trigger按下狀態
        /// <summary>
        /// Moves the left trigger slider to the raw value and shows it as a truncated percent of
        /// 255, e.g. 128 gives 128 × 100 / 255 = 50.19, shown as "50 %".
        /// </summary>
        private void SettingVm_LeftTriggerPressValueChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                testComponent.LeftTriggerSlider.Value = obj;
                testComponent.LeftTriggerSliderText.Text = $"{(int)(obj * 100.0 / 255.0)} %";
            });
        }

        /// <summary>
        /// Right trigger counterpart of the handler above, with the same 0 to 255 to percent
        /// conversion.
        /// </summary>
        private void SettingVm_RightTriggerPressValueChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                testComponent.RightTriggerSlider.Value = obj;
                testComponent.RightTriggerSliderText.Text = $"{(int)(obj * 100.0 / 255.0)} %";
            });
        }
        #endregion

        #region button控制器點擊操作
        #region 自定義頭模按鈕點擊事件
        /// <summary>
        /// Handles a click on one of the controller image buttons; for PS or SW it first gathers
        /// items with keys the target pad lacks, then selects the clicked button and retargets the
        /// page.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton imgButton = (ImageButton)sender;
            #region 判斷更換控制器
            // An XB target has no unsupported key list, so switching to XB never prompts or
            // removes items.
            if (imgButton.Name == "IB_PS" || imgButton.Name == "IB_SW")
            {
                IEnumerable<TurboItem> customTurbo = null;
                List<RemapItem> customRemap = new List<RemapItem>();
                if (imgButton.Name == "IB_PS")
                {
                    // A lazy query over the turbo collection; it stays null when the collection is
                    // null, and is enumerated again by Count() and ToList() below.
                    customTurbo = settingVm.TurboItemCollection?.Where(x => psUnsupportedKeys.Contains(x.KeyValue));
                    if (settingVm.RemapItemCollection != null)
                    {
                        // A remap item is collected if either its source key or any of its target
                        // keys is unsupported; continue keeps one item from being added twice.
                        foreach (var remap in settingVm.RemapItemCollection)
                        {
                            if (psUnsupportedKeys.Contains(remap.KeyValue))
                            {
                                customRemap.Add(remap);
                                continue;
                            }
                            if (remap.RemapKeys.Any(y => psUnsupportedKeys.Contains(y)))
                            {
                                customRemap.Add(remap);
                                continue;
                            }
                        }
                    }
                }
                else if (imgButton.Name == "IB_SW")
                {
                    customTurbo = settingVm.TurboItemCollection?.Where(x => swUnsupportedKeys.Contains(x.KeyValue));
                    if (settingVm.RemapItemCollection != null)
                    {
                        foreach (var remap in settingVm.RemapItemCollection)
                        {
                            if (swUnsupportedKeys.Contains(remap.KeyValue))
                            {
                                customRemap.Add(remap);
                                continue;
                            }
                            if (remap.RemapKeys.Any(y => swUnsupportedKeys.Contains(y)))
                            {
                                customRemap.Add(remap);
                                continue;
                            }
                        }
                    }
                }

                // The prompt only appears when at least one turbo or remap item would be lost;
                // answering No leaves everything unchanged, including the current controller
                // selection.
                if ((customTurbo != null && customTurbo.Count() != 0) || (customRemap != null && customRemap.Count() != 0))
                {
                    var result = MessageBox.Show(Properties.Resources.MsgText_2, Properties.Resources.Title, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }
                    if (customTurbo != null)
                    {
                        // ToList snapshots the lazy query before removing, because removing from
                        // the collection while the query is still being enumerated would break the
                        // enumeration.
                        customTurbo.ToList().ForEach((t) =>
                        {
                            settingVm.TurboItemCollection.Remove(t);
                            // Removal is repeated on the clone list because the same item objects
                            // live in both places.
                            settingVm.ConfigsCloneObject.Turbo.Remove(t);
                        });
                    }
                    if (customRemap != null)
                    {
                        customRemap.ToList().ForEach((r) =>
                        {
                            settingVm.RemapItemCollection.Remove(r);
                            settingVm.ConfigsCloneObject.Remap.Remove(r);
                        });
                    }
                }
            }


            // Selects only the clicked button; for it, the clone's controller number, every turbo,
            // remap and macro item, the three child views and the macro trigger list are all moved
            // to the new controller.
            ImageButton_UniformGrid.Children.Cast<ImageButton>().ToList().ForEach((ib) =>
            {
                ib.IsSelected = ib.Name == imgButton.Name;
                if (ib.IsSelected)
                {
                    settingVm.ConfigsCloneObject.ControllerType = (int)DictController[ib.Name];
                    settingVm.TurboItemCollection?.ToList().ForEach((turbo) =>
                    {
                        turbo.Controller = DictController[ib.Name];
                    });
                    settingVm.RemapItemCollection?.ToList().ForEach((remap) =>
                    {
                        remap.Controller = DictController[ib.Name];
                    });
                    settingVm.MacroItemCollection?.ToList().ForEach((macro) =>
                    {
                        macro.Controller = DictController[ib.Name];
                    });
                    turboSettings.ControllerType = DictController[ib.Name];
                    remapSettings.ControllerType = DictController[ib.Name];
                    testComponent.ControllerType = DictController[ib.Name];
                    // The current trigger index is passed through so the same position is
                    // reselected in the rebuilt list.
                    SetMacroTriggerItems(DictController[ib.Name], cboMacoTriggerKeyName.SelectedIndex);
                } 
            });
            #endregion
        }
        #endregion
        #endregion

        #region 宏
        #region 宏觸發鍵數據列
        #region 第一欄顯示文字
        /// <summary>
        /// Row headers show a 1-based position, e.g. the row at index 0 shows 1; DataGrid_MouseMove
        /// copies this header into TB_Idx while dragging.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex() + 1;
        }
        #endregion
        #region 拖曳事件 
        /// <summary>
        /// Starts a macro row drag: if the press is on a row, the move cursor is shown, the row's
        /// item is remembered and its key images are drawn for the drag popup; a press outside any
        /// row starts nothing.
        /// </summary>
        private void DataGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridRow dataGridRow = DG_Macro.TryFindFromPoint<DataGridRow>(e.GetPosition(DG_Macro));

            if (dataGridRow == null)
            {
                return;
            }

            if (DG_Macro.Cursor != Cursors.SizeAll)
            {
                DG_Macro.Cursor = Cursors.SizeAll;
            }

            //設定拖曳控制項
            IsDragging = true;
            DraggedItem = dataGridRow.Item;
            // The cast assumes every row item in DG_Macro is a MacroItem.
            CreateImage((MacroItem)dataGridRow.Item);
        }

        /// <summary>
        /// While a drag is active and the left button is still down, keeps the popup beside the
        /// pointer and selects the row under it, making that row the drop target.
        /// </summary>
        private void DataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsDragging || e.LeftButton != MouseButtonState.Pressed) { return; }

            if (DG_Macro.Cursor != Cursors.SizeAll)
            {
                DG_Macro.Cursor = Cursors.SizeAll;
            }

            // The popup binds to the dragged item so its contents describe the row being moved.
            DG_Popup.DataContext = DraggedItem;

            if (!DG_Popup.IsOpen)
            {
                DG_Popup.IsOpen = true;
            }

            var mousePos = e.GetPosition(DG_Macro);
            var popupSize = new Size(DG_Popup.ActualWidth, DG_Popup.ActualHeight);
            // Places the popup 10 pixels right and 10 pixels below the pointer, in DG_Macro
            // coordinates, using the popup's current rendered size.
            DG_Popup.PlacementRectangle = new Rect(new Point(mousePos.X + 10, mousePos.Y + 10), popupSize);

            //自動選取滑鼠進入的項目
            DataGridRow dataGridRow = DG_Macro.TryFindFromPoint<DataGridRow>(mousePos);
            if (dataGridRow != null)
            {                
                // The selection doubles as the drop target; DataGrid_MouseLeftButtonUp reads
                // SelectedItem instead of hit-testing again.
                DG_Macro.SelectedItem = dataGridRow.Item;
                TB_Idx.Text = dataGridRow.Header.ToString();
            }
            
        }

        /// <summary>
        /// Ends a drag: moves the dragged item to the selected row's position, then always clears
        /// the drag flag and closes the popup, even when nothing moved.
        /// </summary>
        private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDragging) { return; }

            DG_Macro.Cursor = Cursors.Arrow;

            var targetItem = DG_Macro.SelectedItem;
            if (targetItem != null && DraggedItem != targetItem)
            {
                int removedIdx = settingVm.MacroItemCollection.IndexOf((MacroItem)DraggedItem);
                int targetIdx = settingVm.MacroItemCollection.IndexOf((MacroItem)targetItem);

                // Moving down: each swap with the dragged slot shifts items up by one. For
                // [A,B,C,D] dragging A (0) to C (2): i=2 gives [C,B,A,D], i=1 gives [B,C,A,D], so
                // A lands at index 2.
                if (targetIdx > removedIdx)
                {
                    for (int i = targetIdx; i > removedIdx; i--)
                    {
                        var swap= settingVm.MacroItemCollection[i];
                        settingVm.MacroItemCollection[i] = settingVm.MacroItemCollection[removedIdx];
                        settingVm.MacroItemCollection[removedIdx] = swap;
                    }
                }
                else
                {
                    // Moving up: for [A,B,C,D] dragging D (3) to B (1): i=1 gives [A,D,C,B], i=2
                    // gives [A,D,B,C], so D lands at index 1 and the items between shift down.
                    for (int i = targetIdx; i < removedIdx; i++)
                    {
                        var swap = settingVm.MacroItemCollection[i];
                        settingVm.MacroItemCollection[i] = settingVm.MacroItemCollection[removedIdx];
                        settingVm.MacroItemCollection[removedIdx] = swap;
                    }
                }

                // The clone's macro list is replaced with a fresh list in the new order, because
                // the reorder above changes only the observable collection.
                settingVm.ConfigsCloneObject.Macro = settingVm.MacroItemCollection.ToList();
                // Reselects the moved item, since the selection had followed the pointer onto the
                // target row.
                DG_Macro.SelectedItem = DraggedItem;
            }
            IsDragging = false;
            DG_Popup.IsOpen = false;
        }

        /// <summary>
        /// Fills the drag popup with one 32 by 32 image per key in the macro, using each key's
        /// normal image for the item's own controller.
        /// </summary>
        private void CreateImage(MacroItem macroItem)
        {
            List<string> imgPath = new List<string>();
            // For a controller outside the three cases the list stays empty, so the panel is only
            // cleared.
            switch (macroItem.Controller)
            {
                case ControllerType.XB:
                    imgPath = macroItem.MacroKeys.Select(x => DeviceBase.Dict_XB_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();
                    break;
                case ControllerType.PS:
                    imgPath = macroItem.MacroKeys.Select(x => DeviceBase.Dict_PS_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();
                    break;
                case ControllerType.SW:
                    imgPath = macroItem.MacroKeys.Select(x => DeviceBase.Dict_SW_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();
                    break;
            }

            // Cleared first so images from a previous drag do not pile up.
            ImageStackPanel.Children.Clear();
            imgPath.ForEach((uriString) =>
            {
                ImageStackPanel.Children.Add(new Image()
                {
                    Width = 32,
                    Height = 32,
                    Source = new BitmapImage(new Uri(uriString))
                });
            });
        }
        #endregion
        #endregion

        #region 宏名稱重新命名邏輯
        /// <summary>
        /// Blocks typed text containing any of * / &gt; &lt; ? " | : from entering the rename box;
        /// e.Handled set to true drops the input.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string pattern = "^([^*/><?\"|:]*)$";
            Regex regex = new Regex(pattern);
            e.Handled = !regex.IsMatch(e.Text); 
        }

        /// <summary>
        /// Enter commits the rename and Escape leaves rename mode without changing the name.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            { 
                string oldName = settingVm.ConfigName;
                string newName = (sender as TextBox).Text;              
                // An unchanged name just leaves rename mode without calling Globals.DoRename.
                if (oldName == newName)
                {
                    settingVm.IsRename = false;
                    return;
                }
                else if (!Globals.DoRename(oldName, newName))
                {
                    return;
                }
                settingVm.ConfigName = newName;
                settingVm.IsRename = false;
            }

            if (e.Key == Key.Escape)
            {
                settingVm.IsRename = false;
            }
        }

        /// <summary>
        /// Each time the rename box becomes visible it is loaded with the current name and focused.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            { 
                (sender as TextBox).Text = settingVm.ConfigName;
                (sender as TextBox).Focus();
                (sender as TextBox).Dispatcher.BeginInvoke(new Action(() =>
                {
                    (sender as TextBox).SelectAll();
                }));  
            }
        }

        /// <summary>
        /// Leaving the box with a changed name asks whether to keep it; Yes renames, and No leaves
        /// rename mode with the old name.
        /// </summary>
        private void TextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string newName = (sender as TextBox).Text;
            if (newName.Equals(settingVm.ConfigName))
            {
                settingVm.IsRename = false;
                return;
            }
            var result = MessageBox.Show(Properties.Resources.MsgText_3, Properties.Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(result == MessageBoxResult.Yes)
            {
                // A failed rename returns with IsRename still true, so the box stays in rename
                // mode.
                if (!Globals.DoRename(settingVm.ConfigName.ToLower(), newName))
                {
                    return;
                }
                settingVm.ConfigName = newName;
                settingVm.IsRename = false;
            }
            else
            {
                settingVm.IsRename = false;
            }
        }
        #endregion
        #endregion

        #region 連發鍵
        #region local事件
        /// <summary>
        /// Loads the turbo panel from the clicked key: if the key is unclicked, there is no
        /// collection yet, or the key has no turbo item, the panel is reset to off with speed 10.
        /// </summary>
        private void TurboSettings_OnKeyClicked(object sender, TurboSettingKeyClickedEventArgs e)
        {
            if (!e.IsKeyClicked)
            {
                turboSettings.chkEnabled.IsChecked = false;
                turboSettings.SliderSpeed.Value = 10;
                return;
            }                

            if (settingVm.TurboItemCollection == null)
            {
                turboSettings.chkEnabled.IsChecked = false;
                turboSettings.SliderSpeed.Value = 10;
                return;
            }
            var turboItem = settingVm.TurboItemCollection.FirstOrDefault(x => x.KeyValue == (uint)e.Key);
            if (turboItem == null)
            {
                turboSettings.chkEnabled.IsChecked = false;
                turboSettings.SliderSpeed.Value = 10;
                return;
            }
            // OnEnabled is detached while the checkbox and slider are loaded from the stored item,
            // so TurboSettings_OnEnabled does not run for these programmatic changes; it is
            // reattached right after.
            turboSettings.OnEnabled -= TurboSettings_OnEnabled;
            turboSettings.chkEnabled.IsChecked = true;
            turboSettings.SliderSpeed.Value = turboItem.Speed;
            turboSettings.OnEnabled += TurboSettings_OnEnabled;
        }

        /// <summary>
        /// Applies the panel's enable state to the key: enabling adds a new item or updates the
        /// existing speed, and disabling removes the key's item.
        /// </summary>
        private void TurboSettings_OnEnabled(object sender, TurboSettingEnabledEventArgs e)
        {
            if (e.IsEnabled)
            {
                if (settingVm.TurboItemCollection == null)
                {
                    settingVm.TurboItemCollection = new ObservableCollection<TurboItem>();
                }
                var turboItem = settingVm.TurboItemCollection.FirstOrDefault(x => x.KeyValue == (uint)e.Key);
                if (turboItem == null)
                {
                    // SpeedValue is truncated to int, e.g. 12.7 becomes 12; the new item takes the
                    // turbo panel's current controller and a delete callback to the view model.
                    var newTurboItem = new TurboItem()
                    {
                        Controller = turboSettings.ControllerType,
                        KeyValue = (uint)e.Key,
                        Speed = (int)e.SpeedValue,
                        DeleteTurbo = (obj) =>
                        {
                            settingVm.DeleteTurboItem(obj);
                        }
                    };
                    settingVm.TurboItemCollection.Add(newTurboItem);
                    // Added to both the view model collection and the clone list so the saved copy
                    // and the grid agree.
                    settingVm.ConfigsCloneObject.Turbo.Add(newTurboItem);
                }
                else
                {
                    turboItem.Speed = (int)e.SpeedValue;
                }
            }
            else
            {
                // Disabling a key with no turbo item changes nothing, not even the slider.
                var turboItem = settingVm.TurboItemCollection?.FirstOrDefault(x => x.KeyValue == (uint)e.Key);
                if (turboItem != null)
                {
                    turboSettings.SliderSpeed.Value = 10;
                    settingVm.TurboItemCollection.Remove(turboItem);
                    settingVm.ConfigsCloneObject.Turbo.Remove(turboItem);
                }
            }
        }

        /// <summary>
        /// Clicking a turbo row checks that row's key on the turbo pad, unchecks all other keys,
        /// and loads the checkbox and slider from the row.
        /// </summary>
        private void TurboDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGridRow = (sender as DataGrid).TryFindFromPoint<DataGridRow>(e.GetPosition(sender as DataGrid));
            if (dataGridRow == null)
            {
                return;
            }

            // The button and panel changes below are made between SetLocalEvent(false) and
            // SetLocalEvent(true).
            turboSettings.SetLocalEvent(false);
            var turboItem = (TurboItem)dataGridRow.DataContext;
            // The pad is the first direct subclass of BaseGamepad among the turbo view's children;
            // with none found only the SetLocalEvent calls run.
            var controller = turboSettings.main.Children.Cast<UIElement>().ToList().FirstOrDefault(x => x.GetType().BaseType == typeof(BaseGamepad));
            if (controller != null)
            {
                switch (turboSettings.ControllerType)
                {
                    case ControllerType.XB:
                        var xb = (XB.XBController)controller;
                        xb.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            // Tag is read as a GamepadKeys and then compared as uint with the
                            // item's stored key value.
                            if ((uint)(GamepadKeys)y.Tag == turboItem.KeyValue)
                            {
                                turboSettings.grid_speed.IsEnabled = true;
                                y.IsChecked = true;
                                turboSettings.chkEnabled.IsChecked = true;
                                turboSettings.SliderSpeed.Value = turboItem.Speed;
                            }
                            else
                            {
                                y.IsChecked = false;
                            }
                        });
                        break;
                    case ControllerType.PS:
                        var ps = (PS.PSController)controller;
                        ps.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if ((uint)(GamepadKeys)y.Tag == turboItem.KeyValue)
                            {
                                turboSettings.grid_speed.IsEnabled = true;
                                y.IsChecked = true;
                                turboSettings.chkEnabled.IsChecked = true;
                                turboSettings.SliderSpeed.Value = turboItem.Speed;
                            }
                            else
                            {
                                y.IsChecked = false;
                            }
                        });
                        break;
                    case ControllerType.SW:
                        var ns = (NS.NSController)controller;
                        ns.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if ((uint)(GamepadKeys)y.Tag == turboItem.KeyValue)
                            {
                                turboSettings.grid_speed.IsEnabled = true;
                                y.IsChecked = true;
                                turboSettings.chkEnabled.IsChecked = true;
                                turboSettings.SliderSpeed.Value = turboItem.Speed;
                            }
                            else
                            {
                                y.IsChecked = false;
                            }
                        });
                        break;
                }
            }
            turboSettings.SetLocalEvent(true);
        }
        #endregion

        #region 按鍵清除按鈕事件
        /// <summary>
        /// Resets the turbo panel to off with speed 10, then raises Click on each checked key
        /// button of the current pad, so each one goes through the same path as a user click.
        /// </summary>
        private void SettingVm_TurboClearAction()
        {
            turboSettings.chkEnabled.IsChecked = false;
            turboSettings.SliderSpeed.Value = 10;
            var controller = turboSettings.main.Children.Cast<UIElement>().ToList().FirstOrDefault(x => x.GetType().BaseType == typeof(BaseGamepad));
            if (controller != null)
            {
                switch (turboSettings.ControllerType)
                {
                    case ControllerType.XB:
                        var xb = (XB.XBController)controller;
                        xb.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                    case ControllerType.PS:
                        var ps = (PS.PSController)controller;
                        ps.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                    case ControllerType.SW:
                        var ns = (NS.NSController)controller;
                        ns.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                }
            }
        }
        #endregion
        #endregion

        #region 鍵盤按鍵重新映射
        #region local事件
        /// <summary>
        /// Loads the remap key list for the clicked pad key: an existing mapping selects its target
        /// keys, otherwise the key itself is selected, meaning it maps to itself.
        /// </summary>
        private void RemapSettings_OnKeyClicked(object sender, RemapSettingKeyClickedEventArgs e)
        {
            // An unclicked key just clears the list selection.
            if (!e.IsKeyClicked)
            {
                remapSettings.listKeyItems.SelectedItems.Clear();
                return;
            }                

            // OnListSelected is detached while the selection is rebuilt here, so
            // RemapSettings_OnListSelected does not treat these changes as user edits; it is
            // reattached at the end.
            remapSettings.OnListSelected -= RemapSettings_OnListSelected;
            remapSettings.listKeyItems.SelectedItems.Clear();
            if (settingVm.RemapItemCollection == null)
            {
                var keyNameImage = remapSettings.listKeyItems.Items.Cast<KeyNameImage>().FirstOrDefault(x => x.Key == (uint)e.Key);
                remapSettings.listKeyItems.SelectedItems.Add(keyNameImage);
            }
            else
            {
                var remapItem = settingVm.RemapItemCollection.FirstOrDefault(x => x.KeyValue == (uint)e.Key);
                if (remapItem == null)
                {
                    var keyNameImage = remapSettings.listKeyItems.Items.Cast<KeyNameImage>().FirstOrDefault(y => y.Key == (uint)e.Key);
                    remapSettings.listKeyItems.SelectedItems.Add(keyNameImage);
                }
                else
                {
                    // Selects each stored target key; a target missing from the list yields null
                    // from FirstOrDefault, and that null is what gets added to SelectedItems.
                    remapItem.RemapKeys.ForEach((x) =>
                    {
                        var keyNameImage = remapSettings.listKeyItems.Items.Cast<KeyNameImage>().FirstOrDefault(y => y.Key == x);
                        remapSettings.listKeyItems.SelectedItems.Add(keyNameImage);
                    });
                }
            }
            remapSettings.OnListSelected += RemapSettings_OnListSelected;
        }

        /// <summary>
        /// Turns the list selection for a key into a remap item: a selection of only the key itself
        /// removes the mapping, otherwise an item is created or its target keys are replaced.
        /// </summary>
        private void RemapSettings_OnListSelected(object sender, RemapSettingListKeySelectedEventArgs e)
        {
            if (settingVm.RemapItemCollection == null)
            {
                settingVm.RemapItemCollection = new ObservableCollection<RemapItem>();
            }

            var remapItem = settingVm.RemapItemCollection.FirstOrDefault(x => x.KeyValue == (uint)e.Key);
            // Mapping a key only to itself counts as no remap; when no item exists for the key,
            // both Remove calls find nothing and change nothing.
            if(e.Selected.Count == 1 && (uint)e.Key == e.Selected[0].Key)
            {
                settingVm.RemapItemCollection.Remove(remapItem);
                settingVm.ConfigsCloneObject.Remap.Remove(remapItem);
            }
            else if (remapItem == null)
            {
                // The new item takes the remap panel's controller, the selected keys in selection
                // order, and a delete callback to the view model.
                remapItem = new RemapItem()
                {
                    Controller = remapSettings.ControllerType,
                    KeyValue = (uint)e.Key,
                    RemapKeys = e.Selected.Select(x => x.Key).ToList(),
                    DeleteRemap = (obj) =>
                    {
                        settingVm.DeleteRemapItem(obj);
                    }
                };
                settingVm.RemapItemCollection.Add(remapItem);
                settingVm.ConfigsCloneObject.Remap.Add(remapItem);
            }
            else
            {
                // An existing item keeps its identity, so the same object in the collection and in
                // the clone list both see the new target keys.
                remapItem.RemapKeys = e.Selected.Select(x => x.Key).ToList();
            }
        }
        #endregion

        #region 按鍵清除按鈕事件
        /// <summary>
        /// Clears the remap list selection, then raises Click on each checked key button of the
        /// current remap pad, so each one goes through the same path as a user click.
        /// </summary>
        private void SettingVm_RemapClearAction()
        {
            remapSettings.listKeyItems.SelectedItems.Clear();
            var controller = remapSettings.main.Children.Cast<UIElement>().ToList().FirstOrDefault(x => x.GetType().BaseType == typeof(BaseGamepad));
            if (controller != null)
            {
                switch (remapSettings.ControllerType)
                {
                    case ControllerType.XB:
                        var xb = (XB.XBController)controller;
                        xb.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                    case ControllerType.PS:
                        var ps = (PS.PSController)controller;
                        ps.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                    case ControllerType.SW:
                        var ns = (NS.NSController)controller;
                        ns.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if (y.IsChecked)
                            {
                                y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                            }
                        });
                        break;
                }
            }
        }
        #endregion

        #region 數據列滑鼠左鍵按下雙向連動按鈕selected
        /// <summary>
        /// Clicking a remap row raises Click on the matching pad key only if it is not already
        /// checked, so the row selects its key without toggling an already selected one off.
        /// </summary>
        private void RemapDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGridRow = (sender as DataGrid).TryFindFromPoint<DataGridRow>(e.GetPosition(sender as DataGrid));
            if (dataGridRow == null)
            {
                return;
            }
            var remapItem = (RemapItem)dataGridRow.DataContext;
            var controller = remapSettings.main.Children.Cast<UIElement>().ToList().FirstOrDefault(x => x.GetType().BaseType == typeof(BaseGamepad));
            if (controller != null)
            {
                switch (remapSettings.ControllerType)
                {
                    case ControllerType.XB:
                        var xb = (XB.XBController)controller;
                        xb.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if ((uint)(GamepadKeys)y.Tag == remapItem.KeyValue)
                            {
                                if (!y.IsChecked)
                                {
                                    y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }
                            }
                        });
                        break;
                    case ControllerType.PS:
                        var ps = (PS.PSController)controller;
                        ps.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if ((uint)(GamepadKeys)y.Tag == remapItem.KeyValue)
                            {
                                if (!y.IsChecked)
                                {
                                    y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }
                            }
                        });
                        break;
                    case ControllerType.SW:
                        var ns = (NS.NSController)controller;
                        ns.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach((y) =>
                        {
                            if ((uint)(GamepadKeys)y.Tag == remapItem.KeyValue)
                            {
                                if (!y.IsChecked)
                                {
                                    y.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                                }
                            }
                        });
                        break;
                }
            }
        }
        #endregion
        #endregion

        #region 滑鼠滾輪事件
        /// <summary>
        /// Sends the wheel to the ScrollViewer that contains the sender's ScrollViewer and marks
        /// the event handled so the inner one does not scroll as well; e.g. offset 300 with Delta
        /// 120 becomes 180, moving up.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = (sender as ScrollViewer).TryFindParent<ScrollViewer>();
            // With no outer ScrollViewer the event is left unhandled, so the inner viewer scrolls
            // normally.
            if (scv != null)
            {
                scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
                e.Handled = true;
            }
        }
        #endregion

        #region 搖桿死區設定
        /// <summary>
        /// Clamps a typed dead zone value to 0 through 100; text that does not parse as a double,
        /// such as an empty box, is left as it is.
        /// </summary>
        private void DeadzoneValue_TextChanged(object sender,TextChangedEventArgs e)
        {
            double num = 0;
            TextBox txb = (TextBox)sender;
            if (!double.TryParse(txb.Text, out num))
            {
                return;
            }
            if (num > 100)
            {
                // Writing Text raises TextChanged again, but the new value 100 or 0 is within
                // range, so that second pass changes nothing.
                txb.Text = 100.ToString();
            }
            else if (num < 0)
            {
                txb.Text = 0.ToString();
            }
        }

        /// <summary>
        /// Only digits may be typed, so no sign or decimal point can be entered through typing;
        /// TextChanged still clamps whatever text results.
        /// </summary>
        private void DeadzoneValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// True only when the text is one or more ASCII digits 0 to 9; an empty string is rejected.
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            return Regex.IsMatch(text, "^[0-9]+$");
        }
        #endregion
    }
}
