/*
 * A WPF window that plays audio samples. Clicking a sample button finds the id paired with the
 * button's text in App.fyr. If the mp3 for that id is not already in the local audition folder, it
 * is downloaded there first. It is then played through one MediaPlayer that is created on first
 * use and shared by later clicks. Closing the window stops and releases that player, and two other
 * handlers open a page on the site given by App.getMyWebsite.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using elteNia.Properties;

namespace elteNia.windows
{
    /// <summary>
    /// AuditionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditionWindow : System.Windows.Window
    {
        public AuditionWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 鼠标移入按钮效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Button).BorderBrush = System.Windows.Media.Brushes.Red;
            (sender as System.Windows.Controls.Button).BorderThickness = new System.Windows.Thickness(2);
            (sender as System.Windows.Controls.Button).Opacity = 0.5;
        }
        /// <summary>
        /// Undoes the hover effect of Button_MouseEnter: no border brush, zero thickness and full
        /// opacity.
        /// </summary>
        private void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Button).BorderBrush = null;
            (sender as System.Windows.Controls.Button).BorderThickness = new System.Windows.Thickness(0);
            (sender as System.Windows.Controls.Button).Opacity = 1;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/shiting.html");
            }
            catch (Exception e1)
            {
                MessageBox.Show("打开失败,您可手动复制网址在浏览器中打开");
            }
        }

        /// <summary>
        /// Opening a new file on this player replaces whatever is playing. Window_Closing sets it
        /// back to null, so the next click builds a fresh player.
        /// </summary>
        private System.Windows.Media.MediaPlayer mediaPlayer;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String content = (sender as System.Windows.Controls.Button).Content.ToString();
                // If no name matches, id is empty, so the local path becomes "audition//.mp3".
                String id = getIdByName(content);

                if (mediaPlayer == null)
                {
                    mediaPlayer = new System.Windows.Media.MediaPlayer();
                }
                string audioPath = "audition//" + id + ".mp3";
                // The download runs only when the file is absent, so later clicks play the local
                // copy. DownloadFile is synchronous, and any failure lands in the catch below.
                if (!System.IO.File.Exists(audioPath))
                {
                    downLoadMediaFile(Settings.Default.AudioSamplesUrl + "/%E8%AF%95%E5%90%AC/" + id + ".mp3", audioPath);
                }
                mediaPlayer.Open(new Uri(audioPath, UriKind.RelativeOrAbsolute));
                mediaPlayer.Play();
            }
            catch (Exception e1)
            {
                MessageBox.Show("试听失败！" + e1.Message);
            }
        }

        /// <summary>
        /// 根据名称取编号
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private String getIdByName(String content)
        {
            String result = String.Empty;
            // App.fyr is a two-column 2D array whose Length counts every cell, so Length / 2 is
            // the row count. For example, 10 rows give a Length of 20 and i runs 0..9. Column 1
            // holds names and column 0 holds ids, and the first match wins.
            for (int i = 0; i < App.fyr.Length / 2; i++)
            {
                String name = App.fyr[i, 1];
                if (content.Equals(name))
                {
                    result = App.fyr[i, 0];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 下载资源文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        private static void downLoadMediaFile(string url, string name)
        {
            // The using block disposes the WebClient even when DownloadFile throws. The exception
            // still reaches Button_Click's catch.
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                webClient.DownloadFile(new Uri(url), name);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The player is stopped before it is closed. It is set to null so that no later click
            // reuses the released player.
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Close();
                mediaPlayer = null;
            }
        }

        /// <summary>
        /// Opens the same page as TextBlock_MouseLeftButtonDown, with the same failure message.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/shiting.html");
            }
            catch (Exception e1)
            {
                MessageBox.Show("打开失败,您可手动复制网址在浏览器中打开");
            }
        }
    }
}
