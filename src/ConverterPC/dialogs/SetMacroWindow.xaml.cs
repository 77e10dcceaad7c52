/*
 * Lets the user pick the keys of one macro for a given controller type and enter its press and
 * release times. The key list is built from the DeviceBase image and name tables for that
 * controller, leaving out the four paddle keys. An existing MacroItem can pre-select its keys and
 * times. While the user picks, choosing a D-pad or stick direction deselects the opposite
 * direction, and Save is enabled only while at least one key is selected. On Save the chosen keys
 * and parsed times are copied into public properties for the caller.
 */
using ConverterPC.device;
using ConverterPC.viewmodels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.dialogs
{
    public partial class SetMacroWindow : Window
    {
        /// <summary>
        /// Filled only when Save is pressed; it holds the selected list items in selection order.
        /// </summary>
        public List<KeyNameImage> SelectMacroKey { get; set; }

        /// <summary>
        /// Press time parsed from the numeric field on Save.
        /// </summary>
        public int PressTime { get; set; }

        /// <summary>
        /// Release time parsed from the numeric field on Save.
        /// </summary>
        public int ReleaseTime { get; set; }

        /// <summary>
        /// Paddle keys are filtered out of every controller's list, so they can never be part of a
        /// macro.
        /// </summary>
        List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>() { GamepadKeys.KEY_PADDLE1, GamepadKeys.KEY_PADDLE2, GamepadKeys.KEY_PADDLE3, GamepadKeys.KEY_PADDLE4 };
        public SetMacroWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each image entry becomes a list item whose Key is the enum value cast to uint, with its
        /// name looked up under the same key. The name table must therefore hold every non-paddle
        /// key of the image table. A controller type outside XB, PS and SW leaves the list empty.
        /// </summary>
        public SetMacroWindow(ControllerType controller):this()
        {
            var dataKeyMapping = new ObservableCollection<KeyNameImage>();
            switch (controller)
            {
                case ControllerType.XB:
                    DeviceBase.Dict_XB_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(dict => dataKeyMapping.Add(new KeyNameImage() { Key = (uint)dict.Key, Name = DeviceBase.Dict_XB_KeyName[dict.Key], NormalImage = dict.Value[(int)ImageIdx.normal], SelectedImage = dict.Value[(int)ImageIdx.selected] }));
                    break;
                case ControllerType.PS:
                    DeviceBase.Dict_PS_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(dict => dataKeyMapping.Add(new KeyNameImage() { Key = (uint)dict.Key, Name = DeviceBase.Dict_PS_KeyName[dict.Key], NormalImage = dict.Value[(int)ImageIdx.normal], SelectedImage = dict.Value[(int)ImageIdx.selected] }));
                    break;
                case ControllerType.SW:
                    DeviceBase.Dict_SW_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key))
                        .ToList()
                        .ForEach(dict => dataKeyMapping.Add(new KeyNameImage() { Key = (uint)dict.Key, Name = DeviceBase.Dict_SW_KeyName[dict.Key], NormalImage = dict.Value[(int)ImageIdx.normal], SelectedImage = dict.Value[(int)ImageIdx.selected] }));
                    break;
            }
            listKeyItems.ItemsSource = dataKeyMapping;
        }

        public SetMacroWindow(MacroItem macroItem) : this(macroItem.Controller)
        {
            // Each stored key is matched to the list item with the same Key value, and that item
            // is added to the selection.
            macroItem.MacroKeys.Select(x => listKeyItems.Items.Cast<KeyNameImage>().ToList().Find(y => y.Key == x))
                ?.ToList()
                .ForEach(i => listKeyItems.SelectedItems.Add(i));

            // The numeric fields hold text, so the stored integers are converted with ToString
            // here and parsed back with int.Parse on Save.
            Num_PreessTime.Value = macroItem.PressTime.ToString();
            Num_ReleaseTime.Value = macroItem.ReleaseTime.ToString();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the control's Name, so the buttons in the XAML must keep the names
            // BtnCancel and BtnSave.
            switch ((sender as Button).Name)
            {
                case "BtnCancel":
                    this.DialogResult = false;
                    break;
                case "BtnSave":
                    SelectMacroKey = listKeyItems.SelectedItems.Cast<KeyNameImage>().ToList();
                    // int.Parse requires the fields to hold plain integer text when Save is
                    // pressed.
                    PressTime = int.Parse(Num_PreessTime.Value);
                    ReleaseTime = int.Parse(Num_ReleaseTime.Value);
                    this.DialogResult = true;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Enforces that a macro never holds both directions of one axis. For example, with D-pad
        /// Up selected, clicking D-pad Down finds Up among the selected items and removes it,
        /// leaving only Down.
        /// </summary>
        private void ListKeyItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is checked, so a selection that adds several items at
                // once has only its first one tested for an opposite.
                var keyValue = e.AddedItems[0] as KeyNameImage;
                if (new GamepadKeys[] { GamepadKeys.KEY_DPAD_UP, GamepadKeys.KEY_DPAD_DOWN, GamepadKeys.KEY_DPAD_LEFT, GamepadKeys.KEY_DPAD_RIGHT,
                    GamepadKeys.KEY_L_STICK_UP, GamepadKeys.KEY_L_STICK_DOWN, GamepadKeys.KEY_L_STICK_LEFT,  GamepadKeys.KEY_L_STICK_RIGHT,
                    GamepadKeys.KEY_R_STICK_UP, GamepadKeys.KEY_R_STICK_DOWN, GamepadKeys.KEY_R_STICK_LEFT, GamepadKeys.KEY_R_STICK_RIGHT }.Contains((GamepadKeys)keyValue.Key))
                {
                    // Stays null when the opposite direction is not currently selected, and then
                    // nothing is removed.
                    KeyNameImage opposite = null;
                    switch ((GamepadKeys)keyValue.Key)
                    {
                        case GamepadKeys.KEY_DPAD_UP:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_DPAD_DOWN);
                            break;
                        case GamepadKeys.KEY_DPAD_DOWN:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_DPAD_UP);
                            break;
                        case GamepadKeys.KEY_DPAD_LEFT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_DPAD_RIGHT);
                            break;
                        case GamepadKeys.KEY_DPAD_RIGHT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_DPAD_LEFT);
                            break;
                        case GamepadKeys.KEY_L_STICK_UP:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_L_STICK_DOWN);
                            break;
                        case GamepadKeys.KEY_L_STICK_DOWN:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_L_STICK_UP);
                            break;
                        case GamepadKeys.KEY_L_STICK_LEFT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_L_STICK_RIGHT);
                            break;
                        case GamepadKeys.KEY_L_STICK_RIGHT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_L_STICK_LEFT);
                            break;
                        case GamepadKeys.KEY_R_STICK_UP:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_R_STICK_DOWN);
                            break;
                        case GamepadKeys.KEY_R_STICK_DOWN:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_R_STICK_UP);
                            break;
                        case GamepadKeys.KEY_R_STICK_LEFT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_R_STICK_RIGHT);
                            break;
                        case GamepadKeys.KEY_R_STICK_RIGHT:
                            opposite = listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                .FirstOrDefault(x => x.Key == (uint)GamepadKeys.KEY_R_STICK_LEFT);
                            break;
                    }
                    // Removing the opposite raises SelectionChanged again with only a removed
                    // item, so that pass skips the direction check and just re-evaluates the Save
                    // button.
                    if (opposite != null)
                        listKeyItems.SelectedItems.Remove(opposite);
                }
            }

            // Runs after every selection change, including removals, so emptying the selection
            // disables Save.
            BtnSave.IsEnabled = listKeyItems.SelectedItems.Count == 0 ? false : true;
        }
    }
}
