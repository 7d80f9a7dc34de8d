using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace elteNia.windows
{
    /// <summary>
    /// 文本模板: each txt\*.txt is one kind of template, its entries separated by a blank line and
    /// written in the system ANSI code page (存为模板 prepends to txt\我的.txt). The chosen entry is
    /// TemplateContent, and DialogResult is true.
    /// </summary>
    public partial class TextTemplateWindow : Window
    {
        public string TemplateContent { get; set; }

        public TextTemplateWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (string file in Directory.GetFiles(Environment.CurrentDirectory + "//txt", "*.txt"))
                {
                    typeListBox.Items.Add(Path.GetFileNameWithoutExtension(file));
                }
                typeListBox.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了" + ex.Message);
            }
        }

        private void typeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string path = Environment.CurrentDirectory + "//txt//" + typeListBox.SelectedItem + ".txt";
            string text = File.ReadAllText(path, Encoding.Default);
            templateListBox.ItemsSource = text.Split(new string[] { "\r\n\r\n" }, StringSplitOptions.None)
                .Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (templateListBox.SelectedItem == null)
            {
                return;
            }
            TemplateContent = templateListBox.SelectedItem.ToString();
            DialogResult = true;
        }
    }
}
