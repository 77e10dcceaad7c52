/*
 * Abstract WPF control base for clickable gamepad pictures. Subclasses lay out FunKeyButton
 * elements and call SingleSelected on each click, so at most one direct child of the grid stays
 * checked. They then invoke the matching public callback with the key and its new checked state.
 * Assigning SetViewMode records the setting and passes it to the subclass's SetModeView, which
 * enables or disables buttons for that mode.
 */
using ConverterPC.device;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.themes.controllers
{
    public abstract class BaseGamepad : UserControl
    {
        private GamepadSetting setViewMode;

        /// <summary>
        /// Each callback stays null until a consumer assigns it, so subclasses invoke it with ?.
        /// and skip it when unassigned. The bool is the button's IsChecked after the toggle.
        /// </summary>
        public Action<GamepadKeys, bool> DpadUpClick;
        public Action<GamepadKeys, bool> DpadDownClick;
        public Action<GamepadKeys, bool> DpadRightClick;
        public Action<GamepadKeys, bool> DpadLeftClick;

        public Action<GamepadKeys, bool> FunAClick;
        public Action<GamepadKeys, bool> FunBClick;
        public Action<GamepadKeys, bool> FunXClick;
        public Action<GamepadKeys, bool> FunYClick;

        public Action<GamepadKeys, bool> LeftStickClick;
        public Action<GamepadKeys, bool> RightStickClick;

        public Action<GamepadKeys, bool> BumperLeftClick;
        public Action<GamepadKeys, bool> BumperRightClick;
        public Action<GamepadKeys, bool> TriggerLeftClick;
        public Action<GamepadKeys, bool> TriggerRightClick;

        public Action<GamepadKeys, bool> PaddleTopLeftClick;
        public Action<GamepadKeys, bool> PaddleBottomLeftClick;
        public Action<GamepadKeys, bool> PaddleTopRightClick;
        public Action<GamepadKeys, bool> PaddleBottomRightClick;

        public Action<GamepadKeys, bool> RightStickUpClick;
        public Action<GamepadKeys, bool> RightStickDownClick;
        public Action<GamepadKeys, bool> RightStickLeftClick;
        public Action<GamepadKeys, bool> RightStickRightClick;

        public Action<GamepadKeys, bool> LeftStickUpClick;
        public Action<GamepadKeys, bool> LeftStickDownClick;
        public Action<GamepadKeys, bool> LeftStickLeftClick;
        public Action<GamepadKeys, bool> LeftStickRightClick;
        public abstract void SetModeView(GamepadSetting SetMode);
        public GamepadSetting SetViewMode
        {
            get
            {
                return this.setViewMode;
            }
            // Stores the value before calling SetModeView, so the override can read SetViewMode.
            // Assigning the same value again still reruns SetModeView.
            set
            {
                this.setViewMode = value;
                this.SetModeView(value);
            }
        }


        public void SingleSelected(FunKeyButton funKey,UIElement element)
        {
            // This is an exact type match, so a class derived from Grid fails the test and the
            // click toggles nothing.
            if(element.GetType() != typeof(Grid))
            {
                return;
            }
            funKey.IsChecked = !funKey.IsChecked;
            ((Grid)element).Children.Cast<UIElement>().Where(e=>e.GetType()==typeof(FunKeyButton)).Cast<FunKeyButton>().ToList().ForEach(x => {
                // Buttons are matched by Name, so any other child sharing funKey's Name keeps its
                // state. Only direct children of the grid are visited.
                if (x.Name != funKey.Name)
                {
                    x.IsChecked = false;
                }
            });
        }

    }
}
