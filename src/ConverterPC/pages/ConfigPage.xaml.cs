/*
 * Edits one controller configuration. The constructor keeps the passed Configs as the original and
 * builds a separate copy with SetClone. Controller, turbo, remap, macro, analog and dead-zone
 * edits go to that copy and to the view model's observable collections. Choosing a controller
 * button stamps the new type on the copy and every item, and rebuilds the macro trigger list.
 * Choosing PS or SW first offers to drop paddle-key entries. Macro rows reorder by dragging across
 * three mouse handlers that share IsDragging and DraggedItem, and the name box renames inline
 * through Globals.DoRename.
 */
using AutoUpdaterDotNET;
using ConverterPC.dialogs;
using ConverterPC.Properties;
using ConverterPC.viewmodels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ConverterPC.device;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Interop;
using ConverterPC.themes;

namespace ConverterPC.pages
{
    /// <summary>
    /// ConfigPage.xaml 的互動邏輯
    /// </summary>
    public partial class ConfigPage : UserControl
    {
        /// <summary>
        /// Wires the view model's thumb and trigger-reset callbacks to this page so the view model
        /// can move the stick visuals and reset the trigger combo without touching the controls.
        /// The named-config constructor chains here first, so these hooks exist before any loading.
        /// </summary>
        public ConfigPage()
        {
            InitializeComponent();

            configVm.LeftThumbXChange = ConfigVm_LeftThumbXChange;
            configVm.LeftThumbYChange = ConfigVm_LeftThumbYChange;

            configVm.RightThumbXChange = ConfigVm_RightThumbXChange;
            configVm.RightThumbYChange = ConfigVm_RightThumbYChange;

            configVm.MacroResetTriggerKeyAction = ConfigVm_MacroResetTriggerKey;
        }

