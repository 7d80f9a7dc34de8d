/*
 * Lets the user save a phone number: it is stored in user settings, then posted together with the
 * registration code to /sysOther/advice with empty content.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using elteNia.api;

namespace elteNia.windows
{
    /// <summary>
    /// RealDubHelp.xaml 的交互逻辑
    /// </summary>
    public partial class RealDubHelp : Window
    {
        public RealDubHelp()
        {
            InitializeComponent();
            // Prefills the box with the phone number saved last time.
            PhoneTB.Text = Properties.Settings.Default.phone;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.phone = PhoneTB.Text.Trim();
            Properties.Settings.Default.Save();

            string URL = "/sysOther/advice";
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("tel", PhoneTB.Text.Trim());
            p.Add("RegisterCode", Properties.Settings.Default.RegisterCode);
            p.Add("content", "");
            // The reply is not read, so the success message appears whatever the server returns.
            ApiUtil.post(URL, p);

            MessageBox.Show("保存成功");
        }
    }
}
