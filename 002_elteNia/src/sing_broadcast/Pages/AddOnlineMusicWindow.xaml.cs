/*
 * The window's data context is a view model that is handed the window itself. On closing, the
 * window stops player index 2 and records the grid's selected row, or null if that row is not a
 * MusicInfoModel.
 */
using System.Windows;
using System.Windows.Controls;
using sing_broadcast.Model;

namespace sing_broadcast.Pages
{
    public partial class AddOnlineMusicWindow : Window
    {
        public MusicInfoModel SelectedMusicInfoModel { get; set; }

        public AddOnlineMusicWindow()
        {
            InitializeComponent();
            this.DataContext = new ViewModel.AddOnlineMusicWindowVM(this);
        }

        /// <summary>
        /// 下载或者选中了，数量的一个变化！
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="selectedCount"></param>
        public void ChangeHeader1Content(int totalCount, int selectedCount)
        {
            // Example: totalCount 12 and selectedCount 3 set the second column's header to
            // 歌曲【共12首，已选3首】.
            dg1.Columns[1].Header = string.Format("歌曲【共{0}首，已选{1}首】", totalCount, selectedCount);
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Any error from stopping playback or reading the selection is swallowed, so the
                // close still goes ahead.
                CMediaPlayer.GetInstance(2).Stop();
                SelectedMusicInfoModel = this.dg1.SelectedItem as MusicInfoModel;
            }
            catch
            {
            }
        }
    }
}
