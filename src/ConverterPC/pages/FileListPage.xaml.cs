/*
 * User control whose code-behind only loads its XAML layout and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConverterPC.pages
{
    /// <summary>
    /// Interaction logic for FileListPage.xaml
    /// </summary>
    public partial class FileListPage : System.Windows.Controls.UserControl
    {
        public FileListPage()
        {
            InitializeComponent();
        }
    }
}