        /// <summary>
        /// The passed object is kept untouched as the original, and everything shown and edited
        /// comes from the clone. SetMacroTriggerItems must run before the trigger-key lookup
        /// further down, because that lookup searches the combo's Items, which are filled only by
        /// that call.
        /// </summary>
        public ConfigPage(string name, models.Configs configs) : this()
        {
            configVm.ConfigsOriginalObject = configs;
            configVm.ConfigsCloneObject = SetClone(configs);

            configVm.ConfigName = name;
            SetMacroTriggerItems((ControllerType)configVm.ConfigsCloneObject.ControllerType);

            // FirstOrDefault on the dictionary gives a default pair with a null Key when no
            // controller value matches, and then no button is marked selected.
            var selected = DictController.ToList().FirstOrDefault(x => (int)x.Value == configVm.ConfigsCloneObject.ControllerType);
            ImageButton_UniformGrid.Children.Cast<themes.ImageButton>().ToList().ForEach(ib =>
            {
                ib.IsSelected = ib.Name == selected.Key;
            });

            // Each turbo object gets its edit and delete callbacks and is then added to the
            // view-model collection. The same objects stay in the clone's Turbo list, which is why
            // removals elsewhere update both. An existing collection is appended to rather than
            // replaced.
            if (configVm.ConfigsCloneObject.Turbo is not null)
            {
                if (configVm.ConfigsCloneObject.Turbo?.Count != 0)
                {
                    if (configVm.TurboItemCollection is null)
                        configVm.TurboItemCollection = new ObservableCollection<TurboItem>();

                    configVm.ConfigsCloneObject.Turbo?.ForEach(turbo =>
                    {
                        turbo.EditTurbo = item =>
                        {
                            configVm.EidtTurboItem(item);
                        };

                        turbo.DeleteTurbo = item =>
                        {
                            configVm.DeleteTurboItem(item);
                        };

                        configVm.TurboItemCollection.Add(turbo);
                    });
                }
            }

            // Same wiring as for turbo: the remap objects are shared between the clone's Remap
            // list and the view-model collection.
            if (configVm.ConfigsCloneObject.Remap is not null)
            {
                if (configVm.ConfigsCloneObject.Remap?.Count != 0)
                {
                    if (configVm.RemapItemCollection is null)
                        configVm.RemapItemCollection = new ObservableCollection<RemapItem>();

                    configVm.ConfigsCloneObject.Remap?.ForEach(remap =>
                    {
                        remap.EditRemap = item =>
                        {
                            configVm.EditRemapItem(item);
                        };

                        remap.DeleteRemap = item =>
                        {
                            configVm.DeleteRemapItem(item);
                        };

                        configVm.RemapItemCollection.Add(remap);
                    });
                }
            }

            // A trigger key of 0 means none and selects index 0, the "None" entry that
            // SetMacroTriggerItems always inserts. A non-zero key not present in the list, for
            // example one excluded by filterNoUseKeys, leaves the selection as it is.
            if (configVm.ConfigsCloneObject.MacroTriggerKey != 0)
            {
                var existsTriggerKey = cboMacoTriggerKeyName.Items.Cast<KeyNameImage>().FirstOrDefault(i => i.Key == configVm.ConfigsCloneObject.MacroTriggerKey);
                if (existsTriggerKey is not null)
                {
                    cboMacoTriggerKeyName.SelectedItem = existsTriggerKey;
                }
            }
            else
            {
                cboMacoTriggerKeyName.SelectedIndex = 0;
            }

            // Macro items also get move-up and move-down callbacks, since their order in the list
            // is significant and can be changed.
            if (configVm.ConfigsCloneObject.Macro is not null)
            {
                if (configVm.ConfigsCloneObject.Macro?.Count != 0)
                {
                    if (configVm.MacroItemCollection is null)
                        configVm.MacroItemCollection = new ObservableCollection<MacroItem>();

                    configVm.ConfigsCloneObject.Macro?.ForEach(macro =>
                    {
                        macro.EditMacro = item =>
                        {
                            configVm.EditMacroItem(item);
                        };

                        macro.DeleteMacro = item =>
                        {
                            configVm.DeleteMacroItem(item);
                        };

                        macro.MoveUp = item =>
                        {
                            configVm.MacroMoveUp(item);
                        };

                        macro.MoveDown = item =>
                        {
                            configVm.MacroMoveDown(item);
                        };

                        configVm.MacroItemCollection.Add(macro);
                    });
                }
            }

            // Scalar settings are copied from the clone into the view model after the lists are
            // loaded.
            configVm.IsShock = configVm.ConfigsCloneObject.GamepadShock;

            configVm.IsAnalogZoom = configVm.ConfigsCloneObject.AnalogZoom;
            configVm.AnalogLeftValue = configVm.ConfigsCloneObject.AnalogLeft;
            configVm.AnalogRightValue = configVm.ConfigsCloneObject.AnalogRight;

            configVm.IsDeadZone = configVm.ConfigsCloneObject.DeadZone;
            configVm.DeadLeftValue = configVm.ConfigsCloneObject.DeadLeft;
            configVm.DeadRightValue = configVm.ConfigsCloneObject.DeadRight;
        }

