/*
 * Dialog that closes with a true result when OK is pressed and exposes whether the "not show
 * again" box was ticked.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// Interaction logic for InsertTipWindow.xaml
    /// </summary>
    public partial class InsertTipWindow : Window
    {
        public bool NotShowAgain { get; set; }
        public InsertTipWindow()
        {
            InitializeComponent();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // An unchecked or indeterminate (null) box both count as false.
            NotShowAgain = chkNotShowAgain.IsChecked == true;
            DialogResult = true;
        }
    }
}
