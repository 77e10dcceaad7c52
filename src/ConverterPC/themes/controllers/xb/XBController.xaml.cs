/*
 * Concrete gamepad view. The constructor tags each FunKeyButton with its GamepadKeys value and
 * wires its Click to a handler. Every handler does the same two steps: it calls SingleSelected on
 * the main grid, then calls the matching BaseGamepad callback with the key and the button's
 * IsChecked. Consumers therefore learn which key is now selected and whether it was selected or
 * cleared. SetModeView disables the button groups that a given GamepadSetting does not offer.
 */
using ConverterPC.device;
using System.Windows;

namespace ConverterPC.themes.controllers.XB
{
    /// <summary>
    /// XBController.xaml 的交互逻辑
    /// </summary>
    public partial class XBController : BaseGamepad
    {
        /// <summary>
        /// InitializeComponent must run first, because the named buttons used below are only
        /// created by it.
        /// </summary>
        public XBController()
        {
            InitializeComponent();

            // Tag holds the key for code that reads it from the button. The handlers below pass
            // the same key as a literal, so a change here must be mirrored in the matching
            // handler.
            DpadUp.Tag = GamepadKeys.KEY_DPAD_UP;
            DpadUp.Click += DpadUp_Click;
            DpadDown.Tag = GamepadKeys.KEY_DPAD_DOWN;
            DpadDown.Click += DpadDown_Click;
            DpadLeft.Tag = GamepadKeys.KEY_DPAD_LEFT;
            DpadLeft.Click += DpadLeft_Click;
            DpadRight.Tag = GamepadKeys.KEY_DPAD_RIGHT;
            DpadRight.Click += DpadRight_Click;

            Fn_A.Tag = GamepadKeys.KEY_CROSS;
            Fn_A.Click += Fn_A_Click;
            Fn_B.Tag = GamepadKeys.KEY_CIRCLE;
            Fn_B.Click += Fn_B_Click;
            Fn_X.Tag = GamepadKeys.KEY_SQUARE;
            Fn_X.Click += Fn_X_Click;
            Fn_Y.Tag = GamepadKeys.KEY_TRIANGLE;
            Fn_Y.Click += Fn_Y_Click;

            // Stick presses are tagged KEY_L3 and KEY_R3, separate from the eight directional
            // stick keys tagged further down.
            Stick_Left.Tag = GamepadKeys.KEY_L3;
            Stick_Left.Click += Stick_Left_Click;
            Stick_Right.Tag = GamepadKeys.KEY_R3;
            Stick_Right.Click += Stick_Right_Click;

            Bumper_Left.Tag = GamepadKeys.KEY_L1;
            Bumper_Left.Click += Bumper_Left_Click;
            Bumper_Right.Tag = GamepadKeys.KEY_R1;
            Bumper_Right.Click += Bumper_Right_Click;
            Trigger_Left.Tag = GamepadKeys.KEY_L2;
            Trigger_Left.Click += Trigger_Left_Click;
            Trigger_Right.Tag = GamepadKeys.KEY_R2;
            Trigger_Right.Click += Trigger_Right_Click;

            // Paddle numbering does not follow screen position: top right is PADDLE1, bottom right
            // PADDLE2, top left PADDLE3 and bottom left PADDLE4.
            Paddle_Top_Left.Tag = GamepadKeys.KEY_PADDLE3;
            Paddle_Top_Left.Click += Paddle_Top_Left_Click;
            Paddle_Bottom_Left.Tag = GamepadKeys.KEY_PADDLE4;
            Paddle_Bottom_Left.Click += Paddle_Bottom_Left_Click;
            Paddle_Top_Right.Tag = GamepadKeys.KEY_PADDLE1;
            Paddle_Top_Right.Click += Paddle_Top_Right_Click;
            Paddle_Bottom_Right.Tag = GamepadKeys.KEY_PADDLE2;
            Paddle_Bottom_Right.Click += Paddle_Bottom_Right_Click;

            // Eight direction buttons, four per stick, each with its own key and handler.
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

        /// <summary>
        /// SingleSelected runs before the callback, so the reported IsChecked is the state after
        /// the toggle. Example: with Fn_B checked, clicking an unchecked DpadUp sets DpadUp true
        /// and Fn_B false, then calls DpadUpClick(KEY_DPAD_UP, true). FunBClick is not called when
        /// Fn_B is cleared.
        /// </summary>
        private void DpadUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(DpadUp, main);
            // A second click on the same button toggles it back and reports false, which tells the
            // consumer the selection was cleared.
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
            // D-pad handlers can only run outside Turbo, since that mode disables all four D-pad
            // buttons and WPF raises no Click for a disabled button.
            SingleSelected(DpadLeft, main);
            DpadLeftClick?.Invoke(GamepadKeys.KEY_DPAD_LEFT, DpadLeft.IsChecked);
        }

