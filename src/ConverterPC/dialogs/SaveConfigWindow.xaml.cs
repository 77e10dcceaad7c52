/*
 * Asks for a profile name and a controller type before a profile is saved, and exposes both
 * through ConfigName and Controller once DialogResult is true. Save is enabled only while the name
 * box is non-empty, and a name whose Profiles/<name>.xml already exists relative to the working
 * directory is refused with a message. The controller comes from whichever image button is
 * selected, mapped by control name.
 */
using ConverterPC.device;
using ConverterPC.themes;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// SaveConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SaveConfigWindow : Window
    {
        public string ConfigName
        {
            get
            {
                return TB_ConfigName.Text;
            }
        }

        public ControllerType Controller { get; set; }

        private Dictionary<string, ControllerType> DictController = new Dictionary<string, ControllerType>();

        public SaveConfigWindow()
        {
            InitializeComponent();

            // Marking IB_XB selected does not assign Controller, which keeps its prior value until
            // an image button is clicked.
            IB_XB.IsSelected = true;

            DictController.Add("IB_XB", ControllerType.XB);
            DictController.Add("IB_PS", ControllerType.PS);
            DictController.Add("IB_SW", ControllerType.SW);

            TB_ConfigName.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var name = ((Button)sender).Name;
            switch (name)
            {
                case "BtnCancel":
                    DialogResult = false;
                    break;
                case "BtnSave":
                    // Returning here leaves DialogResult unset, so the dialog stays open for
                    // another name.
                    if (File.Exists($"Profiles/{ConfigName}.xml"))
                    {
                        _ = MessageBox.Show($"{ConfigName} {Properties.Resources.MsgText_1}", Properties.Resources.Title, MessageBoxButton.OK);
                        return;
                    }
                    DialogResult = true;
                    break;
            }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            var imgButton = (ImageButton)sender;
            // Exactly one button ends up selected: the clicked one. Its name must be a
            // DictController key or the lookup throws.
            ImageButton_UniformGrid.Children.Cast<ImageButton>().ToList().ForEach(ib =>
            {
                ib.IsSelected = ib.Name == imgButton.Name;
                if (ib.IsSelected)
                {
                    Controller = DictController[ib.Name];
                }
            });
        }

        private void TB_ConfigName_TextChanged(object sender, TextChangedEventArgs e)
        {
            BtnSave.IsEnabled = !string.IsNullOrEmpty(TB_ConfigName.Text);
        }
    }
}
