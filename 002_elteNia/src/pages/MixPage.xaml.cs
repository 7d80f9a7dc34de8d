using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using elteNia.business;
using elteNia.model;
using elteNia.util;
using sing_broadcast;
using sing_broadcast.Model;

namespace elteNia.pages
{
    /// <summary>
    /// 混音: WorksPage's 重新编辑 leaves a work as JSON in PageLoadParameter.WorksPageParameter and
    /// switches here. The work's audio is mixed again with the chosen background into out.wav in
    /// the current directory, which can then be played and saved.
    /// </summary>
    public partial class MixPage : Page
    {
        private Works works;
        private MediaPlayer mediaPlayer;

        public MixPage()
        {
            InitializeComponent();
            for (int i = 0; i < App.bgType.Length / 2; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = App.bgType[i, 0];
                item.DataContext = App.bgType[i, 1];
                comboBoxBgType.Items.Add(item);
            }
            comboBoxBgType.SelectedIndex = 0;
        }

        /// <summary>
        /// Loaded fires each time the tab is shown. Only a JSON work is taken (and cleared); a
        /// type-filter name is left for WorksPage.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            string json = PageLoadParameter.WorksPageParameter;
            if (json == null || !json.StartsWith("{"))
            {
                return;
            }
            PageLoadParameter.WorksPageParameter = null;
            works = JsonConvert.DeserializeObject<Works>(json);
            worksTB.Text = works.Title;
            sliderBgYinliang.Value = works.BgVolume1;
            sliderBgYinliang2.Value = works.BgVolume2;
            // The work's own catalogue music is preselected; the type is chosen first because it
            // fills the music list.
            for (int i = 0; i < App.bg.Length / 3; i++)
            {
                if (App.bg[i, 2].Equals(works.Bg_music))
                {
                    Select(comboBoxBgType, App.bg[i, 1]);
                    Select(comboBoxBg, App.bg[i, 2]);
                }
            }
            mixBtn.IsEnabled = true;
            playBtn.IsEnabled = false;
            exportBtn.IsEnabled = false;
        }

        private static void Select(ComboBox box, string value)
        {
            foreach (ComboBoxItem item in box.Items)
            {
                if (value.Equals(item.DataContext))
                {
                    box.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Fills the music list as DubPage does: catalogue rows of App.bg, the files in other\ for
        /// 自定义, a searched song for 在线音乐, nothing for 无背景音.
        /// </summary>
        private void comboBoxBgType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string type = (string)((ComboBoxItem)comboBoxBgType.SelectedItem).DataContext;
            comboBoxBg.Items.Clear();
            if ("zdy".Equals(type))
            {
                foreach (string file in Directory.GetFiles(Environment.CurrentDirectory + "\\other"))
                {
                    AddBg(Path.GetFileName(file), file);
                }
            }
            else if ("online".Equals(type))
            {
                var window = new sing_broadcast.Pages.AddOnlineMusicWindow();
                if (window.ShowDialog() == true)
                {
                    MusicInfoModel music = window.SelectedMusicInfoModel;
                    AddBg(music.Name, CMediaPlayer.GetInstance(0).MusicDownload(music.Url, music.Id + music.Name));
                }
            }
            else
            {
                for (int i = 0; i < App.bg.Length / 3; i++)
                {
                    if (App.bg[i, 1].Equals(type))
                    {
                        AddBg(App.bg[i, 0], App.bg[i, 2]);
                    }
                }
            }
            comboBoxBg.SelectedIndex = 0;
        }

        private void AddBg(string name, string file)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = name;
            item.DataContext = file;
            comboBoxBg.Items.Add(item);
        }

        /// <summary>
        /// A 机器合成 work is re-mixed from its voice parts (works.detail, as DubPage.doDub stored
        /// them), not from its mixed file; a 真人配音 work is one part, temp\&lt;id&gt;.mp3, which
        /// WorksPage downloaded before switching here. Mixing runs off the UI thread, like DubPage's.
        /// </summary>
        private void mixBtn_Click(object sender, RoutedEventArgs e)
        {
            List<Part> parts = "真人配音".Equals(works.Type)
                ? new List<Part>() { new Part() { FileName = "temp\\" + works.FileName + ".mp3" } }
                : JsonConvert.DeserializeObject<List<Part>>(works.Detail);
            MixProperties voice = new MixProperties();
            voice.FileName = "tts_sample.wav";
            voice.Volume = 100;
            ComboBoxItem bg = comboBoxBg.SelectedItem as ComboBoxItem;
            bool noBackground = bg == null;
            MixProperties background = new MixProperties();
            background.FileName = noBackground ? null : bg.DataContext.ToString();
            background.Volume = (int)sliderBgYinliang.Value;
            background.Volume2 = (int)sliderBgYinliang2.Value;
            // The player lets go of out.wav before it is written again.
            if (mediaPlayer != null)
            {
                mediaPlayer.Close();
                mediaPlayer = null;
            }
            playBtn.Content = "播放";
            mixBtn.IsEnabled = false;
            playBtn.IsEnabled = false;
            exportBtn.IsEnabled = false;
            msgLabel.Content = "正在混音...";
            new Action(() =>
            {
                bool ok = true;
                string msg = "混音完成。";
                try
                {
                    MixSoundAndBackground mixer = new MixSoundAndBackground(voice, background);
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        mixer.doMix(parts, noBackground);
                    }
                    else
                    {
                        mixer.doMix4XP(parts, noBackground);
                    }
                }
                catch (Exception ex)
                {
                    ok = false;
                    msg = ex.Message;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    msgLabel.Content = msg;
                    mixBtn.IsEnabled = true;
                    playBtn.IsEnabled = ok;
                    exportBtn.IsEnabled = ok;
                }));
            }).BeginInvoke(null, null);
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            if (mediaPlayer == null)
            {
                mediaPlayer = new MediaPlayer();
                mediaPlayer.Open(new Uri(Environment.CurrentDirectory + "\\out.wav", UriKind.RelativeOrAbsolute));
                mediaPlayer.MediaEnded += (s, a) =>
                {
                    ((MediaPlayer)s).Stop();
                    playBtn.Content = "播放";
                };
            }
            if ("停止".Equals(playBtn.Content))
            {
                mediaPlayer.Stop();
                playBtn.Content = "播放";
                return;
            }
            mediaPlayer.Play();
            playBtn.Content = "停止";
        }

        /// <summary>
        /// The save dialog may change the current directory, which is put back at once.
        /// </summary>
        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string dir = Environment.CurrentDirectory;
                string file = FileDialogUtil.SelectSaveFile("", "wav文件|*.wav");
                Environment.CurrentDirectory = dir;
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }
                File.Copy(dir + "\\out.wav", file, true);
                MessageBox.Show("导出完成");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
