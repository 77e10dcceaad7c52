/*
 * Shows one gamepad picture and a list of its keys for the controller type set in ControllerType.
 * The list and picture are rebuilt whenever that property changes. Both the dependency property's
 * change callback and the constructor run SetController. SetController swaps the gamepad child in
 * the main panel and refills the shared items collection from the DeviceBase key dictionaries. The
 * three gamepad instances are created once and reused across switches, and they ignore mouse hits,
 * so they only display.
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
using System.Windows.Input;

namespace ConverterPC.themes.settings
{
    /// <summary>
    /// Interaction logic for TestComponent.xaml
    /// </summary>
    public partial class TestComponent : UserControl
    {
        /// <summary>
        /// Defaults to XB. WPF does not run the change callback for the default value, so the
        /// constructor calls SetController itself.
        /// </summary>
        public static readonly DependencyProperty ControllerTypeProperty =
            DependencyProperty.Register("ControllerType", typeof(ControllerType), typeof(TestComponent), new PropertyMetadata(ControllerType.XB, new PropertyChangedCallback(OnContrlerTypeChanged)));

        public ControllerType ControllerType
        {
            get { return (ControllerType)GetValue(ControllerTypeProperty); }
            set { SetValue(ControllerTypeProperty, value); }
        }

        private static void OnContrlerTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TestComponent).SetController();
        }

        /// <summary>
        /// Hit testing is off, so clicks on the picture are not handled by the gamepad controls.
        /// </summary>
        private XBController xbcontroller = new XBController() { IsHitTestVisible = false }; 
        private PSController pscontroller = new PSController() { IsHitTestVisible = false }; 
        private NSController nscontroller = new NSController() { IsHitTestVisible = false }; 
        /// <summary>
        /// One collection is kept for the component's whole life. SetController clears and refills
        /// it rather than replacing it.
        /// </summary>
        private ObservableCollection<KeyNameImage> items = new ObservableCollection<KeyNameImage>();
        /// <summary>
        /// Stick-direction keys, eight in all, are left out of the key list. For example, a
        /// KEY_L_STICK_UP entry in an image dictionary is skipped while the other keys are kept.
        /// </summary>
        private List<GamepadKeys> filterNoUseKeys = new List<GamepadKeys>()
        {
            GamepadKeys.KEY_L_STICK_LEFT,
            GamepadKeys.KEY_L_STICK_RIGHT,
            GamepadKeys.KEY_L_STICK_UP,
            GamepadKeys.KEY_L_STICK_DOWN,
            GamepadKeys.KEY_R_STICK_LEFT,
            GamepadKeys.KEY_R_STICK_RIGHT,
            GamepadKeys.KEY_R_STICK_UP,
            GamepadKeys.KEY_R_STICK_DOWN,
        };

        public TestComponent()
        {
            InitializeComponent();
            MouseDown += TurboSettings_MouseDown;
            SetController();
        }

        private void TurboSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void SetController()
        {
            // The first ToList snapshots the children, since removing from Children while
            // enumerating it would throw. Only elements whose direct base class is BaseGamepad are
            // removed, so other children of main stay.
            main.Children.Cast<UIElement>().ToList()
                .Where(x => x.GetType().BaseType == typeof(BaseGamepad)).ToList()
                .ForEach(y => main.Children.Remove(y));
            items.Clear();

            // A value other than the three handled ones adds no gamepad and leaves the list empty.
            switch (ControllerType)
            {
                case ControllerType.XB:
                    {
                        main.Children.Add(xbcontroller);
                        {
                            DeviceBase.Dict_XB_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                                .ForEach((pair) =>
                                {
                                    // Every key in the image dictionary must also be in the name
                                    // dictionary, or the indexer throws. Each image array must
                                    // have entries at both the normal and selected slots.
                                    KeyNameImage item = new KeyNameImage() { Key = (uint)pair.Key, Name = DeviceBase.Dict_XB_KeyName[pair.Key], NormalImage = pair.Value[(int)ImageIdx.normal], SelectedImage = pair.Value[(int)ImageIdx.selected] };
                                    items.Add(item);
                                });
                        }
                        break;
                    }
                case ControllerType.PS:
                    {
                        main.Children.Add(pscontroller);
                        {
                            DeviceBase.Dict_PS_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                                .ForEach((pair) =>
                                {
                                    KeyNameImage item = new KeyNameImage() { Key = (uint)pair.Key, Name = DeviceBase.Dict_PS_KeyName[pair.Key], NormalImage = pair.Value[(int)ImageIdx.normal], SelectedImage = pair.Value[(int)ImageIdx.selected] };
                                    items.Add(item);
                                });
                        }
                        break;
                    }
                case ControllerType.SW:
                    {
                        main.Children.Add(nscontroller);
                        {
                            DeviceBase.Dict_SW_KeyImage.Where(pair => !filterNoUseKeys.Contains(pair.Key)).ToList()
                                .ForEach((pair) =>
                                {
                                    KeyNameImage item = new KeyNameImage() { Key = (uint)pair.Key, Name = DeviceBase.Dict_SW_KeyName[pair.Key], NormalImage = pair.Value[(int)ImageIdx.normal], SelectedImage = pair.Value[(int)ImageIdx.selected] };
                                    items.Add(item);
                                });
                        }
                        break;
                    }
            }

            listKeyItems.ItemsSource = items;
        }
    }
}
