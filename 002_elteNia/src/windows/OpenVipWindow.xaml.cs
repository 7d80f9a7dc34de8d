/*
 * Drives a payment dialog: for the chosen plan (subject) and payment method (payType) it asks the
 * server's /pcSoftPay/prePay endpoint for payment data, caches each reply per plan-and-method pair
 * for six minutes, and turns the reply into a QR code image for the user to scan. Loading the
 * window and every radio-button change both lead into PayBtn_Click, which reads the two fields the
 * radio handlers have just updated. Unloading the window broadcasts a vipChanged message so that
 * other parts of the program can refresh the membership state.
 */
using DubSoft.model;
using DubSoft.model.pay;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using elteNia.api;
using elteNia.util;

namespace elteNia.windows
{
    /// <summary>
    /// OpenVipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OpenVipWindow
    {
        /// <summary>
        /// Plan title sent as subject; it is half of the cache key and is replaced from a radio
        /// button's Tag in RadioButton_Checked.
        /// </summary>
        private String subject = "高级版1天";
        /// <summary>
        /// Payment method sent as payType and the other half of the cache key; it is replaced from
        /// a radio button's Tag in aliPay_Checked.
        /// </summary>
        private String payType = "aliPay";

        //支付参数缓存 6分钟内取缓存
        private Dictionary<string, PCSoftPayModel> cachePay = new Dictionary<string, PCSoftPayModel>();

        public OpenVipWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets payment data from the cache or the server and renders it as a QR code. The load and
        /// radio handlers call it with null sender and args, which it never reads. The outer catch
        /// swallows every exception, so a failed request skips the visibility and message updates
        /// at the end.
        /// </summary>
        private void PayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PCSoftPayModel pP = null;

                //从缓存中读取支付信息 6分钟内取缓存
                string key = subject + payType;
                // Example: the defaults give the key 高级版1天aliPay; a second call 5 minutes later
                // reuses that entry, while one 7 minutes later fetches a new reply.
                if (this.cachePay.ContainsKey(key))
                {
                    PCSoftPayModel prepay = cachePay[key];
                    if (DateTime.Now.Subtract(prepay.time).TotalMinutes < 6)
                        pP = prepay;
                    else
                    {
                        // Expired entry: request a fresh prepay reply with the same parameters as
                        // the uncached path below.
                        string URL = "/pcSoftPay/prePay";

                        Dictionary<string, string> param2 = new System.Collections.Generic.Dictionary<string, string>();
                        param2.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());    //本机机器码
                        param2.Add("softType", "elteNia");        //软件标识
                        param2.Add("subject", subject);  //商品标题所对应的值
                        param2.Add("payType", payType);  //支付类型
                        param2.Add("remark", "remark");  //备注
                        param2.Add("vipCode", Properties.Settings.Default.RegisterCode);
                        param2.Add("dt", DateTime.Now.ToLongTimeString());

                        String result = ApiUtil.post(URL, param2);

                        pP = JsonConvert.DeserializeObject<PCSoftPayModel>(result);

                        // Stamps the reply with the local receive time; the age check above relies
                        // on this value, not on any server time.
                        pP.time = DateTime.Now;

                        // The stale entry is removed first because Dictionary.Add throws on an
                        // existing key.
                        cachePay.Remove(key);
                        cachePay.Add(key, pP);
                    }
                }
                else
                {
                    string URL = "/pcSoftPay/prePay";

                    Dictionary<string, string> param2 = new System.Collections.Generic.Dictionary<string, string>();
                    param2.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());    //本机机器码
                    param2.Add("softType", "elteNia");        //软件标识
                    param2.Add("subject", subject);  //商品标题所对应的值
                    param2.Add("payType", payType);  //支付类型
                    param2.Add("remark", "remark");  //备注
                    param2.Add("vipCode", Properties.Settings.Default.RegisterCode);
                    param2.Add("dt", DateTime.Now.ToLongTimeString());

                    String result = ApiUtil.post(URL, param2);
                    pP = JsonConvert.DeserializeObject<PCSoftPayModel>(result);

                    pP.time = DateTime.Now;
                    // The key is absent on this path, so a plain Add cannot collide.
                    cachePay.Add(key, pP);
                }


                // vxPay holds a JSON string that the WeChat branch parses for its code_url; the
                // Alipay branch encodes aliPay directly.
                var qrCode = pP.vxPay;

                // Highest error-correction level; each module is drawn 2 pixels wide, with a
                // two-module quiet zone around the symbol.
                QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.H);
                QrCode qr;
                var SizeCalculation = QuietZoneModules.Two;
                ImageSourceConverter imgCon = new ImageSourceConverter();
                // Which branch runs is decided by the aliPay radio button's current state rather
                // than by the payType field.
                if (aliPay.IsChecked == true)//支付宝
                {
                    try
                    {
                        qrEncoder.TryEncode(pP.aliPay, out qr);
                        var _render = new GraphicsRenderer(new FixedModuleSize(2, SizeCalculation));
                        var stream = new MemoryStream(); //二维码图片缓存到内存
                        _render.WriteToStream(qr.Matrix, System.Drawing.Imaging.ImageFormat.Png, stream);
                        // ImageSourceConverter turns the PNG in the memory stream into a WPF
                        // ImageSource.
                        qrCodeImg.Source = (ImageSource)imgCon.ConvertFrom(stream);
                    }
                    catch
                    {

                    }
                }
                else//微信支付
                {
                    try
                    {
                        VXPayModel vXPay = JsonConvert.DeserializeObject<VXPayModel>(qrCode);
                        qrEncoder.TryEncode(vXPay.code_url, out qr);
                        var _render = new GraphicsRenderer(new FixedModuleSize(2, SizeCalculation));
                        var stream = new MemoryStream(); //二维码图片缓存到内存
                        _render.WriteToStream(qr.Matrix, System.Drawing.Imaging.ImageFormat.Png, stream);
                        qrCodeImg.Source = (ImageSource)imgCon.ConvertFrom(stream);

                    }
                    catch
                    {

                    }
                }



                // These run whether or not the QR rendering succeeded, because each branch catches
                // its own errors.
                qrCodeImg.Visibility = Visibility.Visible;
                successBtn.Visibility = Visibility.Visible;
                msgTb.Text = "请扫码完成支付";

            }
            catch
            {
            }
        }

        private void successBtn_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("是否关闭当前窗口？", "请选择下一步操作", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Plan radio buttons: the Tag becomes the new subject, the old QR is hidden, and a new one
        /// is requested, from the cache if it is still fresh.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var cur = sender as RadioButton;
                subject = cur.Tag.ToString();
                qrCodeImg.Visibility = Visibility.Hidden;
                PayBtn_Click(null, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Payment-method radio buttons: same flow as RadioButton_Checked, but the Tag becomes
        /// payType.
        /// </summary>
        private void aliPay_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                qrCodeImg.Visibility = Visibility.Hidden;
                var cur = sender as RadioButton;
                payType = cur.Tag.ToString();
                PayBtn_Click(null, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a QR for the default plan and method as soon as the window opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            PayBtn_Click(null, null);
        }

        /// <summary>
        /// Opens goumai.html in a separate, non-modal WebWindow.
        /// </summary>
        private void vipType_Click(object sender, RoutedEventArgs e)
        {
            WebWindow webWindow = new WebWindow("goumai.html");
            webWindow.Show();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Sends the value 1 under the vipChanged token; listeners registered for that token
            // receive it.
            sing_broadcast.Messenger.Default.Send(1, "vipChanged");
        }
    }
}
