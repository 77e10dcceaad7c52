/*
 * Routed-event payload carrying a gamepad key, a clicked flag, an enabled flag and a speed value.
 * The constructor copies each argument into its settable property.
 */
using ConverterPC.device;
using System.Windows;

namespace ConverterPC.themes.settings
{
    public class TurboSettingEnabledEventArgs : RoutedEventArgs
    {
        public GamepadKeys Key { get; set; }
        public bool IsKeyClicked { get; set; }
        public bool IsEnabled { get; set; }
        public double SpeedValue { get; set; }

        /// <summary>
        /// routedEvent goes to the RoutedEventArgs base, so these args can be raised with that
        /// event.
        /// </summary>
        public TurboSettingEnabledEventArgs(RoutedEvent routedEvent, GamepadKeys key, bool IsKeyClicked, bool IsEnabled, double SpeedValue) : base(routedEvent)
        {
            this.Key = key;
            this.IsKeyClicked = IsKeyClicked;
            this.IsEnabled = IsEnabled;
            this.SpeedValue = SpeedValue;
        }
    }
}
