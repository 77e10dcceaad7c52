using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.themes.controllers
{
    /// <summary>
    /// GamepadStick.xaml 的交互逻辑
    /// </summary>
    public partial class GamepadStick : UserControl
    {


        /// <summary>
        /// ThumbX, ThumbY and their Original copies all start at 127.5 and are kept as separate
        /// values, so setting one pair never changes the other.
        /// </summary>
        public static readonly DependencyProperty ThumbXProperty =
            DependencyProperty.Register("ThumbX", typeof(double), typeof(GamepadStick), new PropertyMetadata(127.5));

        public static readonly DependencyProperty ThumbYProperty =
            DependencyProperty.Register("ThumbY", typeof(double), typeof(GamepadStick), new PropertyMetadata(127.5));

        public static readonly DependencyProperty OriginalThumbXProperty =
            DependencyProperty.Register("OriginalThumbX", typeof(double), typeof(GamepadStick), new PropertyMetadata(127.5));

        public static readonly DependencyProperty OriginalThumbYProperty =
            DependencyProperty.Register("OriginalThumbY", typeof(double), typeof(GamepadStick), new PropertyMetadata(127.5));

        /// <summary>
        /// Defaults to false until the view or a binding sets it.
        /// </summary>
        public static readonly DependencyProperty IsAnalogProperty =
            DependencyProperty.Register("IsAnalog", typeof(bool), typeof(GamepadStick), new PropertyMetadata(false));

        /// <summary>
        /// Despite its name this holds a Visibility, not a bool, so bindings must supply Visibility
        /// values. It defaults to Collapsed.
        /// </summary>
        public static readonly DependencyProperty IsDeadzoneEnabledProperty = DependencyProperty.Register(
            "IsDeadzoneEnabled", typeof(Visibility), typeof(GamepadStick), new PropertyMetadata(Visibility.Collapsed));


        /// <summary>
        /// Defaults to 0.0. No range is enforced here, so callers must keep it in whatever range
        /// the template expects.
        /// </summary>
        public static readonly DependencyProperty DeadzoneRatioProperty =
           DependencyProperty.Register("DeadzoneRatio", typeof(double), typeof(GamepadStick), new PropertyMetadata(0.0));

        public GamepadStick()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the ThumbX dependency property.
        /// </summary>
        public double ThumbX
        {
            get { return (double)GetValue(ThumbXProperty); }
            set { SetValue(ThumbXProperty, value); }
        }
        /// <summary>
        /// Gets or sets the ThumbY dependency property.
        /// </summary>
        public double ThumbY
        {
            get { return (double)GetValue(ThumbYProperty); }
            set { SetValue(ThumbYProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OriginalThumbX dependency property.
        /// </summary>
        public double OriginalThumbX
        {
            get { return (double)GetValue(OriginalThumbXProperty); }
            set { SetValue(OriginalThumbXProperty, value); }
        }
        /// <summary>
        /// Gets or sets the OriginalThumbY dependency property.
        /// </summary>
        public double OriginalThumbY
        {
            get { return (double)GetValue(OriginalThumbYProperty); }
            set { SetValue(OriginalThumbYProperty, value); }
        }
        /// <summary>
        /// Gets or sets the IsAnalog dependency property.
        /// </summary>
        public bool IsAnalog
        {
            get { return (bool)GetValue(IsAnalogProperty); }
            set { SetValue(IsAnalogProperty, value); }
        }

        /// <summary>
        /// Gets or sets the IsDeadzoneEnabled dependency property.
        /// </summary>
        public Visibility IsDeadzoneEnabled
        {
            get { return (Visibility)GetValue(IsDeadzoneEnabledProperty); }
            set { SetValue(IsDeadzoneEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DeadzoneRatio dependency property.
        /// </summary>
        public double DeadzoneRatio
        {
            get { return (double)GetValue(DeadzoneRatioProperty); }
            set { SetValue(DeadzoneRatioProperty, value); }
        }
    }
}
