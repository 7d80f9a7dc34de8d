/*
 * Lets the user preview background music: each button's label is looked up in the shared App.bg
 * table, and the matching path is played through one MediaPlayer that the window keeps. That
 * player is created on the first click and reused after that. Closing the window stops and
 * releases it. The mouse enter and leave handlers only change a button's look while the pointer is
 * over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using elteNia.util;

namespace elteNia.windows
{
    /// <summary>
    /// Interaction logic for BgMusicWindow.xaml
    /// </summary>
    public partial class BgMusicWindow : Window
    {
        /// <summary>
        /// Null until the first preview and again after the window closes. While the window is
        /// open, every click goes through this single player.
        /// </summary>
        private System.Windows.Media.MediaPlayer mediaPlayer;
        public BgMusicWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's text is the lookup key. If sender is not a Button, the cast gives
                // null and the resulting exception ends up in the message box below.
                String name = (sender as Button).Content.ToString();
                string path = getPathByName(name);
                if (mediaPlayer == null)
                {
                    mediaPlayer = new MediaPlayer();
                }
                // Open replaces whatever was loaded before, so clicking a second button switches
                // tracks instead of layering them.
                mediaPlayer.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show("试听失败！" + ex.Message);
            }
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Button).BorderBrush = null;
            (sender as Button).BorderThickness = new Thickness(0);
            (sender as Button).Opacity = 1;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).BorderBrush = Brushes.Red;
            (sender as Button).BorderThickness = new Thickness(2);
            (sender as Button).Opacity = 0.5;
        }

        /// <summary>
        /// Scans App.bg row by row, comparing column 0 with the label and taking column 2 from the
        /// first match. If no row matches, it returns String.Empty.
        /// </summary>
        private String getPathByName(String content)
        {
            String path = String.Empty;
            for (int i = 0; i < App.bg.GetLength(0); i++)
            {
                String name = App.bg[i, 0];
                if (content.Equals(name))
                {
                    path = App.bg[i, 2];
                    break;
                }
            }
            return path;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The null check makes closing a no-op when nothing was ever previewed.
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Close();
                mediaPlayer = null;
            }
        }
    }
}
