/*
 * Handles two ways of activating the software and stores the outcome in user settings. The
 * registration-code path saves the typed code and calls OperateHttpWeb.Register, then reads the
 * reply text: empty means no answer, anything containing fail is a rejection, and otherwise the
 * edition is picked from the text. The phone path is kept in order by button enabling: GetCodeBtn
 * enables YZBtn once the server answers success, YZBtn stores the returned code and edition and
 * enables LoginBtn, and LoginBtn repeats the Register check. A registered user can then move on to
 * OpenVipWindow.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using elteNia.api;
using elteNia.model;
using elteNia.util;

namespace elteNia.windows
{
    /// <summary>
    /// RegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow()
        {
            InitializeComponent();
            // Prefills the password box with the saved code and shows the registered state from
            // settings.
            textBox.Password = Properties.Settings.Default.RegisterCode;
            if (Properties.Settings.Default.isRegistered)
                msgTBox.Text = "已注册";
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            Register();
        }

        private void Register()
        {
            try
            {
                string regCode = textBox.Password.Trim();
                // The code is saved before the empty check, so clearing the box and pressing OK
                // also clears the stored code.
                Properties.Settings.Default.RegisterCode = regCode;
                Properties.Settings.Default.Save();
                if (string.IsNullOrEmpty(regCode))
                {
                    msgTBox.Text = "请填写注册码";
                    return;
                }
                // Register is called without arguments right after the code has been saved to
                // settings; the result is judged only by its text.
                string machineCode = OperateHttpWeb.Register();
                if (string.IsNullOrEmpty(machineCode))
                {
                    msgTBox.Text = "注册失败，未返回数据";
                    Properties.Settings.Default.isRegistered = false;
                    Properties.Settings.Default.Save();
                    return;
                }
                else
                {
                    // Any reply containing fail counts as a rejection and clears isRegistered; the
                    // trimmed reply is shown to the user.
                    if (machineCode.IndexOf("fail") > -1)
                    {
                        msgTBox.Text = "注册失败：" + machineCode.Trim();
                        Properties.Settings.Default.isRegistered = false;
                        Properties.Settings.Default.Save();
                        return;
                    }
                    else
                    {
                        // The edition is found by substring search with 高级版 checked first: a reply
                        // containing both names yields 高级版, and one containing neither yields 免费版.
                        string version = "免费版";
                        if (machineCode.IndexOf("高级版") > -1)
                            version = "高级版";
                        else if (machineCode.IndexOf("标准版") > -1)
                            version = "标准版";

                        msgTBox.Text = "注册成功(" + version + ")";
                        Properties.Settings.Default.Version = version;
                        Properties.Settings.Default.isRegistered = true;
                        Properties.Settings.Default.Save();
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors, including those from Register or from saving settings, are shown in a
                // message box rather than in the status text.
                MessageBox.Show(ex.Message);
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                // Opens two pages in turn, the site's purchase page and a second fixed store page;
                // a failure on the first skips the second because both share one try.
                string website = App.getMyWebsite() + "/goumaiDub.html";//查询官网
                if (!String.IsNullOrWhiteSpace(website))
                    System.Diagnostics.Process.Start(website);

                website = "https://item.taobao.com/item.htm?id=100000000001";
                if (!String.IsNullOrWhiteSpace(website))
                    System.Diagnostics.Process.Start(website);
            }
            catch
            {
            }
        }

        private void YZBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string code = CodeTb.Text.Trim();
                // Verification step, reachable only after GetCodeBtn has enabled this button.
                if (String.IsNullOrWhiteSpace(code))
                {
                    msgTb.Text = "请填写您手机上接受到的验证码";
                    return;
                }

                // Sends the machine code, phone, app type and typed code for checking.
                string URL = "/isRightVerificationCode";
                Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                param.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
                param.Add("Phone", PhoneTb.Text.Trim());
                param.Add("AppType", "elteNia");
                param.Add("Code", code);

                String result = ApiUtil.post(URL, param);
                if (String.IsNullOrWhiteSpace(result))
                {
                    msgTb.Text = "未返回数据";
                    return;
                }
                // A reply that is the JSON null gives null and falls to the error text; text that
                // is not valid JSON throws, and the catch shows the exception message.
                Vip vip = JsonConvert.DeserializeObject<Vip>(result);
                if (vip != null)
                {
                    // Stores the code and edition returned by the server, but isRegistered stays
                    // unchanged until LoginBtn_Click succeeds.
                    Properties.Settings.Default.RegisterCode = vip.registerCode;
                    Properties.Settings.Default.Version = vip.version;
                    Properties.Settings.Default.Save();

                    // Unlocks the final login step.
                    LoginBtn.IsEnabled = true;
                    msgTb.Text = "验证通过，请登录";
                }
                else
                {
                    msgTb.Text = "错误：" + result;
                }
            }
            catch (Exception ex)
            {
                msgTb.Text = ex.Message;
            }
        }

        private void GetCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                string phone = PhoneTb.Text.Trim();
                if (String.IsNullOrWhiteSpace(phone))
                {
                    msgTb.Text = "请填写您的手机号";
                    return;
                }

                string URL = "/getVerificationCode";
                Dictionary<string, string> param = new System.Collections.Generic.Dictionary<string, string>();
                param.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
                param.Add("Phone", phone);
                param.Add("AppType", "elteNia");

                String result = ApiUtil.post(URL, param);

                // Only the exact reply success enables the verification button; any other reply,
                // including one differing in case or whitespace, is shown as an error.
                if ("success".Equals(result))
                {
                    msgTb.Text = "验证码已发送到您的手机";
                    YZBtn.IsEnabled = true;
                }
                else
                {
                    msgTb.Text = "错误：" + result;
                }

            }
            catch (Exception ex)
            {
                msgTb.Text = ex.Message;
            }
        }

        /// <summary>
        /// Same reply handling as Register, but it reports in the phone-path status text and leaves
        /// isRegistered untouched on failure.
        /// </summary>
        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string machineCode = OperateHttpWeb.Register();
                if (string.IsNullOrEmpty(machineCode))
                {
                    msgTb.Text = "登录失败，未返回数据";
                    return;
                }
                else
                {
                    if (machineCode.IndexOf("fail") > -1)
                    {
                        msgTb.Text = "登录失败：" + machineCode.Trim();
                        return;
                    }
                    else
                    {
                        string version = "免费版";
                        if (machineCode.IndexOf("高级版") > -1)
                            version = "高级版";
                        else if (machineCode.IndexOf("标准版") > -1)
                            version = "标准版";

                        msgTb.Text = "登录成功(" + version + ")";
                        Properties.Settings.Default.Version = version;
                        Properties.Settings.Default.isRegistered = true;
                        Properties.Settings.Default.Save();
                    }

                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // Buying a plan needs a registered machine; the message goes to both status text
            // blocks, the ones used by the two activation paths.
            if (!Properties.Settings.Default.isRegistered)
            {
                msgTb.Text = msgTBox.Text = "请先注册/登录";
                return;
            }
            // This window closes before the purchase dialog opens modally.
            this.Close();
            OpenVipWindow dialog3 = new OpenVipWindow();
            dialog3.ShowDialog();
        }
    }
}
