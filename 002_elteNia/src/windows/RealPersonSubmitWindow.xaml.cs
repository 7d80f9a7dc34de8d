/*
 * Confirmation dialog for an order: the caller sets orderInfo before showing it, reads remark
 * afterwards and learns the choice from DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace elteNia.windows
{
    /// <summary>
    /// RealPersonSubmitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealPersonSubmitWindow : Window
    {
        public string orderInfo { get; set; }

        public string remark { get; set; }

        public RealPersonSubmitWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            remark = RemarkTBox.Text;
            // Length counts UTF-16 characters, so each Chinese character counts as one toward the
            // limit of 30; a longer remark keeps the dialog open.
            if (remark.Length > 30)
            {
                MsgTBox.Text = "备注要求不能大于30字";
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs at load so that orderInfo assigned after construction but before showing is
            // displayed; blank info leaves the box as laid out in XAML.
            if (!String.IsNullOrWhiteSpace(orderInfo))
            {
                OrderInfoTBox.Text = orderInfo;
            }
        }
    }
}
