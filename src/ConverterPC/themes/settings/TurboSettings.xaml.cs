/*
 * Lets the user pick one gamepad key on a picture of the chosen controller, then switch turbo on
 * or off and set a speed for it. Each change is reported to parent elements through two bubbling
 * routed events. SetController swaps in the XB, PS or SW gamepad, clears its key selection and
 * disables the speed panel; SetEvents then hooks each key's click callback to enable the panel and
 * raise OnKeyClicked. Changes to the enable checkbox or speed slider go through
 * ChkEnabled_Checked, which finds the currently checked key button and raises OnEnabled for it.
 */
using ConverterPC.device;
using ConverterPC.themes.controllers;
using ConverterPC.themes.controllers.NS;
using ConverterPC.themes.controllers.PS;
using ConverterPC.themes.controllers.XB;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConverterPC.themes.settings
{
    /// <summary>
    /// Interaction logic for TurboSettings.xaml
    /// </summary>
    public partial class TurboSettings : UserControl
    {
        /// <summary>
        /// The default XB value does not trigger the callback, so the constructor runs
        /// SetController directly.
        /// </summary>
        public static readonly DependencyProperty ControllerTypeProperty =
            DependencyProperty.Register("ControllerType", typeof(ControllerType), typeof(TurboSettings), new PropertyMetadata(ControllerType.XB, new PropertyChangedCallback(OnContrlerTypeChanged)));
        public ControllerType ControllerType
        {
            get { return (ControllerType)GetValue(ControllerTypeProperty); }
            set { SetValue(ControllerTypeProperty, value); }
        }

        private static void OnContrlerTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TurboSettings).SetController();
        }

        /// <summary>
        /// Handlers are stored by the routed-event system under OnKeyClickedEvent rather than in a
        /// delegate field.
        /// </summary>
        public event EventHandler<TurboSettingKeyClickedEventArgs> OnKeyClicked
        {
            add { AddHandler(OnKeyClickedEvent, value); }
            remove { RemoveHandler(OnKeyClickedEvent, value); }
        }

        public event EventHandler<TurboSettingEnabledEventArgs> OnEnabled
        {
            add { AddHandler(OnEnabledEvent, value); }
            remove { RemoveHandler(OnEnabledEvent, value); }
        }

        /// <summary>
        /// Packs the key, whether it is now clicked, the checkbox state and the slider value into
        /// args tied to OnKeyClickedEvent. It then raises them from this element so they bubble to
        /// its ancestors.
        /// </summary>
        protected void RaiseKeyClickedEvent(GamepadKeys Key, bool IsKeyClicked, bool IsEnabled, double SpeedValue)
        {
            TurboSettingKeyClickedEventArgs eventArgs = new TurboSettingKeyClickedEventArgs(OnKeyClickedEvent, Key, IsKeyClicked, IsEnabled, SpeedValue);
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Works like RaiseKeyClickedEvent but for OnEnabledEvent. It is used when the checkbox or
        /// slider changes rather than when a key is clicked.
        /// </summary>
        protected void RaiseEnabledEvent(GamepadKeys Key, bool IsKeyClicked, bool IsEnabled, double SpeedValue)
        {
            TurboSettingEnabledEventArgs eventArgs = new TurboSettingEnabledEventArgs(OnEnabledEvent, Key, IsKeyClicked, IsEnabled, SpeedValue);
            RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Bubble routing sends the event up the element tree, so a panel or window holding this
        /// control can handle it without a reference to it.
        /// </summary>
        private static readonly RoutedEvent OnKeyClickedEvent =
            EventManager.RegisterRoutedEvent("OnKeyClicked", RoutingStrategy.Bubble, typeof(EventHandler<TurboSettingKeyClickedEventArgs>), typeof(TurboSettings));

        private static readonly RoutedEvent OnEnabledEvent =
            EventManager.RegisterRoutedEvent("OnEnabled", RoutingStrategy.Bubble, typeof(EventHandler<TurboSettingEnabledEventArgs>), typeof(TurboSettings));

        /// <summary>
        /// These are created once and kept, so the callbacks SetEvents puts on them persist across
        /// controller type switches.
        /// </summary>
        private XBController xbcontroller = new XBController();
        private PSController pscontroller = new PSController();
        private NSController nscontroller = new NSController();

        public TurboSettings()
        {
            InitializeComponent();
            MouseDown += TurboSettings_MouseDown;
            SetLocalEvent(enabled: true);
            SetController();
        }

        /// <summary>
        /// Attaches or detaches the shared handler on the checkbox and slider, letting a caller set
        /// their values without raising OnEnabled. Calls should alternate: enabling twice attaches
        /// the handler twice, and each change then raises OnEnabled twice.
        /// </summary>
        public void SetLocalEvent(bool enabled)
        {
            if (enabled)
            {
                chkEnabled.Checked += ChkEnabled_Checked;
                chkEnabled.Unchecked += ChkEnabled_Checked;
                // The slider's ValueChanged handler accepts this method because its args derive
                // from RoutedEventArgs, so one handler serves all three sources.
                SliderSpeed.ValueChanged += ChkEnabled_Checked;
            }
            else
            {
                chkEnabled.Checked -= ChkEnabled_Checked;
                chkEnabled.Unchecked -= ChkEnabled_Checked;
                SliderSpeed.ValueChanged -= ChkEnabled_Checked;
            }
        }

        /// <summary>
        /// Finds the key button selected on the shown gamepad and reports its turbo state. Only
        /// buttons whose exact type is FunKeyButton count. If none is checked, as right after
        /// SetController, nothing is raised.
        /// </summary>
        private void ChkEnabled_Checked(object sender, RoutedEventArgs e)
        {
            FunKeyButton funkeybutton = null;

            switch (ControllerType)
            {
                case ControllerType.XB:
                    funkeybutton = xbcontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked == true);
                    break;
                case ControllerType.PS:
                    funkeybutton = pscontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked == true);
                    break;
                case ControllerType.SW:
                    funkeybutton = nscontroller.main.Children.Cast<UIElement>().Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().FirstOrDefault(y => y.IsChecked == true);
                    break;
            }

            if (funkeybutton != null)
            {
                // Tag must hold a GamepadKeys value or the cast throws. An indeterminate checkbox
                // is reported as disabled.
                RaiseEnabledEvent((GamepadKeys)funkeybutton.Tag, funkeybutton.IsChecked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
            }
        }

        private void TurboSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void SetController()
        {
            // The children are snapshotted before removal so Children is not changed
            // mid-enumeration. Only direct BaseGamepad subclasses are taken out.
            main.Children.Cast<UIElement>().ToList()
                .Where(x => x.GetType().BaseType == typeof(BaseGamepad)).ToList()
                .ForEach(y => main.Children.Remove(y));

            // The speed panel stays disabled until a key callback reports a click.
            grid_speed.IsEnabled = false;

            switch (ControllerType)
            {
                case ControllerType.XB:
                    xbcontroller.SetViewMode = GamepadSetting.Turbo;
                    // Unchecking every key button clears any selection left from the last time
                    // this gamepad was shown. ChkEnabled_Checked then sees no key until the user
                    // picks one.
                    xbcontroller.main.Children.Cast<UIElement>()
                        .Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList()
                        .ForEach(y => y.IsChecked = false);

                    main.Children.Add(xbcontroller);
                    SetEvents(xbcontroller);
                    break;
                case ControllerType.PS:
                    pscontroller.SetViewMode = GamepadSetting.Turbo;
                    pscontroller.main.Children.Cast<UIElement>()
                        .Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList()
                        .ForEach(y => y.IsChecked = false);

                    main.Children.Add(pscontroller);
                    SetEvents(pscontroller);
                    break;
                case ControllerType.SW:
                    nscontroller.SetViewMode = GamepadSetting.Turbo;
                    nscontroller.main.Children.Cast<UIElement>()
                        .Where(x => x.GetType() == typeof(FunKeyButton)).Cast<FunKeyButton>().ToList()
                        .ForEach(y => y.IsChecked = false);

                    main.Children.Add(nscontroller);
                    SetEvents(nscontroller);
                    break;
            }
        }

        /// <summary>
        /// Hooks each of the ten key callbacks to enable the speed panel for the click state and
        /// raise OnKeyClicked with the current checkbox and slider values. A callback is set only
        /// when it is empty. Calling this on every SetController therefore keeps one handler per
        /// key and leaves any callback set elsewhere in place.
        /// </summary>
        private void SetEvents(BaseGamepad baseGamepad)
        {
            if (baseGamepad.FunAClick == null)
            {
                baseGamepad.FunAClick = (GamepadKey, IsClicked) => {
                    // A click reporting IsClicked true enables the speed panel, and false disables
                    // it. The event carries the checkbox value (false when indeterminate) and the
                    // slider value read at the moment of the click.
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.FunBClick == null)
            {
                baseGamepad.FunBClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.FunXClick == null)
            {
                baseGamepad.FunXClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.FunYClick == null)
            {
                baseGamepad.FunYClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.LeftStickClick == null)
            {
                baseGamepad.LeftStickClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.RightStickClick == null)
            {
                baseGamepad.RightStickClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.BumperLeftClick == null)
            {
                baseGamepad.BumperLeftClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.BumperRightClick == null)
            {
                baseGamepad.BumperRightClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.TriggerLeftClick == null)
            {
                baseGamepad.TriggerLeftClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }

            if (baseGamepad.TriggerRightClick == null)
            {
                baseGamepad.TriggerRightClick = (GamepadKey, IsClicked) => {
                    grid_speed.IsEnabled = IsClicked;
                    RaiseKeyClickedEvent(
                        GamepadKey, IsClicked, chkEnabled.IsChecked ?? false, SliderSpeed.Value);
                };
            }
        }
    }

    /// <summary>
    /// Carries the key, its click state, the turbo checkbox state and the slider speed for
    /// OnKeyClicked.
    /// </summary>
    public class TurboSettingKeyClickedEventArgs : RoutedEventArgs
    {
        public GamepadKeys Key { get; set; }
        public bool IsKeyClicked { get; set; }
        public bool IsEnabled { get; set; }
        public Double SpeedValue { get; set; }
        
        /// <summary>
        /// Passing the routed event to the base sets RoutedEvent, which RaiseEvent needs in order
        /// to route these args.
        /// </summary>
        public TurboSettingKeyClickedEventArgs(RoutedEvent routedEvent, GamepadKeys Key, bool IsKeyClicked, bool IsEnabled, Double SpeedValue) : base(routedEvent)
        {
            this.Key = Key;
            this.IsKeyClicked = IsKeyClicked;
            this.IsEnabled = IsEnabled;
            this.SpeedValue = SpeedValue;
        }
    }
}
