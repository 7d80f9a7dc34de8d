/*
 * Shell of the main window. The constructor prepares optional components, starts a background
 * check of the stored registration code and reads the local database. The Loaded handler then
 * fills each tab's Frame with its page, restores the last selected tab and shows a version notice.
 * MsgTBlock works both as the status line and as a link: ShowVersion stores a URL in its
 * DataContext, and a click opens that URL. Background work updates the UI only through the
 * Dispatcher. The registration tier and the selected tab live in application settings, which are
 * saved when the check finishes and when the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using WPF.ZalbeMex.Controls;
using elteNia.log;
using elteNia.model;
using elteNia.sqlLite;
using elteNia.util;
using elteNia.windows;

namespace elteNia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// InitializeComponent runs first because later steps write to reTB and MsgTBlock.
        /// SetUpPlug and Verification start background work and return at once, while InitDb runs
        /// synchronously.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            SetUpPlug();
            Verification();
            InitDb();
        }
        /// <summary>
        /// 显示软件版本
        /// </summary>
        void ShowVersion()
        {
            try
            {
                // Runs synchronously on the UI thread from the Loaded handler, so the window waits
                // for this request. Any exception leaves the status text unchanged. The help link
                // stored in DataContext is what MsgTBlock_MouseLeftButtonDown opens.
                string url = "/sysOther/getSoftVersion";
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                keyValuePairs.Add("soft", "dubPC");
                SysVersion version = Newtonsoft.Json.JsonConvert.DeserializeObject<SysVersion>(api.ApiUtil.get(url, keyValuePairs));
                if (version == null)
                {
                    MsgTBlock.Text = "未返回数据，一般由版本或本机时间引起，点击查看解决办法";
                    MsgTBlock.DataContext = App.getMyWebsite() + "/wfhsj.html";
                    return;
                }
                
                // The local version is whatever follows the fixed title prefix, and it is compared
                // as an exact string. A title ending in 2.1 checked against a server version of
                // "2.1.0" therefore counts as outdated, and the up-to-date branch sets no link.
                string version2 = Title.Replace("好易迅配音专家V", "");
                if (version2.Equals(version.version))
                {
                    MsgTBlock.Text = "软件当前版本" + version2 + "，最新版本" + version2 + "，已经是最新版";
                }
                else
                {
                    MsgTBlock.Text = "软件当前版本" + version2 + "，最新版本" + version.version + "，点击下载安装最新版";
                    MsgTBlock.DataContext = version.url;
                }
            }
            catch
            {
            }
        }
        private void DazzleWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Each tab hosts a Frame that navigates to its page by relative URI after the window
            // has loaded. The saved index then selects the tab.
            yyhcFrame.Navigate(new Uri("pages/DubPage.xaml", UriKind.Relative));
            plhcFrame.Navigate(new Uri("pages/BatchPage.xaml", UriKind.Relative));
            zrpyFrame.Navigate(new Uri("pages/RealPersonPage.xaml", UriKind.Relative));
            mixFrame.Navigate(new Uri("pages/MixPage.xaml", UriKind.Relative));
            videoDubFrame.Navigate(new Uri("pages/VideoPage.xaml", UriKind.Relative));
            worksFrame.Navigate(new Uri("pages/WorksPage.xaml", UriKind.Relative));
            toolFrame.Navigate(new Uri("pages/DubToolPage.xaml", UriKind.Relative));
            helpFrame.Navigate(new Uri("pages/HelpPage.xaml", UriKind.Relative));
            TabControl(Properties.Settings.Default.SelectedIndex);
            ShowVersion();
            // Messages sent with the "vipChanged" token make vipChanged rerun the registration
            // check.
            sing_broadcast.Messenger.Default.Register<int>(1, vipChanged, "vipChanged");

        }

        private void vipChanged(int obj)
        {
            try
            {
                Verification();

            }
            catch
            {

            }
        }

        /// <summary>
        /// 选择tab
        /// </summary>
        /// <param name="index"></param>
        public void TabControl(int index)
        {
            try
            {
                // Any exception from the selection is swallowed, so a saved index that cannot be
                // applied does not stop the window from loading.
                MyTabControl.SelectedIndex = index;
            }
            catch (Exception ex)
            {

            }
        }

        private void DazzleWindow_Closing(object sender, CancelEventArgs e)
        {
            sing_broadcast.Messenger.Default.Send(1, "MainWindowClosed");
        }

        private void DazzleWindow_Closed(object sender, EventArgs e)
        {
            // Saves the current tab, which the next start restores through TabControl. Save also
            // writes any setting changed since the last save, including the tier that Verification
            // set without saving.
            Properties.Settings.Default.SelectedIndex = MyTabControl.SelectedIndex;
            Properties.Settings.Default.Save();
        }

        private void registerBtn_Click(object sender, RoutedEventArgs e)
        {
            RegisterWindow dlg = new RegisterWindow();
            dlg.Owner = this;
            dlg.ShowDialog();
            // The dialog is modal, so these settings are read only after it closes and show what
            // it stored.
            if (Properties.Settings.Default.isRegistered)
            {
                reTB.Text = "已注册(" + Properties.Settings.Default.Version + ")";
            }
            else
            {
                reTB.Text = "注册/登录";
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private void maxBtn_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void skinBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void msgBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void settingBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设置一些插件或者字体
        /// </summary>
        private void SetUpPlug()
        {
            // A major version below 6 means a Windows release before Vista. Only in that case does
            // the component download run, on a thread-pool thread through the delegate's
            // BeginInvoke, reporting progress through showMsg.
            if (System.Environment.OSVersion.Version.Major < 6)
            {
                new Action(() =>
                {
                    DownLoadFFmpeg();
                    showMsg("XP系统初始化完成");
                }).BeginInvoke(null, null);
            }
            else
            {

            }
        }
        /// <summary>
        /// 下载ffmppeg
        /// </summary>
        void DownLoadFFmpeg()
        {
            try
            {
                showMsg("XP系统加载额外组件...");
                string folder = System.Environment.CurrentDirectory;
                // The archive is downloaded only when bin/bin.zip is absent, and unzipped only
                // when HttpDownload reports success. The completion message appears whenever
                // nothing throws, including when the archive already existed.
                string url = Properties.Settings.Default.FilesUrl + "/%E8%BD%AF%E4%BB%B6/bin.zip";
                string fileUrl = folder + "/bin/bin.zip";
                if (!File.Exists(fileUrl))
                {
                    if (OperateHttpWeb.HttpDownload(url, fileUrl))
                    {
                        ZipHelper zip = new ZipHelper();
                        zip.UnZip(fileUrl, folder+ "/bin/");
                    }
                }
                showMsg("加载组件完成");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 用 msc.dlll 替换 msc.dll
        /// </summary>
        void MoveDLL()
        {
            try
            {
                // Puts msc.dlll in place as msc.dll and keeps the old file as msc.dllold. If
                // msc.dll is missing or msc.dllold already exists, the first Move throws, the
                // exception is swallowed and no file changes.
                string url = System.Environment.CurrentDirectory + "/" + "msc.dlll";
                if (File.Exists(url))
                {
                    File.Move("msc.dll","msc.dllold");
                    File.Move("msc.dlll", "msc.dll");
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// 验证注册码
        /// </summary>
        void Verification()
        {
            // Without a stored code the tier becomes free and unregistered. That state is not
            // saved here; the Closed handler's Save writes it.
            if (!string.IsNullOrEmpty(elteNia.Properties.Settings.Default.RegisterCode))
            {
                new Action(() =>
                {
                    // Runs on a thread-pool thread and searches the reply for substrings. A reply
                    // containing "success" counts as registered. The tier is then 高级版 if that word
                    // is present, otherwise 标准版 if present, otherwise 免费版; this order means a
                    // reply containing both words gets 高级版.
                    string msg = OperateHttpWeb.Verification();
                    if (msg.IndexOf("success") > -1)
                    {
                        string str = "免费版";
                        if (msg.IndexOf("高级版") > -1)
                        {
                            str = "高级版";
                        }
                        else if (msg.IndexOf("标准版") > -1)
                        {
                            str = "标准版";
                        }
                        // The label is updated through the Dispatcher because this code runs off
                        // the UI thread. A failed check changes the settings but not the label.
                        this.Dispatcher.BeginInvoke(new Action(()=> {
                            reTB.Text = "已注册(" + str + ")";
                        }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
                        Properties.Settings.Default.Version = str;
                        Properties.Settings.Default.isRegistered = true;
                    }
                    else
                    {
                        Properties.Settings.Default.Version = "免费版";
                        Properties.Settings.Default.isRegistered = false;
                    }
                    Properties.Settings.Default.Save();
                    // The reply is serialized to a JSON string and sent to the login log with the
                    // s2t argument.
                    string im = Newtonsoft.Json.JsonConvert.SerializeObject(msg);
                    AlibabaLog.PutData(AlibabaLog.Login, im, "s2t");
                }).BeginInvoke(null, null);
            }
            else
            {
                Properties.Settings.Default.Version = "免费版";
                Properties.Settings.Default.isRegistered = false;
            }
        }

        private void showMsg(string msg)
        {
            // Marshals the update to the UI thread at SystemIdle priority, so background threads
            // can call this method. The text appears once the dispatcher has no higher-priority
            // work.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MsgTBlock.Text = msg;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void InitDb()
        {
            try
            {
                // On first run the bundled base.db is copied to mydb.db, and an existing mydb.db
                // is never overwritten. If base.db is missing, the copy throws and the empty catch
                // ends the method.
                string str = "db\\mydb.db";
                if (!File.Exists(str))
                {
                    System.IO.File.Copy("db\\base.db", str);
                }

                SqLiteHelper sqLiteHelper = SqLiteFactory.GetInstance();
                string[] col = new string[] { "id", "voice_name", "speed", "volume", "pitch", "rdn", "ptext" };
                string[] where1 = new string[] { "voice_name" };
                string[] ope1 = new string[] { "=" };
                string[] val1 = new string[] { "'base_xiaoyan'" };
                // Reads cache_table rows whose voice_name is base_xiaoyan, with the value carrying
                // its own quotes, and writes each column to the console. The reader is disposed
                // after the loop.
                using (var table = sqLiteHelper.ReadTable("cache_table", col, where1, ope1, val1))
                while (table.Read())
                {
                    Console.WriteLine(table.GetString(table.GetOrdinal("id"))??"");
                    Console.WriteLine(table.GetString(table.GetOrdinal("voice_name"))??"");
                    Console.WriteLine(table.GetInt32(table.GetOrdinal("speed")));
                    Console.WriteLine(table.GetInt32(table.GetOrdinal("volume")));
                    Console.WriteLine(table.GetInt32(table.GetOrdinal("pitch")));
                    Console.WriteLine(table.GetInt32(table.GetOrdinal("rdn")));
                    Console.WriteLine(table.GetString(table.GetOrdinal("ptext")));
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void MsgTBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Marking the event handled stops it from routing further. If DataContext is null,
                // ToString throws and the catch ends the handler. Only an absolute http or https
                // address reaches Process.Start, which opens it with the shell's default handler.
                e.Handled = true;
                string link = MsgTBlock.DataContext.ToString();
                Uri uri;
                if (!string.IsNullOrWhiteSpace(link)
                    && Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(uri.AbsoluteUri);
                }
            }
            catch
            {
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
    }

    
}
