/*
 * Dialog that offers replacement text, prefilled from the constructor. The confirm button requires
 * non-blank trimmed text and sets isReplace true; the other button also returns DialogResult true
 * but with isReplace false, so callers must read isReplace to tell the two choices apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace elteNia.windows
{
    /// <summary>
    /// ReplaceTxtWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReplaceTxtWindow : Window
    {
        public string txt { get; set; }

        public bool isReplace { get; set; }

        public ReplaceTxtWindow(string newTxt)
        {
            InitializeComponent();
            TbBox.Text = newTxt;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            txt = TbBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(txt))
            {
                MessageBox.Show("替换的内容不能为空");
                return;
            }
            isReplace = true;
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            this.DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            txt = TbBox.Text.Trim();
            isReplace = false;
            this.DialogResult = true;
        }
    }
}