        /// <summary>
        /// If main is not exactly a Grid, SingleSelected returns early and this line reports Fn_A's
        /// unchanged IsChecked.
        /// </summary>
        private void Fn_A_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_A, main);
            FunAClick?.Invoke(GamepadKeys.KEY_CROSS, Fn_A.IsChecked);
        }

        private void Fn_B_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_B, main);
            FunBClick?.Invoke(GamepadKeys.KEY_CIRCLE, Fn_B.IsChecked);
        }

        private void Fn_X_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_X, main);
            FunXClick?.Invoke(GamepadKeys.KEY_SQUARE, Fn_X.IsChecked);
        }

        private void Fn_Y_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Fn_Y, main);
            FunYClick?.Invoke(GamepadKeys.KEY_TRIANGLE, Fn_Y.IsChecked);
        }

        /// <summary>
        /// Stick presses (L3/R3) are separate from the stick direction buttons handled further
        /// down, and stay enabled in every mode SetModeView handles.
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

        /// <summary>
        /// Stick direction handlers. SetModeView disables these buttons in both Turbo and Remap, so
        /// in those modes no Click is raised and these handlers never run.
        /// </summary>
        private void Left_StickUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Left_StickUp, main);
            this.LeftStickUpClick?.Invoke(GamepadKeys.KEY_L_STICK_UP, Left_StickUp.IsChecked);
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
        /// Right-stick directions mirror the left-stick ones, with the same toggle-then-report
        /// order and the KEY_R_STICK_* values.
        /// </summary>
        private void Right_StickUp_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Right_StickUp, main);
            this.RightStickUpClick?.Invoke(GamepadKeys.KEY_R_STICK_UP, Right_StickUp.IsChecked);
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

        /// <summary>
        /// Bumpers and triggers stay enabled in both Turbo and Remap.
        /// </summary>
        private void Bumper_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Bumper_Left, main);
            BumperLeftClick?.Invoke(GamepadKeys.KEY_L1, Bumper_Left.IsChecked);
        }

        private void Bumper_Right_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Bumper_Right, main);
            BumperRightClick?.Invoke(GamepadKeys.KEY_R1, Bumper_Right.IsChecked);
        }

        private void Trigger_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Trigger_Left, main);
            TriggerLeftClick?.Invoke(GamepadKeys.KEY_L2, Trigger_Left.IsChecked);
        }

        private void Trigger_Right_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Trigger_Right, main);
            TriggerRightClick?.Invoke(GamepadKeys.KEY_R2, Trigger_Right.IsChecked);
        }

        /// <summary>
        /// Paddle handlers report the PADDLE number assigned in the constructor, not the screen
        /// position; for example, this top-left button reports KEY_PADDLE3.
        /// </summary>
        private void Paddle_Top_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Paddle_Top_Left, main);
            PaddleTopLeftClick?.Invoke(GamepadKeys.KEY_PADDLE3, Paddle_Top_Left.IsChecked);
        }

        private void Paddle_Bottom_Left_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Paddle_Bottom_Left, main);
            PaddleBottomLeftClick?.Invoke(GamepadKeys.KEY_PADDLE4, Paddle_Bottom_Left.IsChecked);
        }

        private void Paddle_Top_Right_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Paddle_Top_Right, main);
            PaddleTopRightClick?.Invoke(GamepadKeys.KEY_PADDLE1, Paddle_Top_Right.IsChecked);
        }

        /// <summary>
        /// Each handler passes its own button to SingleSelected. Pairing a handler with the wrong
        /// button would toggle one key and report another key's state.
        /// </summary>
        private void Paddle_Bottom_Right_Click(object sender, RoutedEventArgs e)
        {
            SingleSelected(Paddle_Bottom_Right, main);
            PaddleBottomRightClick?.Invoke(GamepadKeys.KEY_PADDLE2, Paddle_Bottom_Right.IsChecked);
        }

     
        /// <summary>
        /// Only disables buttons; no case sets IsEnabled back to true. After Turbo then Remap, the
        /// D-pad and paddles remain disabled, and any other GamepadSetting value leaves every
        /// button as it is. A disabled button keeps its IsChecked state.
        /// </summary>
        public override void SetModeView(GamepadSetting SetMode)
        {
            switch(SetMode)
            {
                // Turbo leaves only the face buttons, stick presses, bumpers and triggers
                // clickable.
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

                    Paddle_Top_Left.IsEnabled = false;
                    Paddle_Bottom_Left.IsEnabled = false;
                    Paddle_Top_Right.IsEnabled = false;
                    Paddle_Bottom_Right.IsEnabled = false;
                    break;
                // Remap disables only the eight stick direction buttons; the D-pad and paddles
                // keep whatever state they already had.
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
            }

        }
    }
}
