/*
 * Code-behind for a feedback panel that posts a contact field and the text of a rich-text box to
 * the app's API.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using elteNia.api;

namespace elteNia.control.help
{
    /// <summary>
    /// HelpUserControl3.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl3 : UserControl
    {
        public HelpUserControl3()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A TextRange over the whole document gives its plain text; an empty box can still
                // yield line breaks, which IsNullOrWhiteSpace treats as empty.
                TextRange textRange = new TextRange(content.Document.ContentStart, content.Document.ContentEnd);
              
                // The contact field is checked first, so with both fields empty only its message
                // appears.
                if (string.IsNullOrWhiteSpace(tel.Text))
                {
                    MessageBox.Show("请填写您的联系方式");
                    return;
                }


               if (string.IsNullOrWhiteSpace(textRange.Text))
                {
                    MessageBox.Show("请填写您的意见建议");
                    return;
                }
                string url = "/sysOther/advice";
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("tel", tel.Text.Trim());
                dictionary.Add("content", textRange.Text.Trim());
                // Success is shown whenever post returns without throwing, as its reply is not
                // read. Any exception here, this call's included, shows its message after the
                // failure text.
                ApiUtil.post(url, dictionary);
                MessageBox.Show("提交成功，感谢您的支持");
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("提交失败，" + ex.Message);
            }
        }
    }
}
