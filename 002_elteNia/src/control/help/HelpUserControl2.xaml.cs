/*
 * Code-behind for a help panel. When loaded, it shows this machine's code and the saved register
 * code, then the account type and end time parsed from the verification reply. A hyperlink hands a
 * shop address to the shell.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows;
using elteNia.api;
using elteNia.model;
using elteNia.util;

namespace elteNia.control.help
{
    /// <summary>
    /// HelpUserControl2.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl2 : UserControl
    {
        public HelpUserControl2()
        {
            InitializeComponent();

        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            Process.Start("https://shop.example/");

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string jiqimaStr = OperateHttpWeb.getRegisterMachineCode();
                this.jiqima.Text = jiqimaStr;
                string zhucemaStr = Properties.Settings.Default.RegisterCode;
                this.zhucema.Text = zhucemaStr;
                string result = OperateHttpWeb.Verification();
                // The reply may carry text before its JSON, so parsing starts at the first "{".
                // With no "{", IndexOf gives -1, Substring throws, and the catch leaves the type
                // and end-time boxes empty while the two codes stay shown.
                int index = result.IndexOf("{");
                string json = result.Substring(index);
                Vip vip = JsonConvert.DeserializeObject<Vip>(json);
                this.leixing.Text = vip.type;
                this.shijian.Text = vip.endTime;
            }
            catch
            {
                
            }
        }
    }
}
