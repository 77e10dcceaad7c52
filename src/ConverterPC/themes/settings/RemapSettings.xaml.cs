/*
 * A WPF control that shows one drawn gamepad (Xbox, PlayStation or Switch layout) and a list of
 * key images, so the user can check one gamepad button and pick keys for it from the list. Setting
 * ControllerType rebuilds the view: the previous gamepad view is taken out of the grid, the cached
 * view for the new type is reset and added, its button callbacks are wired, and the list is
 * refilled from that type's key tables without stick directions. Checking or unchecking a button
 * toggles the list and raises the bubbling OnKeyClicked event. A list selection change finds the
 * checked button, keeps opposite d-pad directions from being chosen together, and raises
 * OnListSelected with the whole selection, but only while that event has subscribers.
 */
using ConverterPC.device;
using ConverterPC.dialogs;
using ConverterPC.themes.controllers;
using ConverterPC.themes.controllers.NS;
using ConverterPC.themes.controllers.PS;
using ConverterPC.themes.controllers.XB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.themes.settings
{
    /// <summary>
    /// RemapSettings.xaml 的交互逻辑
    /// </summary>
    public partial class RemapSettings : UserControl
    {
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        // 创建一个按键点击的事件
        static readonly RoutedEvent OnKeyClickedEvent = EventManager.RegisterRoutedEvent(
            "OnKeyClicked", RoutingStrategy.Bubble,
            typeof(EventHandler<RemapSettingKeyClickedEventArgs>), typeof(RemapSettings));

        /// <summary>
        /// Handlers added or removed through this wrapper are kept in the element's routed-event
        /// handler store, and RaiseKeyClickedEvent invokes them.
        /// </summary>
        public event EventHandler<RemapSettingKeyClickedEventArgs> OnKeyClicked
        {
            add { AddHandler(OnKeyClickedEvent, value); }
            remove { RemoveHandler(OnKeyClickedEvent, value); }
        }

        /// <summary>
        /// Key is the gamepad button that changed, and IsKeyClicked is its new checked state; the
        /// args are raised on this element and bubble to its ancestors.
        /// </summary>
        protected void RaiseKeyClickedEvent(GamepadKeys Key, bool IsKeyClicked)
        {
            RemapSettingKeyClickedEventArgs newEventArgs = new RemapSettingKeyClickedEventArgs(RemapSettings.OnKeyClickedEvent, Key, IsKeyClicked);
            RaiseEvent(newEventArgs);
        }



        // 创建一个列表选择的事件
        static readonly RoutedEvent OnListSelectedEvent = EventManager.RegisterRoutedEvent(
            "OnListSelected", RoutingStrategy.Bubble,
            typeof(EventHandler<RemapSettingListKeySelectedEventArgs>), typeof(RemapSettings));

        /// <summary>
        /// Goes up on each add call and down on each remove call of OnListSelected;
        /// ListKeyItems_SelectionChanged does nothing at all while it is zero.
        /// </summary>
        private int listSelectedDelegateCount = 0; // 设置了几个处理代码

        public event EventHandler<RemapSettingListKeySelectedEventArgs> OnListSelected
        {
            add { AddHandler(OnListSelectedEvent, value); listSelectedDelegateCount++; }
            remove { RemoveHandler(OnListSelectedEvent, value); listSelectedDelegateCount--; }
        }

        /// <summary>
        /// Selected is a list the caller builds at raise time, so handlers get a snapshot rather
        /// than the live SelectedItems of the list box.
        /// </summary>
        protected void RaiseListSelectedEvent(GamepadKeys Key, bool IsKeyClicked, List<KeyNameImage> Selected)
        {
            RemapSettingListKeySelectedEventArgs newEventArgs = new RemapSettingListKeySelectedEventArgs(RemapSettings.OnListSelectedEvent, Key, IsKeyClicked, Selected);
            RaiseEvent(newEventArgs);
        }



        /// <summary>
        /// The default is XB. WPF calls OnContrlerTypeChanged only when the stored value actually
        /// changes, so setting the same type again does not rebuild the view.
        /// </summary>
        public ControllerType ControllerType
        {
            get { return (ControllerType)GetValue(ControllerTypeProperty); }
            set { SetValue(ControllerTypeProperty, value); }
        }

        /// <summary>
        /// DependencyProperty
        /// <para/>手柄类型属性
        /// </summary>
        public static readonly DependencyProperty ControllerTypeProperty =
            DependencyProperty.Register("ControllerType", typeof(ControllerType), typeof(RemapSettings), new PropertyMetadata(ControllerType.XB, OnContrlerTypeChanged));

        /// <summary>
        /// 修改手柄的类型
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnContrlerTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RemapSettings RemapSettings = d as RemapSettings;
            // Rebuilds the gamepad view and the key list for the new type.
            RemapSettings.SetController();
        }


        /// <summary>
        /// One view per controller type is created with the control and reused on every switch.
        /// Their callbacks and button states therefore persist between switches, which is why
        /// SetController unchecks the buttons and SetEvents wires only empty callbacks.
        /// </summary>
        private XBController xbcontroller = new XBController();
        private PSController pscontroller = new PSController();
        private NSController nscontroller = new NSController();

        /// <summary>
        /// The single collection bound to listKeyItems; SetController clears and refills it rather
        /// than creating a new one.
        /// </summary>
        private ObservableCollection<KeyNameImage> items = new ObservableCollection<KeyNameImage>();
        /// <summary>
        /// Left and right stick directions are left out of the key list for every controller type.
        /// </summary>
        private List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>() {
            GamepadKeys.KEY_L_STICK_LEFT,GamepadKeys.KEY_L_STICK_RIGHT,GamepadKeys.KEY_L_STICK_UP,GamepadKeys.KEY_L_STICK_DOWN,
            GamepadKeys.KEY_R_STICK_LEFT,GamepadKeys.KEY_R_STICK_RIGHT,GamepadKeys.KEY_R_STICK_UP,GamepadKeys.KEY_R_STICK_DOWN
        };

        /// <summary>
        /// InitializeComponent must run first so that main and listKeyItems exist. SetController is
        /// then called directly because the change callback does not fire for the default XB value.
        /// </summary>
        public RemapSettings()
        {
            InitializeComponent();
            SetController();
        }

        public void SetController()
        {
            // Removes the currently shown gamepad view. The children are copied with ToList before
            // any are removed, so the Children collection is not changed while it is being
            // enumerated. Only children whose immediate base class is BaseGamepad match.
            main.Children.Cast<UIElement>().ToList().Where(x => x.GetType().BaseType == typeof(BaseGamepad)).ToList().ForEach(y =>
            {
                main.Children.Remove(y);
            });
            // The list stays disabled until a gamepad button is checked; the callbacks from
            // SetEvents turn it back on.
            listKeyItems.IsEnabled = false;
            items.Clear();

            switch (ControllerType)
            {
                case ControllerType.XB:
                    // Every FunKeyButton placed directly in the view's main panel is unchecked, so
                    // the reused view starts with no selected button, matching the disabled list.
                    xbcontroller.SetViewMode = GamepadSetting.Remap;
                    xbcontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach(y =>
                    {
                        y.IsChecked = false;
                    });
                    // The view can be added again here because the removal above detached it if it
                    // was shown before.
                    main.Children.Add(xbcontroller);
                    // Only callbacks that are still null get assigned, so switching back to this
                    // type later adds no second handler.
                    SetEvents(xbcontroller);

                    // One list item per key in the image table, skipping stick directions. The
                    // name comes from the name table under the same key, so a key missing from
                    // that table throws KeyNotFoundException. Each image entry is an array read at
                    // the normal and selected ImageIdx positions, and the list order follows the
                    // dictionary's enumeration order.
                    DeviceBase.Dict_XB_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach(pair =>
                    {
                        KeyNameImage Item = new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_XB_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        };
                        items.Add(Item);
                    });
                    break;

                case ControllerType.PS:
                    // Same steps as the XB case, using the PlayStation view and the PS tables.
                    pscontroller.SetViewMode = GamepadSetting.Remap;
                    pscontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach(y =>
                    {
                        y.IsChecked = false;
                    });
                    main.Children.Add(pscontroller);
                    SetEvents(pscontroller);

                    DeviceBase.Dict_PS_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach(pair =>
                    {
                        KeyNameImage Item = new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_PS_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        };
                        items.Add(Item);
                    });
                    break;

                case ControllerType.SW:
                    // SW maps to the Switch view and the SW tables.
                    nscontroller.SetViewMode = GamepadSetting.Remap;
                    nscontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach(y =>
                    {
                        y.IsChecked = false;
                    });
                    main.Children.Add(nscontroller);
                    SetEvents(nscontroller);

                    DeviceBase.Dict_SW_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList().ForEach(pair =>
                    {
                        KeyNameImage Item = new KeyNameImage()
                        {
                            Key = (uint)pair.Key,
                            Name = DeviceBase.Dict_SW_KeyName[pair.Key],
                            NormalImage = pair.Value[(int)ImageIdx.normal],
                            SelectedImage = pair.Value[(int)ImageIdx.selected]
                        };
                        items.Add(Item);
                    });
                    break;
            }

            // Assigns the same collection every time; its change notifications already update the
            // list after Clear and Add.
            listKeyItems.ItemsSource = items;
        }

        /// <summary>
        /// Every button callback on the given view that is still null gets the same behaviour:
        /// enable the key list when the button becomes checked, disable it when unchecked, then
        /// raise OnKeyClicked with the button's key. Callbacks that are already set, whether from
        /// an earlier call or from elsewhere, are left unchanged.
        /// </summary>
        private void SetEvents(BaseGamepad baseGamepad)
        {
            if (baseGamepad.FunAClick == null)
            {
                baseGamepad.FunAClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.FunBClick == null)
            {
                baseGamepad.FunBClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.FunXClick == null)
            {
                baseGamepad.FunXClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.FunYClick == null)
            {
                baseGamepad.FunYClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }

            // Stick presses, bumpers, triggers, d-pad directions and paddles follow the same
            // pattern as the face buttons above.
            if (baseGamepad.LeftStickClick == null)
            {
                baseGamepad.LeftStickClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.RightStickClick == null)
            {
                baseGamepad.RightStickClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }

            if (baseGamepad.BumperLeftClick == null)
            {
                baseGamepad.BumperLeftClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.BumperRightClick == null)
            {
                baseGamepad.BumperRightClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }

            if (baseGamepad.TriggerLeftClick == null)
            {
                baseGamepad.TriggerLeftClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.TriggerRightClick == null)
            {
                baseGamepad.TriggerRightClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }

            if (baseGamepad.DpadUpClick == null)
            {
                baseGamepad.DpadUpClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.DpadDownClick == null)
            {
                baseGamepad.DpadDownClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.DpadLeftClick == null)
            {
                baseGamepad.DpadLeftClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.DpadRightClick == null)
            {
                baseGamepad.DpadRightClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }

            // The four paddle callbacks are assigned only when null, like the others, so views
            // that never invoke them are unaffected.
            if (baseGamepad.PaddleTopLeftClick == null)
            {
                baseGamepad.PaddleTopLeftClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.PaddleBottomLeftClick == null)
            {
                baseGamepad.PaddleBottomLeftClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.PaddleTopRightClick == null)
            {
                baseGamepad.PaddleTopRightClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
            if (baseGamepad.PaddleBottomRightClick == null)
            {
                baseGamepad.PaddleBottomRightClick = (GamepadKey, IsClicked) =>
                {
                    listKeyItems.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(GamepadKey, IsClicked);
                };
            }
        }


        /// <summary>
        /// Runs on every change to the key list's selection, including changes this method makes
        /// itself. Those changes re-enter it before the outer call finishes.
        /// </summary>
        private void ListKeyItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no OnListSelected subscriber, the refill-on-empty and d-pad rules below are
            // skipped as well.
            if (listSelectedDelegateCount == 0)
            {
                return;
            }

            // Finds the first checked FunKeyButton in the view for the current type. If none is
            // checked, key stays null and the selection change is neither corrected nor reported.
            FunKeyButton key = null;
            switch (ControllerType)
            {
                case ControllerType.XB:
                    key = (from t in xbcontroller.main.Children.Cast<UIElement>()
                           where t.GetType() == typeof(FunKeyButton)
                           select t).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked);
                    break;

                case ControllerType.PS:
                    key = (from t in pscontroller.main.Children.Cast<UIElement>()
                           where t.GetType() == typeof(FunKeyButton)
                           select t).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked);
                    break;

                case ControllerType.SW:
                    key = (from t in nscontroller.main.Children.Cast<UIElement>()
                           where t.GetType() == typeof(FunKeyButton)
                           select t).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked);
                    break;
            }

            if (key != null)
            {
                // The selection may not stay empty while a button is checked. The list item whose
                // Key equals the checked button's Tag is selected again. That selection change
                // re-enters this handler, which reports it, so this call returns without raising
                // the event.
                if (listKeyItems.SelectedItems.Count == 0)
                {
                    var item = (from t in listKeyItems.Items.Cast<KeyNameImage>()
                                where t.Key == (uint)key.Tag
                                select t).FirstOrDefault();
                    listKeyItems.SelectedItems.Add(item);
                    return;
                }

                // Only the first added item is checked against the d-pad rule. Example: with Up
                // and A selected, adding Down removes Up and leaves A and Down. The removal itself
                // re-enters this handler, so subscribers can receive more than one OnListSelected
                // for a single click.
                if (e.AddedItems.Count > 0)
                {
                    KeyNameImage item = (KeyNameImage)e.AddedItems[0];
                    if (new GamepadKeys[] { GamepadKeys.KEY_DPAD_UP, GamepadKeys.KEY_DPAD_DOWN,
                     GamepadKeys.KEY_DPAD_LEFT,GamepadKeys.KEY_DPAD_RIGHT }.Contains((GamepadKeys)item.Key))
                    {
                        switch ((GamepadKeys)item.Key)
                        {
                            case GamepadKeys.KEY_DPAD_UP:
                                var down = (from x in listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                            where x.Key == (uint)GamepadKeys.KEY_DPAD_DOWN
                                            select x).FirstOrDefault();
                                if (down != null)
                                {
                                    listKeyItems.SelectedItems.Remove(down);
                                }
                                break;

                            case GamepadKeys.KEY_DPAD_DOWN:
                                var up = (from x in listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                          where x.Key == (uint)GamepadKeys.KEY_DPAD_UP
                                          select x).FirstOrDefault();
                                if (up != null)
                                {
                                    listKeyItems.SelectedItems.Remove(up);
                                }
                                break;

                            case GamepadKeys.KEY_DPAD_LEFT:
                                var right = (from x in listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                             where x.Key == (uint)GamepadKeys.KEY_DPAD_RIGHT
                                             select x).FirstOrDefault();
                                if (right != null)
                                {
                                    listKeyItems.SelectedItems.Remove(right);
                                }
                                break;

                            case GamepadKeys.KEY_DPAD_RIGHT:
                                var left = (from x in listKeyItems.SelectedItems.Cast<KeyNameImage>()
                                            where x.Key == (uint)GamepadKeys.KEY_DPAD_LEFT
                                            select x).FirstOrDefault();
                                if (left != null)
                                {
                                    listKeyItems.SelectedItems.Remove(left);
                                }
                                break;
                        }
                    }
                }

                // IsChecked is always true here because the button was found by IsChecked.
                // Selected is a new list copied from the list box's current selection.
                RaiseListSelectedEvent((GamepadKeys)key.Tag, key.IsChecked, listKeyItems.SelectedItems.Cast<KeyNameImage>().ToList());
            }
        }
    }


    /// <summary>
    /// remap的切换事件
    /// </summary>
    public class RemapSettingKeyClickedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The gamepad button whose checked state changed.
        /// </summary>
        public GamepadKeys Key { get; set; }

        /// <summary>
        /// The button's new checked state, the same value used to enable or disable the key list.
        /// </summary>
        public bool IsKeyClicked { get; set; }


        /// <summary>
        /// The routed event is passed to the base class so that RaiseEvent routes these args as
        /// OnKeyClicked.
        /// </summary>
        public RemapSettingKeyClickedEventArgs(RoutedEvent routedEvent, GamepadKeys Key, bool IsKeyClicked) : base(routedEvent)
        {
            this.Key = Key;
            this.IsKeyClicked = IsKeyClicked;
        }
    }


    /// <summary>
    /// remap的切换事件
    /// </summary>
    public class RemapSettingListKeySelectedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The gamepad button that was checked when the list selection changed.
        /// </summary>
        public GamepadKeys Key { get; set; }

        /// <summary>
        /// As raised by RemapSettings this is always true, because only a checked button triggers
        /// the event.
        /// </summary>
        public bool IsKeyClicked { get; set; }

        /// <summary>
        /// A list copied from the list box at raise time; later selection changes do not alter it.
        /// </summary>
        public List<KeyNameImage> Selected { get; set; }

        public RemapSettingListKeySelectedEventArgs(RoutedEvent routedEvent, GamepadKeys Key, bool IsKeyClicked, List<KeyNameImage> Selected) : base(routedEvent)
        {
            this.Key = Key;
            this.IsKeyClicked = IsKeyClicked;
            this.Selected = Selected;
        }
    }
}
