/*
 * Binds each button of a controller face drawn in XAML to a gamepad key and a per-button event,
 * and disables controls by setting mode. The constructor runs InitializeComponent, then stores
 * each control's GamepadKeys value in its Tag and hooks up its Click handler. Each handler calls
 * SingleSelected with the clicked control and main, then raises its event with the key and the
 * control's IsChecked value. SetModeView receives a GamepadSetting and disables the groups of
 * controls that the Turbo or Remap mode excludes.
 */
using ConverterPC.device;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.themes.controllers.NS
{
    /// <summary>
    /// Interaction logic for NSController.xaml
    /// </summary>
    public partial class NSController : BaseGamepad
    {
        public NSController()
        {
            // InitializeComponent must come first. WPF assigns the named fields such as DpadUp
            // while it loads the XAML, so before this call they are null and setting Tag would
            // throw.
            InitializeComponent();
            // Each control's Tag holds the same GamepadKeys value that its click handler reports.
            DpadUp.Tag = GamepadKeys.KEY_DPAD_UP;
            DpadUp.Click += DpadUp_Click;

            DpadDown.Tag = GamepadKeys.KEY_DPAD_DOWN;
            DpadDown.Click += DpadDown_Click;

            DpadLeft.Tag = GamepadKeys.KEY_DPAD_LEFT;
            DpadLeft.Click += DpadLeft_Click;

            DpadRight.Tag = GamepadKeys.KEY_DPAD_RIGHT;
            DpadRight.Click += DpadRight_Click;

            // Fn_B carries KEY_CROSS, Fn_A KEY_CIRCLE, Fn_Y KEY_SQUARE and Fn_X KEY_TRIANGLE, and
            // their handlers pass these same keys.
            Fn_B.Tag = GamepadKeys.KEY_CROSS;
            Fn_B.Click += Fn_B_Click;

            Fn_A.Tag = GamepadKeys.KEY_CIRCLE;
            Fn_A.Click += Fn_A_Click;

            Fn_Y.Tag = GamepadKeys.KEY_SQUARE;
            Fn_Y.Click += Fn_Y_Click;

            Fn_X.Tag = GamepadKeys.KEY_TRIANGLE;
            Fn_X.Click += Fn_X_Click;

            // Stick_Left and Stick_Right take KEY_L3 and KEY_R3. The eight direction controls
            // below carry separate KEY_L_STICK_* and KEY_R_STICK_* values.
            Stick_Left.Tag = GamepadKeys.KEY_L3;
            Stick_Left.Click += Stick_Left_Click;

            Stick_Right.Tag = GamepadKeys.KEY_R3;
            Stick_Right.Click += Stick_Right_Click;

            // L and R map to KEY_L1 and KEY_R1. ZL and ZR map to KEY_L2 and KEY_R2.
            L.Tag = GamepadKeys.KEY_L1;
            L.Click += L_Click;

            ZL.Tag = GamepadKeys.KEY_L2;
            ZL.Click += ZL_Click;

            R.Tag = GamepadKeys.KEY_R1;
            R.Click += R_Click;

            ZR.Tag = GamepadKeys.KEY_R2;
            ZR.Click += ZR_Click;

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

            // GL is tagged KEY_PADDLE3 and GR is tagged KEY_PADDLE1. Their handlers raise
            // PaddleTopLeftClick and PaddleTopRightClick with these same values.
            GL.Tag = GamepadKeys.KEY_PADDLE3;
            GL.Click += GL_Click;

            GR.Tag = GamepadKeys.KEY_PADDLE1;
            GR.Click += GR_Click;
        }

        /// <summary>
        /// Every handler follows this pattern. SingleSelected runs before the event, so subscribers
        /// read IsChecked after it has run, and the ?. operator skips raising the event when
        /// nothing is subscribed.
        /// </summary>
        private void GL_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(GL, main);
            // The key is passed as a constant rather than read back from GL.Tag, so changing a Tag
            // in the constructor does not change what this event reports.
            PaddleTopLeftClick?.Invoke(GamepadKeys.KEY_PADDLE3, GL.IsChecked);
        }

        private void GR_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(GR, main);
            PaddleTopRightClick?.Invoke(GamepadKeys.KEY_PADDLE1, GR.IsChecked);
        }

        private void DpadUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadUp, main);
            DpadUpClick?.Invoke(GamepadKeys.KEY_DPAD_UP, DpadUp.IsChecked);
        }

        private void DpadDown_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadDown, main);
            DpadDownClick?.Invoke(GamepadKeys.KEY_DPAD_DOWN, DpadDown.IsChecked);
        }

        private void DpadLeft_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadLeft, main);
            DpadLeftClick?.Invoke(GamepadKeys.KEY_DPAD_LEFT, DpadLeft.IsChecked);
        }

        private void DpadRight_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadRight, main);
            DpadRightClick?.Invoke(GamepadKeys.KEY_DPAD_RIGHT, DpadRight.IsChecked);
        }

        /// <summary>
        /// The event raised here is FunAClick, and its subscribers receive KEY_CROSS.
        /// </summary>
        private void Fn_B_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_B, main);
            FunAClick?.Invoke(GamepadKeys.KEY_CROSS, Fn_B.IsChecked);
        }

        /// <summary>
        /// Fn_A raises FunBClick with KEY_CIRCLE, Fn_Y raises FunXClick with KEY_SQUARE, and Fn_X
        /// raises FunYClick with KEY_TRIANGLE.
        /// </summary>
        private void Fn_A_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_A, main);
            FunBClick?.Invoke(GamepadKeys.KEY_CIRCLE, Fn_A.IsChecked);
        }

        private void Fn_Y_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Y, main);
            FunXClick?.Invoke(GamepadKeys.KEY_SQUARE, Fn_Y.IsChecked);
        }

        private void Fn_X_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_X, main);
            FunYClick?.Invoke(GamepadKeys.KEY_TRIANGLE, Fn_X.IsChecked);
        }

        /// <summary>
        /// Stick presses use LeftStickClick and RightStickClick, which are separate from the
        /// LeftStick and RightStick direction events below.
        /// </summary>
        private void Stick_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Stick_Left, main);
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

        /// <summary>
        /// L and R raise BumperLeftClick and BumperRightClick. ZL and ZR raise TriggerLeftClick and
        /// TriggerRightClick.
        /// </summary>
        private void L_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(L, main);
            BumperLeftClick?.Invoke(GamepadKeys.KEY_L1, L.IsChecked);
        }

        private void ZL_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(ZL, main);
            TriggerLeftClick?.Invoke(GamepadKeys.KEY_L2, ZL.IsChecked);
        }

        private void R_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(R, main);
            BumperRightClick?.Invoke(GamepadKeys.KEY_R1, R.IsChecked);
        }

        private void ZR_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(ZR, main);
            TriggerRightClick?.Invoke(GamepadKeys.KEY_R2, ZR.IsChecked);
        }

        /// <summary>
        /// Disables the controls that the given mode excludes from selection.
        /// </summary>
        public override void SetModeView(GamepadSetting SetMode)
        {
            // Only Turbo and Remap are handled, and any other GamepadSetting leaves every control
            // as it was. No branch sets IsEnabled back to true, so a control disabled by an
            // earlier call stays disabled when this method alone is called again with another
            // mode.
            switch (SetMode)
            {
                // Turbo disables 14 controls: the four D-pad directions, the eight stick
                // directions, GR and GL. Face buttons, bumpers, triggers and both stick presses
                // remain clickable.
                case GamepadSetting.Turbo:
                    this.DpadUp.IsEnabled = false;
                    this.DpadDown.IsEnabled = false;
                    this.DpadRight.IsEnabled = false;
                    this.DpadLeft.IsEnabled = false;
                    this.Right_StickUp.IsEnabled = false;
                    this.Right_StickDown.IsEnabled = false;
                    this.Right_StickLeft.IsEnabled = false;
                    this.Right_StickRight.IsEnabled = false;
                    this.Left_StickUp.IsEnabled = false;
                    this.Left_StickDown.IsEnabled = false;
                    this.Left_StickLeft.IsEnabled = false;
                    this.Left_StickRight.IsEnabled = false;
                    this.GR.IsEnabled = false;
                    this.GL.IsEnabled = false;
                    break;
                // Remap disables only the eight stick directions. Unlike in Turbo, the D-pad, GL
                // and GR stay usable.
                case GamepadSetting.Remap:
                    this.Right_StickUp.IsEnabled = false;
                    this.Right_StickDown.IsEnabled = false;
                    this.Right_StickLeft.IsEnabled = false;
                    this.Right_StickRight.IsEnabled = false;
                    this.Left_StickUp.IsEnabled = false;
                    this.Left_StickDown.IsEnabled = false;
                    this.Left_StickLeft.IsEnabled = false;
                    this.Left_StickRight.IsEnabled = false;
                    break;
            }
        }
    }
}
