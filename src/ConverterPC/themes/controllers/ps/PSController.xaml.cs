/*
 * Turns a gamepad drawing into a set of selectable controls that report which key the user picked.
 * The constructor tags each named control with its GamepadKeys value and subscribes a Click
 * handler. Every handler follows the same two steps: it passes the clicked control and main to
 * SingleSelected, then invokes a matching event with the key and the control's IsChecked state.
 * SetModeView disables groups of controls depending on the GamepadSetting mode, so some keys
 * cannot be picked in Turbo or Remap mode.
 */
using ConverterPC.device;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ConverterPC.themes.controllers.PS
{
    public partial class PSController : BaseGamepad
    {

        public PSController()
        {
            // InitializeComponent creates the named controls from the XAML, so it must run before
            // any of the assignments below; touching DpadUp or the others first would throw a
            // NullReferenceException.
            InitializeComponent();

            // Tag holds the same key the handler later passes to its event, but the handlers do
            // not read Tag and pass the constant directly, so the two must be changed together to
            // stay in step.
            DpadUp.Tag = GamepadKeys.KEY_DPAD_UP;
            DpadUp.Click += DpadUp_Click;
            DpadDown.Tag = GamepadKeys.KEY_DPAD_DOWN;
            DpadDown.Click += DpadDown_Click;
            DpadLeft.Tag = GamepadKeys.KEY_DPAD_LEFT;
            DpadLeft.Click += DpadLeft_Click;
            DpadRight.Tag = GamepadKeys.KEY_DPAD_RIGHT;
            DpadRight.Click += DpadRight_Click;

            // The four face controls raise events named with letters rather than symbols: Cross
            // raises FunAClick, Circle FunBClick, Square FunXClick and Triangle FunYClick.
            Fn_Cross.Tag = GamepadKeys.KEY_CROSS;
            Fn_Cross.Click += Fn_Cross_Click;
            Fn_Circle.Tag = GamepadKeys.KEY_CIRCLE;
            Fn_Circle.Click += Fn_Circle_Click;
            Fn_Square.Tag = GamepadKeys.KEY_SQUARE;
            Fn_Square.Click += Fn_Square_Click;
            Fn_Triangle.Tag = GamepadKeys.KEY_TRIANGLE;
            Fn_Triangle.Click += Fn_Triangle_Click;

            // Stick_Left and Stick_Right carry KEY_L3 and KEY_R3 and raise LeftStickClick and
            // RightStickClick; they are separate from the four directional controls of each stick
            // further down.
            Stick_Left.Tag = GamepadKeys.KEY_L3;
            Stick_Left.Click += Stick_Left_Click;
            Stick_Right.Tag = GamepadKeys.KEY_R3;
            Stick_Right.Click += Stick_Right_Click;

            // L1 and R1 raise BumperLeftClick and BumperRightClick, while L2 and R2 raise
            // TriggerLeftClick and TriggerRightClick.
            L1.Tag = GamepadKeys.KEY_L1;
            L1.Click += L1_Click;
            L2.Tag = GamepadKeys.KEY_L2;
            L2.Click += L2_Click;
            R1.Tag = GamepadKeys.KEY_R1;
            R1.Click += R1_Click;
            R2.Tag = GamepadKeys.KEY_R2;
            R2.Click += R2_Click;

            // Each stick has four direction controls, each with its own key and event, so a
            // direction can be picked on its own rather than the stick as a whole.
            Right_StickUp.Tag = GamepadKeys.KEY_R_STICK_UP;
            Right_StickUp.Click += Right_StickUp_Click;
            Right_StickDown.Tag = GamepadKeys.KEY_R_STICK_DOWN;
            Right_StickDown.Click += Right_StickDown_Click;
            Right_StickLeft.Tag = GamepadKeys.KEY_R_STICK_LEFT;
            Right_StickLeft.Click += Right_StickLeft_Click;
            Right_StickRight.Tag = GamepadKeys.KEY_R_STICK_RIGHT;
            Right_StickRight.Click += Right_StickRight_Click;

            Left_StickUp.Tag = GamepadKeys.KEY_L_STICK_UP;
            Left_StickUp.Click += Left_StickUp_Click;
            Left_StickDown.Tag = GamepadKeys.KEY_L_STICK_DOWN;
            Left_StickDown.Click += Left_StickDown_Click;
            Left_StickLeft.Tag = GamepadKeys.KEY_L_STICK_LEFT;
            Left_StickLeft.Click += Left_StickLeft_Click;
            Left_StickRight.Tag = GamepadKeys.KEY_L_STICK_RIGHT;
            Left_StickRight.Click += Left_StickRight_Click;
        }

        #region click events
        /// <summary>
        /// All handlers in this region share one shape, and a new control needs the same pair of
        /// calls plus its Tag and Click wiring in the constructor.
        /// </summary>
        private void DpadUp_Click(object sender, RoutedEventArgs e)
        {
            // SingleSelected runs before the event is raised, so the IsChecked value sent out is
            // the state after SingleSelected has acted on the control and main.
            SingleSelected(DpadUp, main);
            // The null-conditional Invoke makes a click with no subscribers do nothing beyond the
            // selection step; IsChecked is passed as it is, including null if the control holds no
            // checked state.
            DpadUpClick?.Invoke(GamepadKeys.KEY_DPAD_UP, DpadUp.IsChecked);
        }

        private void DpadDown_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadDown, main);
            DpadDownClick?.Invoke(GamepadKeys.KEY_DPAD_DOWN, DpadDown.IsChecked);
        }

        private void DpadRight_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadRight, main);
            DpadRightClick?.Invoke(GamepadKeys.KEY_DPAD_RIGHT, DpadRight.IsChecked);
        }

        private void DpadLeft_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadLeft, main);
            DpadLeftClick?.Invoke(GamepadKeys.KEY_DPAD_LEFT, DpadLeft.IsChecked);
        }

        private void Fn_Cross_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Cross, main);
            // The key sent is the Cross symbol while the event name uses the letter A, following
            // the mapping set up in the constructor.
            FunAClick?.Invoke(GamepadKeys.KEY_CROSS, Fn_Cross.IsChecked);
        }

        private void Fn_Circle_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Circle, main);
            FunBClick?.Invoke(GamepadKeys.KEY_CIRCLE, Fn_Circle.IsChecked);
        }

        private void Fn_Square_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Square, main);
            FunXClick?.Invoke(GamepadKeys.KEY_SQUARE, Fn_Square.IsChecked);
        }

        private void Fn_Triangle_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Triangle, main);
            FunYClick?.Invoke(GamepadKeys.KEY_TRIANGLE, Fn_Triangle.IsChecked);
        }

        private void Stick_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Stick_Left, main);
            // A click on the stick itself reports KEY_L3, not any of the left-stick direction
            // keys.
            LeftStickClick?.Invoke(GamepadKeys.KEY_L3, Stick_Left.IsChecked);
        }

        private void Stick_Right_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Stick_Right, main);
            RightStickClick?.Invoke(GamepadKeys.KEY_R3, Stick_Right.IsChecked);
        }

        private void Right_StickUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Right_StickUp, main);
            RightStickUpClick?.Invoke(GamepadKeys.KEY_R_STICK_UP, Right_StickUp.IsChecked);
        }

        private void Right_StickDown_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Right_StickDown, main);
            RightStickDownClick?.Invoke(GamepadKeys.KEY_R_STICK_DOWN, Right_StickDown.IsChecked);
        }

        private void Right_StickLeft_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Right_StickLeft, main);
            RightStickLeftClick?.Invoke(GamepadKeys.KEY_R_STICK_LEFT, Right_StickLeft.IsChecked);
        }

        private void Right_StickRight_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Right_StickRight, main);
            RightStickRightClick?.Invoke(GamepadKeys.KEY_R_STICK_RIGHT, Right_StickRight.IsChecked);
        }

        private void Left_StickUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Left_StickUp, main);
            LeftStickUpClick?.Invoke(GamepadKeys.KEY_L_STICK_UP, Left_StickUp.IsChecked);
        }

        private void Left_StickDown_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Left_StickDown, main);
            LeftStickDownClick?.Invoke(GamepadKeys.KEY_L_STICK_DOWN, Left_StickDown.IsChecked);
        }

        private void Left_StickLeft_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Left_StickLeft, main);
            LeftStickLeftClick?.Invoke(GamepadKeys.KEY_L_STICK_LEFT, Left_StickLeft.IsChecked);
        }

        private void Left_StickRight_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Left_StickRight, main);
            LeftStickRightClick?.Invoke(GamepadKeys.KEY_L_STICK_RIGHT, Left_StickRight.IsChecked);
        }


        private void L1_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(L1, main);
            // L1 reports KEY_L1 through the bumper event; L2 below uses the trigger event.
            BumperLeftClick?.Invoke(GamepadKeys.KEY_L1, L1.IsChecked);
        }

        private void L2_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(L2, main);
            TriggerLeftClick?.Invoke(GamepadKeys.KEY_L2, L2.IsChecked);
        }

        private void R1_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(R1, main);
            BumperRightClick?.Invoke(GamepadKeys.KEY_R1, R1.IsChecked);
        }

        private void R2_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(R2, main);
            TriggerRightClick?.Invoke(GamepadKeys.KEY_R2, R2.IsChecked);
        }
        #endregion

        /// <summary>
        /// Each case only sets IsEnabled to false and no case sets it back to true, so a control
        /// disabled by one call stays disabled after a later call with another mode unless
        /// something else re-enables it.
        /// </summary>
        public override void SetModeView(GamepadSetting SetMode)
        {

            switch (SetMode)
            {
                // Turbo disables twelve controls: the four D-pad directions and the four
                // directions of each stick; face controls, stick clicks, L1, L2, R1 and R2 stay
                // usable.
                case GamepadSetting.Turbo:
                    DpadUp.IsEnabled = false;
                    DpadDown.IsEnabled = false;
                    DpadRight.IsEnabled = false;
                    DpadLeft.IsEnabled = false;

                    Right_StickUp.IsEnabled = false;
                    Right_StickDown.IsEnabled = false;
                    Right_StickLeft.IsEnabled = false;
                    Right_StickRight.IsEnabled = false;

                    Left_StickUp.IsEnabled = false;
                    Left_StickDown.IsEnabled = false;
                    Left_StickLeft.IsEnabled = false;
                    Left_StickRight.IsEnabled = false;
                    break;

                // Remap disables the eight stick-direction controls but leaves the D-pad enabled,
                // unlike Turbo.
                case GamepadSetting.Remap:
                    Right_StickUp.IsEnabled = false;
                    Right_StickDown.IsEnabled = false;
                    Right_StickLeft.IsEnabled = false;
                    Right_StickRight.IsEnabled = false;

                    Left_StickUp.IsEnabled = false;
                    Left_StickDown.IsEnabled = false;
                    Left_StickLeft.IsEnabled = false;
                    Left_StickRight.IsEnabled = false;
                    break;

                // Any other mode leaves every control's IsEnabled as it was.
                default:
                    break;
            }
        }
    }
}
