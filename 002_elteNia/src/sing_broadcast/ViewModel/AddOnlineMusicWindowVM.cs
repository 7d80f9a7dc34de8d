using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using elteNia.api;
using sing_broadcast.Model;
using sing_broadcast.Pages;

namespace sing_broadcast.ViewModel
{
    /// <summary>
    /// Drives AddOnlineMusicWindow: Enter in searchText searches the online music service (all
    /// songs when the window opens), selecting a row previews it on player 2, a double-click
    /// chooses it (DialogResult true; the window takes dg1.SelectedItem when it closes).
    /// </summary>
    public class AddOnlineMusicWindowVM
    {
        private AddOnlineMusicWindow window;
        private int total;

        public AddOnlineMusicWindowVM(AddOnlineMusicWindow window)
        {
            this.window = window;
            window.Loaded += (s, e) => Search();
            window.searchText.KeyDown += SearchText_KeyDown;
            window.dg1.SelectionChanged += Dg1_SelectionChanged;
            window.dg1.MouseDoubleClick += Dg1_MouseDoubleClick;
        }

        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
            }
        }

        /// <summary>
        /// GET /music/search?keywords=..&amp;pageNum=1 answers {"total":N,"list":[{"Id","Name","Url"}]}.
        /// </summary>
        private void Search()
        {
            try
            {
                Dictionary<string, string> query = new Dictionary<string, string>();
                query.Add("keywords", window.searchText.Text.Trim());
                query.Add("pageNum", "1");
                JObject result = JObject.Parse(ApiUtil.get("/music/search", query));
                total = (int)result["total"];
                window.dg1.ItemsSource = result["list"].ToObject<List<MusicInfoModel>>();
                window.ChangeHeader1Content(total, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("搜索失败：" + ex.Message);
            }
        }

        /// <summary>
        /// The preview downloads into OnlineMusic\&lt;Id&gt;&lt;Name&gt;, the file DubPage and BatchPage
        /// take after the choice.
        /// </summary>
        private void Dg1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            window.ChangeHeader1Content(total, window.dg1.SelectedItems.Count);
            MusicInfoModel music = window.dg1.SelectedItem as MusicInfoModel;
            if (music != null)
            {
                CMediaPlayer.GetInstance(2).PlayRemote(music.Url, music.Id + music.Name);
            }
        }

        private void Dg1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (window.dg1.SelectedItem is MusicInfoModel)
            {
                window.DialogResult = true;
            }
        }
    }
}
