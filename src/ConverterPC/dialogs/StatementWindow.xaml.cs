/*
 * Shows a statement document in a rich text box, choosing an embedded RTF resource by the current
 * UI culture, and closes with true on Accept or false on Decline. A failure while loading is
 * reported in an error message box and leaves the text box as it was.
 */
using System.Windows;
using System.IO;
using System.Windows.Documents;
using System.Windows.Annotations;
using ConverterPC.Properties;

namespace ConverterPC.dialogs
{
    /// <summary>
    /// StatementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StatementWindow : Window
    {
        public StatementWindow()
        {
            InitializeComponent();

            //设置声明页内容
            SetPolicyContent();
        }

        /// <summary>
        /// 根据区域性设置声明页内容
        /// </summary>
        private void SetPolicyContent()
        {
            try
            {
                // Matched by exact culture name, so only zh-TW, ja-JP and ko-KR get their own
                // file; any other culture, such as zh-CN or ja, falls back to en-US.
                string currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
                System.Uri resourceLocater = null;
                switch (currentCulture)
                {
                    case "zh-TW":
                        // Pack URI to a resource compiled into the assembly named in the path.
                        resourceLocater = new System.Uri("pack://application:,,,/Bramezo Converter Center;component/statements/statement_zh-TW.rtf");
                        break;
                    case "ja-JP":
                        resourceLocater = new System.Uri("pack://application:,,,/Bramezo Converter Center;component/statements/statement_ja-JP.rtf");
                        break;
                    case "ko-KR":
                        resourceLocater = new System.Uri("pack://application:,,,/Bramezo Converter Center;component/statements/statement_ko-KR.rtf");
                        break;
                    default:
                        resourceLocater = new System.Uri("pack://application:,,,/Bramezo Converter Center;component/statements/statement_en-US.rtf");
                        break;
                }
                //读取内容
                using (var resourceStream = System.Windows.Application.GetResourceStream(resourceLocater)?.Stream)
                {
                    using (var mstream = new MemoryStream())
                    {
                        resourceStream.CopyTo(mstream);
                        // Rewinding after the copy is needed; otherwise Load would start at the
                        // end of the stream and read nothing.
                        mstream.Position = 0;
                        // The range spans the whole document, so loading replaces all its content.
                        TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                        range.Load(mstream, DataFormats.Rtf);
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, Properties.Resources.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Chosen by the button's Name; setting DialogResult closes the dialog.
            switch (((System.Windows.Controls.Button)sender).Name)
            {
                case "BtnAccept":
                    DialogResult = true;
                    break;
                case "BtnDecline":
                    DialogResult = false;
                    break;
            }
        }
    }
}
