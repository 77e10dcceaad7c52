/*
 * Lets the user pick a key and a speed for a turbo item, filtered to keys the given controller
 * type offers and not already taken. The key list is built in the constructor from the
 * controller's image dictionary in DeviceBase. D-pad, stick directions and paddles are dropped, as
 * are keys other turbo items already use, except the item being edited. The editing constructor
 * chains through the list-building one and then preselects the edited key and speed. If the list
 * comes out empty, the Loaded handler shows a message and closes the dialog with false. Save
 * copies the chosen key and truncated speed into SelectKeyName and SelectSpeed.
 */
using ConverterPC.device;
using ConverterPC.viewmodels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// SetTurboWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetTurboWindow : Window
    {
        public KeyNameImage SelectKeyName { get; set; }

        public int SelectSpeed { get; set; }

        /// <summary>
        /// These keys are never offered for turbo, whatever the controller type.
        /// </summary>
        private List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>
        {
            GamepadKeys.KEY_DPAD_UP ,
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
            GamepadKeys.KEY_PADDLE4,
        };

        public SetTurboWindow()
        {
            InitializeComponent();

            // The check waits for Loaded because the key list is filled by the chaining
            // constructors after this one returns.
            Loaded += SetTurboWindow_Loaded;
        }

        private void SetTurboWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (cboKeyName.Items.Count == 0)
            {
                MessageBox.Show(Properties.Resources.MsgText_FunctionKeyFull, Properties.Resources.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Setting DialogResult closes the dialog, so callers get false when every usable
                // key is already taken.
                DialogResult = false;
            }
        }

        public SetTurboWindow(ControllerType controller, List<TurboItem> turboItems, TurboItem selectedTurboItem = null)
            : this()
        {
            CreateKeyList(controller, turboItems, selectedTurboItem);
            // The first available key is preselected for a new item.
            cboKeyName.SelectedIndex = 0;
        }
        
        public SetTurboWindow(TurboItem turboItem, List<TurboItem> turboItems)
            : this(turboItem.Controller, turboItems, turboItem)
        {
            // The edited item's own key is kept in the list by CreateKeyList, so this finds it
            // unless that key is filtered out or missing from the dictionary.
            var targetItem = cboKeyName.Items.Cast<KeyNameImage>().FirstOrDefault(x => x.Key == turboItem.KeyValue);
            cboKeyName.SelectedItem = targetItem;
            SliderSpeed.Value = turboItem.Speed;
        }

        private void CreateKeyList(ControllerType controller, List<TurboItem> turboItems, TurboItem except)
        {
            var items = new System.Collections.ObjectModel.ObservableCollection<KeyNameImage>();

            switch (controller)
            {
                case ControllerType.XB:
                    DeviceBase.Dict_XB_KeyImage
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(pair =>
                        {
                            // With no item being edited, any key already used is skipped. When
                            // editing, only keys used by other items are skipped. If key A belongs
                            // to the edited item and B to another, A stays and B is dropped.
                            if (except == null)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else if (except.KeyValue != (uint)pair.Key)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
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
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(pair =>
                        {
                            if (except == null)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else if (except.KeyValue != (uint)pair.Key)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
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
                        .Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(pair =>
                        {
                            if (except == null)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else if (except.KeyValue != (uint)pair.Key)
                            {
                                if (turboItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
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

            // Replacing ItemsSource builds the list once per dialog; it is not rebuilt later.
            cboKeyName.ItemsSource = items;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var name = ((Button)sender).Name;
            switch (name)
            {
                case "BtnCancel":
                    DialogResult = false;
                    break;
                case "BtnSave":
                    SelectKeyName = (KeyNameImage)cboKeyName.SelectedItem;
                    // The slider value is truncated, so 7.9 becomes 7.
                    SelectSpeed = (int)SliderSpeed.Value;
                    DialogResult = true;
                    break;
            }
        }
    }
}