        /// <summary>
        /// Each thumb handler uses Dispatcher.Invoke so a call from a non-UI thread still updates
        /// the stick control. Invoke is synchronous, so the caller waits until the thumb value is
        /// set. The three handlers below follow the same pattern for the other axes.
        /// </summary>
        private void ConfigVm_LeftThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                LeftStick.ThumbX = obj;
            });
        }

        private void ConfigVm_LeftThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                LeftStick.ThumbY = obj;
            });
        }

        private void ConfigVm_RightThumbXChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                RightStick.ThumbX = obj;
            });
        }

        private void ConfigVm_RightThumbYChange(double obj)
        {
            this.Dispatcher.Invoke(() =>
            {
                RightStick.ThumbY = obj;
            });
        }

        /// <summary>
        /// Index 0 is always the "None" entry, so this clears the trigger choice in the UI.
        /// </summary>
        private void ConfigVm_MacroResetTriggerKey()
        {
            cboMacoTriggerKeyName.SelectedIndex = 0;
        }

        /// <summary>
        /// Applies a controller-type button click. For PS or SW it first confirms and removes
        /// paddle-key entries. Then it marks the clicked button selected, writes its type to the
        /// clone, and stamps it on all turbo, remap and macro items before rebuilding the trigger
        /// list. Clicking XB skips the removal step.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            var imgButton = (themes.ImageButton)sender;

            if (imgButton.Name == "IB_PS" || imgButton.Name == "IB_SW")
            {
                // This is a deferred LINQ query over the live collection. It is evaluated by
                // Count() below and materialised with ToList before removing, so the collection is
                // not changed while it is being enumerated.
                var removeTurbos = configVm.TurboItemCollection?
                        .Where(x => x.KeyValue == (uint)GamepadKeys.KEY_PADDLE1 ||
                                    x.KeyValue == (uint)GamepadKeys.KEY_PADDLE2 ||
                                    x.KeyValue == (uint)GamepadKeys.KEY_PADDLE3 ||
                                    x.KeyValue == (uint)GamepadKeys.KEY_PADDLE4);

                // A remap entry is removed if its source key is a paddle, or if any of its target
                // keys is a paddle. The continue avoids checking the targets of an entry already
                // marked.
                var removeRemaps = new List<RemapItem>();
                if (configVm.RemapItemCollection is not null)
                {
                    foreach (var remap in configVm.RemapItemCollection)
                    {
                        if (remap.KeyValue == (uint)GamepadKeys.KEY_PADDLE1 ||
                            remap.KeyValue == (uint)GamepadKeys.KEY_PADDLE2 ||
                            remap.KeyValue == (uint)GamepadKeys.KEY_PADDLE3 ||
                            remap.KeyValue == (uint)GamepadKeys.KEY_PADDLE4)
                        {
                            removeRemaps.Add(remap);
                            continue;
                        }

                        var result = remap.RemapKeys.Where(
                                                            y => y == (uint)GamepadKeys.KEY_PADDLE1 ||
                                                            y == (uint)GamepadKeys.KEY_PADDLE2 ||
                                                            y == (uint)GamepadKeys.KEY_PADDLE3 ||
                                                            y == (uint)GamepadKeys.KEY_PADDLE4);
                        if (result is not null && result.Count() != 0)
                            removeRemaps.Add(remap);
                    }
                }

                if ((removeTurbos is not null && removeTurbos.Count() != 0) ||
                    (removeRemaps is not null && removeRemaps.Count() != 0))
                {
                    // Answering No abandons the whole click: nothing is removed and the controller
                    // selection stays as it was.
                    if (MessageBox.Show(Properties.Resources.MsgText_2, Properties.Resources.Title, MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return;

                    // Removal happens from both the view-model collection and the clone's list,
                    // because the two hold the same item objects.
                    removeTurbos?.ToList().ForEach(t =>
                    {
                        configVm.TurboItemCollection.Remove(t);
                        configVm.ConfigsCloneObject.Turbo.Remove(t);
                    });

                    removeRemaps.ToList().ForEach(r =>
                    {
                        configVm.RemapItemCollection.Remove(r);
                        configVm.ConfigsCloneObject.Remap.Remove(r);
                    });
                }
            }

            // Only the clicked button ends up selected. The current combo index is passed on, so
            // the rebuilt trigger list keeps the same position rather than looking up the same
            // key.
            ImageButton_UniformGrid.Children.Cast<themes.ImageButton>().ToList().ForEach(ib =>
            {
                ib.IsSelected = ib.Name == imgButton.Name;

                if (ib.IsSelected)
                {
                    configVm.ConfigsCloneObject.ControllerType = (int)DictController[ib.Name];

                    configVm.TurboItemCollection?.ToList().ForEach(turbo =>
                    {
                        turbo.Controller = DictController[ib.Name];
                    });

                    configVm.RemapItemCollection?.ToList().ForEach(remap =>
                    {
                        remap.Controller = DictController[ib.Name];
                    });

                    configVm.MacroItemCollection?.ToList().ForEach(macro =>
                    {
                        macro.Controller = DictController[ib.Name];
                    });

                    SetMacroTriggerItems(DictController[ib.Name], cboMacoTriggerKeyName.SelectedIndex);
                }
            });
        }

        /// <summary>
        /// Builds the working copy. Scalar fields are copied, and each turbo, remap and macro entry
        /// becomes a new item stamped with the original's controller type. Item callbacks are not
        /// copied; the constructor attaches them afterwards. RemapKeys and MacroKeys are assigned
        /// as they are, not rebuilt. A null list in the original yields an empty list in the copy.
        /// </summary>
        private models.Configs SetClone(models.Configs originalConfigs)
        {
            var cloneConfig = new models.Configs();

            cloneConfig.ControllerType = originalConfigs.ControllerType;

            cloneConfig.GamepadShock = originalConfigs.GamepadShock;

            cloneConfig.AnalogZoom = originalConfigs.AnalogZoom;
            cloneConfig.AnalogLeft = originalConfigs.AnalogLeft;
            cloneConfig.AnalogRight = originalConfigs.AnalogRight;

            cloneConfig.DeadZone = originalConfigs.DeadZone;
            cloneConfig.DeadLeft = originalConfigs.DeadLeft;
            cloneConfig.DeadRight = originalConfigs.DeadRight;

            // Ensures the list exists before items are added. The same guard appears for Remap and
            // Macro.
            if (cloneConfig.Turbo is null)
                cloneConfig.Turbo = new List<TurboItem>();

            originalConfigs.Turbo?.ForEach(turbo =>
            {
                cloneConfig.Turbo.Add(new TurboItem()
                {
                    KeyValue = turbo.KeyValue,
                    Speed = turbo.Speed,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });

            if (cloneConfig.Remap is null)
                cloneConfig.Remap = new List<RemapItem>();

            originalConfigs.Remap?.ForEach(remap =>
            {
                cloneConfig.Remap.Add(new RemapItem()
                {
                    KeyValue = remap.KeyValue,
                    RemapKeys = remap.RemapKeys,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });

            cloneConfig.MacroTriggerKey = originalConfigs.MacroTriggerKey;

            if (cloneConfig.Macro == null)
                cloneConfig.Macro = new List<MacroItem>();

            originalConfigs.Macro?.ForEach(macro =>
            {
                cloneConfig.Macro.Add(new MacroItem()
                {
                    MacroKeys = macro.MacroKeys,
                    PressTime = macro.PressTime,
                    ReleaseTime = macro.ReleaseTime,
                    Controller = (ControllerType)originalConfigs.ControllerType
                });
            });

            return cloneConfig;
        }

        /// <summary>
        /// Fills the macro trigger combo with the key entries for the given controller, minus those
        /// in filterNoUseKeys. It inserts a "None" entry at index 0 and publishes the list to both
        /// the view model and the combo. A controller outside the three cases leaves only "None".
        /// DataContext must already be a ConfigViewModel when this is called.
        /// </summary>
        public void SetMacroTriggerItems(ControllerType controller, int? idx = null)
        {
            var items = new ObservableCollection<KeyNameImage>();

            switch (controller)
            {
                case ControllerType.XB:
                    DeviceBase.Dict_XB_KeyImage
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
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
                    DeviceBase.Dict_PS_KeyImage
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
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
                    DeviceBase.Dict_SW_KeyImage
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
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

            // Inserted after the loop so "None" is always at index 0, which the reset callback and
            // the MacroTriggerKey == 0 case both rely on.
            items.Insert(0, new KeyNameImage() { Name = "None", NormalImage = "" });

            ((ConfigViewModel)this.DataContext).MacroTriggerKeyName = items;

            // With idx null, the selection is left to whatever the new ItemsSource produces.
            cboMacoTriggerKeyName.ItemsSource = items;
            if (idx.HasValue)
            {
                cboMacoTriggerKeyName.SelectedIndex = idx.Value;
            }
        }

        /// <summary>
        /// Maps the grid's button names to controller types. ImageButton_Click indexes this
        /// dictionary with the selected button's name, so every selectable button in
        /// ImageButton_UniformGrid needs an entry here.
        /// </summary>
        private Dictionary<string, ControllerType> DictController = new Dictionary<string, ControllerType>()
        {
            { "IB_XB" ,ControllerType.XB},
            { "IB_PS" ,ControllerType.PS},
            { "IB_SW" ,ControllerType.SW}
        };

        /// <summary>
        /// These keys are never offered as a macro trigger: D-pad directions, stick directions and
        /// the four paddles.
        /// </summary>
        private List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>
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
        /// Row headers show 1-based positions. The drag handler copies this header into TB_Idx as
        /// the drop-target number.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        /// <summary>
        /// Drag state shared by the mouse-down, mouse-move and mouse-up handlers. Only mouse-down
        /// sets it, and mouse-up clears it.
        /// </summary>
        private bool IsDragging { get; set; }

        private object DraggedItem { get; set; }

        /// <summary>
        /// Starts a drag only when the press lands on a row. It records the row's item and builds
        /// its key-image preview for the popup. Rows of DG_Macro are cast to MacroItem.
        /// </summary>
        private void DataGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGridRow = UIHelpers.TryFindFromPoint<DataGridRow>(DG_Macro, e.GetPosition(DG_Macro));

            if (dataGridRow is null)
                return;

            if (DG_Macro.Cursor != Cursors.SizeAll)
                DG_Macro.Cursor = Cursors.SizeAll;

            IsDragging = true;
            DraggedItem = dataGridRow.Item;

            CreateImage((MacroItem)dataGridRow.Item);
        }

        /// <summary>
        /// While the left button is held, shows the popup 10 px right of and below the pointer.
        /// Whatever row is under the pointer becomes SelectedItem, which mouse-up treats as the
        /// drop target. TB_Idx shows that row's 1-based number.
        /// </summary>
        private void DataGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!IsDragging || e.LeftButton != MouseButtonState.Pressed)
                return;

            if (DG_Macro.Cursor != Cursors.SizeAll)
                DG_Macro.Cursor = Cursors.SizeAll;

            DG_Popup.DataContext = DraggedItem;
            if (!DG_Popup.IsOpen)
                DG_Popup.IsOpen = true;

            var point = e.GetPosition(DG_Macro);
            double offsetX = 10.0;
            double offsetY = 10.0;

            var size = new Size(DG_Popup.ActualWidth, DG_Popup.ActualHeight);

            DG_Popup.PlacementRectangle = new Rect(new Point(point.X + offsetX, point.Y + offsetY), size);
            var dataGridRow = UIHelpers.TryFindFromPoint<DataGridRow>(DG_Macro, point);

            if (dataGridRow is not null)
            {
                DG_Macro.SelectedItem = dataGridRow.Item;
                TB_Idx.Text = dataGridRow.Header.ToString();
            }
        }

        /// <summary>
        /// Converts each macro key to the normal-state image URI for the item's controller and
        /// replaces the panel contents with 32x32 images in key order. Each key must be present in
        /// that controller's image dictionary. An unknown controller clears the panel and adds
        /// nothing.
        /// </summary>
        private void CreateImage(MacroItem macroItem)
        {
            var selectedImages = new List<string>();

            switch (macroItem.Controller)
            {
                case ControllerType.XB:
                    selectedImages = macroItem.MacroKeys.Select(x => DeviceBase.Dict_XB_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();                    
                    break;

                case ControllerType.PS:
                    selectedImages = macroItem.MacroKeys.Select(x => DeviceBase.Dict_PS_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();
                    break;

                case ControllerType.SW:
                    selectedImages = macroItem.MacroKeys.Select(x => DeviceBase.Dict_SW_KeyImage[(GamepadKeys)x][(int)ImageIdx.normal]).ToList();
                    break;
            }

            ImageStackPanel.Children.Clear();
            selectedImages.ForEach(uriString =>
            {
                ImageStackPanel.Children.Add(new Image()
                {
                    Width = 32,
                    Height = 32,
                    Source = new BitmapImage(new Uri(uriString))
                });
            });
        }

        /// <summary>
        /// Ends a drag. If the drop target differs from the dragged item, the dragged item moves to
        /// the target's index by repeated swaps with its old slot, then the clone's Macro list is
        /// replaced with the new order.
        /// </summary>
        private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsDragging)
                return;

            DG_Macro.Cursor = Cursors.Arrow;

            var selectedItem = DG_Macro.SelectedItem;

            if (selectedItem is not null && DraggedItem != selectedItem)
            {
                int oldIndex = configVm.MacroItemCollection.IndexOf((MacroItem)DraggedItem);
                int newIndex = configVm.MacroItemCollection.IndexOf((MacroItem)selectedItem);

                // Moving down, with old=1, new=3 and A B C D E: i=3 swaps [3] and [1], giving A D
                // C B E; i=2 swaps [2] and [1], giving A C D B E. B ends at index 3 and C and D
                // shift up one.
                if (newIndex > oldIndex)
                {
                    for (int i = newIndex; i > oldIndex; i--)
                    {
                        var tempItem = configVm.MacroItemCollection[i];

                        configVm.MacroItemCollection[i] = configVm.MacroItemCollection[oldIndex];
                        configVm.MacroItemCollection[oldIndex] = tempItem;
                    }
                }
                else
                {
                    // Moving up, with old=3, new=1 and A B C D E: i=1 swaps [1] and [3], giving A
                    // D C B E; i=2 swaps [2] and [3], giving A D B C E. D ends at index 1 and B
                    // and C shift down one.
                    for (int i = newIndex; i < oldIndex; i++)
                    {
                        var tempItem = configVm.MacroItemCollection[i];

                        configVm.MacroItemCollection[i] = configVm.MacroItemCollection[oldIndex];
                        configVm.MacroItemCollection[oldIndex] = tempItem;
                    }
                }

                // The clone receives a new list in the current order, not the collection itself.
                configVm.ConfigsCloneObject.Macro = configVm.MacroItemCollection.ToList();
                // Reselects the moved item at its new position, replacing the hover-selected
                // target.
                DG_Macro.SelectedItem = DraggedItem;
            }

            // The drag always ends here, whether or not anything moved.
            IsDragging = false;
            DG_Popup.IsOpen = false;
        }

        /// <summary>
        /// Blocks any typed text containing * / &gt; &lt; ? " | or :. The pattern matches only
        /// strings made entirely of other characters, and Handled = true discards the input.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"^([^*/><?""|:]*)$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Enter with an unchanged name just closes editing. Otherwise Globals.DoRename must
        /// succeed before the new name is applied, and a failure leaves the box in rename mode.
        /// Escape closes editing without renaming.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string configName = configVm.ConfigName;
                string textBoxValue = ((TextBox)sender).Text;

                if (configName == textBoxValue)
                {
                    configVm.IsRename = false;
                    return;
                }
                else
                {
                    if (!Globals.DoRename(configName, textBoxValue))
                        return;
                }

                configVm.ConfigName = textBoxValue;
                configVm.IsRename = false;
            }

            if (e.Key == Key.Escape)
            {
                configVm.IsRename = false;
            }
        }

        /// <summary>
        /// On becoming visible, the box is loaded with the current name and focused. SelectAll is
        /// queued with BeginInvoke so it runs after the current focus handling has finished.
        /// </summary>
        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ((TextBox)sender).Text = configVm.ConfigName;
                ((TextBox)sender).Focus();
                ((TextBox)sender).Dispatcher.BeginInvoke(new Action(() => { ((TextBox)sender).SelectAll(); }));
            }
        }

        /// <summary>
        /// Leaving the box with a changed name asks for confirmation. Yes calls DoRename with the
        /// current name lower-cased, and a failure returns with rename mode still on. No, or an
        /// unchanged name, just ends editing, and the box reloads the stored name the next time it
        /// is shown.
        /// </summary>
        private void TextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textBoxValue = ((TextBox)sender).Text;

            if (!textBoxValue.Equals(configVm.ConfigName))
            {
                if (MessageBox.Show(Properties.Resources.MsgText_3, Properties.Resources.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    if (!Globals.DoRename(configVm.ConfigName.ToLower(), textBoxValue))
                        return;

                    configVm.ConfigName = textBoxValue;
                }
            }

            configVm.IsRename = false;
        }
    }
}
