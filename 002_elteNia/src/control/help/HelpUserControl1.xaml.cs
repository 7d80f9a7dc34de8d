/*
 * Backs the links of a help panel. Most handlers open a page in the default browser through
 * Process.Start, either under the address App.getMyWebsite returns or at a fixed external address.
 * One handler copies a number to the clipboard. Any exception these handlers raise is caught and
 * dropped, so a failure shows nothing. Hyperlink_Click_5 instead runs four registration requests
 * one after another and shows each reply, or each error message, in its own message box.
 */
using aliyun_api_gateway_sdk.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using elteNia.Properties;
using elteNia.util;

namespace elteNia.control.help {
    /// <summary>
    /// HelpUserControl1.xaml 的交互逻辑
    /// </summary>
    public partial class HelpUserControl1:System.Windows.Controls.UserControl {
        const String appKey = "APP_KEY";
        const String appSecret = "APP_SECRET";
        /// <summary>
        /// Read once, when the type is first used, so a later change to VendorUrl in settings does
        /// not reach the first registration request while the program runs.
        /// </summary>
        private static readonly String host = Settings.Default.VendorUrl;
        public HelpUserControl1() {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the same help page as Hyperlink_Click_1.
        /// </summary>
        private void Hyperlink_Click_2(object sender,RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/helpDub.html");
            }catch(Exception) {
            }
        }

        private void Hyperlink_Click_3(object sender,RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/lessonDub.html");
            }catch(Exception) {
            }
        }

        private void Hyperlink_Click_4(object sender,RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start("https://shang.qq.com/wpa/qunwpa?idkey=GROUP_IDKEY");
            }catch(Exception) {
            }
        }

        private void Hyperlink_RequestNavigate(object sender,RequestNavigateEventArgs e) {
        }

        /// <summary>
        /// Clipboard.SetText can throw when another program holds the clipboard; the catch then
        /// drops the error, and the confirmation box is skipped as well.
        /// </summary>
        private void Hyperlink_Click(object sender,RoutedEventArgs e) {
            try {
                Clipboard.SetText("123456789");
                MessageBox.Show("群号码已复制");
            }catch(Exception) {
            }
        }

        private void Hyperlink_Click_1(object sender,RoutedEventArgs e) {
            try {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/helpDub.html");
            }catch(Exception) {
            }
        }

        /// <summary>
        /// Each of the four requests sits in its own try block, so a failure in one still shows its
        /// message and the next request still runs. Each click therefore gives one message box per
        /// request.
        /// </summary>
        private void Hyperlink_Click_5(object sender,RoutedEventArgs e) {

            try {
                string path = "/Register";
                Dictionary<string,string> querys = new Dictionary<string,string>();
                querys.Add("MachineCode","mmmmmlsajglajg");
                querys.Add("RegisterCode","sdadgsasd");
                //在header添加要参与签名的header，然后在该调用之前添加如下代码。

                Dictionary<string,string> headers = new Dictionary<string,string>();
                List<string> signHeaderPrefixList = new List<string>();
                headers.Add("Content-Type","application/text; charset=utf-8");
                headers.Add("Accept","application/text; charset=utf-8");
                headers.Add("b-header2",MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1",MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));
                // dt carries the current time in the local culture's short time format, such as
                // "14:05", so its text depends on the machine's settings.
                querys.Add("dt",DateTime.Now.ToShortTimeString());
                signHeaderPrefixList.Add("X-Ca-Timestamp");
                signHeaderPrefixList.Add("a-header1");
                signHeaderPrefixList.Add("b-header2");
                String result = string.Empty;
                // Both signed requests read the whole reply as UTF-8 text. Disposing the response
                // through using closes it even if reading throws.
                using(HttpWebResponse httpwebResponse = HttpUtil.HttpGet(host,path,appKey,appSecret,30000,headers,querys,signHeaderPrefixList)) {
                    Stream respStream = httpwebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(respStream,Encoding.GetEncoding("utf-8"));
                    result = reader.ReadToEnd();
                    reader.Close();
                    respStream.Flush();
                    respStream.Close();
                }
                MessageBox.Show(result);
            }catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
            try {
                string path = "/Register";
                Dictionary<string,string> querys = new Dictionary<string,string>();
                querys.Add("MachineCode","mmmmmlsajglajg");
                querys.Add("RegisterCode","sdadgsasd");
                //在header添加要参与签名的header，然后在该调用之前添加如下代码。

                Dictionary<string,string> headers = new Dictionary<string,string>();
                List<string> signHeaderPrefixList = new List<string>();
                headers.Add("Content-Type","application/text; charset=utf-8");
                headers.Add("Accept","application/text; charset=utf-8");
                headers.Add("b-header2",MessageDigestUtil.Utf8ToIso88591("headervalue1"));
                headers.Add("a-header1",MessageDigestUtil.Utf8ToIso88591("headervalue2处理"));
                querys.Add("dt",DateTime.Now.ToShortTimeString());
                signHeaderPrefixList.Add("X-Ca-Timestamp");
                signHeaderPrefixList.Add("a-header1");
                signHeaderPrefixList.Add("b-header2");
                // These locals hide the class's appKey, appSecret and host, so this second request
                // goes to GatewayUrl with its own key and secret, while the first request used the
                // class values.
                String appKey = "GATEWAY_APP_KEY";
                String appSecret = "GATEWAY_APP_SECRET";
                String host = Settings.Default.GatewayUrl;
                String result = string.Empty;
                using(HttpWebResponse httpwebResponse = HttpUtil.HttpGet(host,path,appKey,appSecret,30000,headers,querys,signHeaderPrefixList)) {
                    Stream respStream = httpwebResponse.GetResponseStream();
                    StreamReader reader = new StreamReader(respStream,Encoding.GetEncoding("utf-8"));
                    result = reader.ReadToEnd();
                    reader.Close();
                    respStream.Flush();
                    respStream.Close();
                }
                MessageBox.Show(result);
            }catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
            try {
                // The third and fourth requests build a plain GET URL to Register.aspx by
                // concatenation, with a fixed machine code, the stored registration code and the
                // current time. The text OperateHttpWeb.GetUrltoHtml returns is shown as it is.
                string a = "dsagasggdf";
                string b = Settings.Default.RegisterCode;
                MessageBox.Show(OperateHttpWeb.GetUrltoHtml(App.getMyWebsite()+"/Register.aspx?RegisterCode=" + b + "&MachineCode=" + a + "&time=" + System.DateTime.Now.ToString(), "utf-8"));
            }catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
            try {
                string a = "dsagasggdf";
                string b = Settings.Default.RegisterCode;
                // Same request as the third, sent to VendorSiteUrl instead of App.getMyWebsite.
                MessageBox.Show(OperateHttpWeb.GetUrltoHtml(Settings.Default.VendorSiteUrl + "/Register.aspx?RegisterCode=" + b + "&MachineCode=" + a + "&time=" + System.DateTime.Now.ToString(), "utf-8"));
            }catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
