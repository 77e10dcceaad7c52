/*
 * Dialog for choosing one function key and a set of linked keys for a remap entry on an XB, PS or
 * SW controller. The controller constructor builds two lists from that controller's key tables,
 * leaving out stick-direction keys. Every key goes into the linked-key list, while the
 * function-key combo offers only keys not already used by other remap entries. The edit
 * constructor then preselects an existing entry's keys. Save copies the selections into
 * SelectKeyName and SelectRemapKey.
 */
using ConverterPC.device;
using ConverterPC.viewmodels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// SetRemapWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetRemapWindow : Window
    {
        public KeyNameImage SelectKeyName { get; set; }
        public List<KeyNameImage> SelectRemapKey { get; set; }

        /// <summary>
        /// Stick-direction keys, left out of both lists for every controller type.
        /// </summary>
        List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys> { GamepadKeys.KEY_L_STICK_LEFT,
                GamepadKeys.KEY_L_STICK_RIGHT,
                GamepadKeys.KEY_L_STICK_UP,
                GamepadKeys.KEY_L_STICK_DOWN,
                GamepadKeys.KEY_R_STICK_LEFT,
                GamepadKeys.KEY_R_STICK_RIGHT,
                GamepadKeys.KEY_R_STICK_UP,
                GamepadKeys.KEY_R_STICK_DOWN };
        public SetRemapWindow()
        {
            InitializeComponent();
            // Checked on Loaded rather than here because the other constructors fill cboKeyName
            // only after this() returns; an empty combo means every function key is taken, so the
            // dialog warns and closes with false.
            this.Loaded += (sender, e) =>
            {
                if (cboKeyName.Items.Count == 0)
                {
                    System.Windows.MessageBox.Show(Properties.Resources.MsgText_FunctionKeyFull,
                        Properties.Resources.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    DialogResult = false;
                }
            };
        }

        /// <summary>
        /// Keys of remapItems count as taken; selectedRemapItem, when given, is the entry being
        /// edited and keeps its own key selectable. Example: with entries on keys A and B and B
        /// being edited, the combo offers B and every unused key but not A.
        /// </summary>
        public SetRemapWindow(ControllerType controller, List<RemapItem> remapItems, RemapItem selectedRemapItem = null) : this()
        {
            var items = new ObservableCollection<KeyNameImage>();//完整列表源
            var filterItems = new ObservableCollection<KeyNameImage>();//過濾列表源
            switch (controller)
            {
                case ControllerType.XB:
                    //排除單軸按鈕
                    DeviceBase.Dict_XB_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
                        {
                            var keyNameImage = new KeyNameImage
                            {
                                Key = (uint)pair.Key,
                                Name = DeviceBase.Dict_XB_KeyName[pair.Key],
                                NormalImage = pair.Value[(int)ImageIdx.normal],
                                SelectedImage = pair.Value[(int)ImageIdx.selected]
                            };
                            items.Add(keyNameImage);

                            // New entry: a key already used by any entry is left out of the combo;
                            // return only ends this pair, and the key is already in the full list.
                            if (selectedRemapItem == null)
                            {
                                if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else
                            {
                                // Editing: only keys of other entries are left out, so the edited
                                // entry's own key stays available.
                                if (selectedRemapItem.KeyValue != (uint)pair.Key)
                                    if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            filterItems.Add(keyNameImage);
                        });
                    break;
                // Same building steps as the XB case, using the PS name and image tables.
                case ControllerType.PS:
                    //排除單軸按鈕
                    DeviceBase.Dict_PS_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
                        {
                            var keyNameImage = new KeyNameImage
                            {
                                Key = (uint)pair.Key,
                                Name = DeviceBase.Dict_PS_KeyName[pair.Key],
                                NormalImage = pair.Value[(int)ImageIdx.normal],
                                SelectedImage = pair.Value[(int)ImageIdx.selected]
                            };
                            items.Add(keyNameImage);

                            if (selectedRemapItem == null)
                            {
                                if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else
                            {
                                if (selectedRemapItem.KeyValue != (uint)pair.Key)
                                    if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            filterItems.Add(keyNameImage);
                        });
                    break;
                // Same building steps as the XB case, using the SW name and image tables.
                case ControllerType.SW:
                    //排除單軸按鈕
                    DeviceBase.Dict_SW_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                        .ForEach(pair =>
                        {
                            var keyNameImage = new KeyNameImage
                            {
                                Key = (uint)pair.Key,
                                Name = DeviceBase.Dict_SW_KeyName[pair.Key],
                                NormalImage = pair.Value[(int)ImageIdx.normal],
                                SelectedImage = pair.Value[(int)ImageIdx.selected]
                            };
                            items.Add(keyNameImage);

                            if (selectedRemapItem == null)
                            {
                                if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            else
                            {
                                if (selectedRemapItem.KeyValue != (uint)pair.Key)
                                    if (remapItems.Select(i => i.KeyValue).Contains((uint)pair.Key)) return;
                            }
                            filterItems.Add(keyNameImage);
                        });
                    break;
            }
            // The combo gets only the available keys, while the linked-key list below gets every
            // key.
            cboKeyName.ItemsSource = filterItems;
            cboKeyName.SelectedIndex = 0;
            listKeyItems.ItemsSource = items;
        }

        /// <summary>
        /// Edit constructor: builds the lists with remapItem as the entry being edited, then
        /// selects its current function key and linked keys.
        /// </summary>
        public SetRemapWindow(RemapItem remapItem, List<RemapItem> remapItems) : this(remapItem.Controller, remapItems,
            remapItem)
        {
            // Matched by Key value because the combo holds newly built KeyNameImage objects, not
            // objects stored in remapItem.
            var selectedName = cboKeyName.Items.Cast<KeyNameImage>().FirstOrDefault(x => x.Key == remapItem.KeyValue);
            cboKeyName.SelectedItem = selectedName;
            // Each stored linked key is found in the full list by Key and added to the
            // multi-selection, which raises ListKeyItems_SelectionChanged and so sets BtnSave's
            // state.
            remapItem.RemapKeys.Select(x => listKeyItems.Items.Cast<KeyNameImage>().ToList().Find(y => y.Key == x))
                ?.ToList().ForEach(i => listKeyItems.SelectedItems.Add(i));
        }

        /// <summary>
        /// Shared handler for both buttons, chosen by the button's Name; only BtnSave fills the
        /// result properties before closing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            switch (((System.Windows.Controls.Button)sender).Name)
            {
                case "BtnSave":
                    SelectKeyName = (KeyNameImage)cboKeyName.SelectedItem;
                    SelectRemapKey = listKeyItems.SelectedItems.Cast<KeyNameImage>().ToList();
                    DialogResult = true;
                    break;
                case "BtnCancel":
                    DialogResult = false;
                    break;
            }
        }

        /// <summary>
        /// Save is disabled when no linked key is chosen, or when the only one chosen has the
        /// function key's name. Example: function key A with only A selected disables Save; A with
        /// A and B selected enables it.
        /// </summary>
        private void ListKeyItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var functionKey = ((KeyNameImage)cboKeyName.SelectedItem).Name;
            var linkageKey = ((KeyNameImage)listKeyItems.SelectedItem)?.Name;
            if (listKeyItems.SelectedItems.Count == 0 ||
                (functionKey == linkageKey && listKeyItems.SelectedItems.Count == 1))
            {
                BtnSave.IsEnabled = false;
            }
            else
            {
                BtnSave.IsEnabled = true;
            }
        }
    }

    class DialogBase
    {

    }

    /// <summary>
    /// One selectable key: its numeric code, display name, and the image strings taken from the
    /// key-image table at the normal and selected indexes.
    /// </summary>
    public class KeyNameImage
    {
        public uint Key { get; set; }
        public string Name { get; set; }
        public string NormalImage { get; set; }
        public string SelectedImage { get; set; }
    }
}
