/*
 * Serves as a launcher page for audio tools. Two buttons start external executables by file name.
 * The others put a new tool page, mostly from HaoYiXunAudioDLL and once the local BatchPage, into
 * the toolFrame of the hosting MainWindow, replacing whatever tool was shown there. Mouse enter
 * and leave handlers highlight the matching section label from the button's Tag.
 */
using HaoYiXunAudioDLL;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using elteNia.api;

namespace elteNia.pages
{
    /// <summary>
    /// DubToolPage.xaml 的交互逻辑
    /// </summary>
    public partial class DubToolPage : System.Windows.Controls.Page
    {
        public DubToolPage()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Started by bare file name, so the program must be found from the working directory
            // or the search path.
            System.Diagnostics.Process.Start("AudioClip.exe");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("SevenConverter.exe");
            
        }
        /// <summary>
        /// 音频转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {            
            // The page must be hosted in a MainWindow, since toolFrame is read from it; a
            // different host makes win null.
            var win = Window.GetWindow(this) as MainWindow;
            // QualityChange gets the frame itself, unlike the other tool pages, which are built
            // with no arguments.
            var qc = new HaoYiXunAudioDLL.QualityChange(win.toolFrame);
            // Each click builds a new instance, so earlier state in the frame's tool page is
            // dropped.
            win.toolFrame.Content = qc;
        }
        /// <summary>
        /// ai人声分离
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            var ai = new HaoYiXunAudioDLL.AccompanimentSeparate();
            win.toolFrame.Content = ai;
        }
        /// <summary>
        /// 音频转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            // Builds the same QualityChange page as Button_Click_2.
            var qc = new HaoYiXunAudioDLL.QualityChange(win.toolFrame);
            win.toolFrame.Content = qc;
        }
        /// <summary>
        /// 音频剪辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            var cp = new HaoYiXunAudioDLL.CropPage();
            win.toolFrame.Content = cp;
        }
        /// <summary>
        /// 音频合成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            var mp = new HaoYiXunAudioDLL.MergePage();
            win.toolFrame.Content = mp;
        }
        /// <summary>
        /// 声道变换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            var vcp = new HaoYiXunAudioDLL.VoiceChangePage();
            win.toolFrame.Content = vcp;
        }
        /// <summary>
        /// 音频降噪
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            HaoYiXunAudioDLL.NoiseReductionPage nrp = new HaoYiXunAudioDLL.NoiseReductionPage();
            win.toolFrame.Content = nrp;
        }
        /// <summary>
        /// 音频转视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            HaoYiXunAudioDLL.ToVideoPage tvp = new HaoYiXunAudioDLL.ToVideoPage();
            win.toolFrame.Content = tvp;
        }
        /// <summary>
        /// 音量调节
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            HaoYiXunAudioDLL.VolumeChangePage vcp = new HaoYiXunAudioDLL.VolumeChangePage();
            win.toolFrame.Content = vcp;
        }
        /// <summary>
        /// 批量转换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            var batchPage = new BatchPage();
            // BatchPage comes from this project, not from the audio DLL.
            win.toolFrame.Content = batchPage;
        }

        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Tag chooses the label: "剪辑工具" darkens oneTb and "转换工具" darkens twoTb; a missing
                // Tag throws and is ignored.
                string str = (sender as System.Windows.Controls.Button).Tag.ToString();
                if("剪辑工具".Equals(str))
                {
                    oneTb.Foreground = System.Windows.Media.Brushes.Black;
                }
                else if("转换工具".Equals(str))
                {
                    twoTb.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
            catch  { }
        }

        private void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Resets both labels whichever button was left.
            oneTb.Foreground = System.Windows.Media.Brushes.Gray;
            twoTb.Foreground = System.Windows.Media.Brushes.Gray;
        }
        /// <summary>
        /// 远程变声
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this) as MainWindow;
            // Opens the same VoiceChangePage as Button_Click_7.
            var vcp = new HaoYiXunAudioDLL.VoiceChangePage();
            win.toolFrame.Content = vcp;
        }
    }
}
