/*
 * Lists saved audio works from the local SQLite works table in a data grid, filtered by a type
 * combo box, and acts on the selected row. Most button handlers take the selected Works, falling
 * back to the first row, then branch on its Type. Machine-synthesized works use the local file
 * named by FileName, while human-dubbed works are only usable once Status says finished and are
 * fetched from OssKey into a temp folder cache. Search rebuilds _li, the collection bound to the
 * grid, and reports any unfinished human-dubbed work; openTimer then polls the server every 60
 * seconds, writing results to both the objects and the database until the page unloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using elteNia.Properties;
using elteNia.windows;
using elteNia.util;
using elteNia.sqlLite;
using NAudio.Lame;
using NAudio.Wave;
using elteNia.api;
using Newtonsoft.Json;
using elteNia.model;

namespace elteNia.pages
{
    /// <summary>
    /// WorksPage.xaml 的交互逻辑
    /// </summary>
    public partial class WorksPage : Page
	{
        /// <summary>
        /// Collection bound to dataGrid; Search replaces it wholesale, while DelBtn_Click and
        /// ClearBtn_Click remove items from it in place.
        /// </summary>
        private ObservableCollection<Works> _li;

        private bool isFirst = true;

        /// <summary>
        /// Single polling timer; openTimer stops any earlier one before creating a new one, and
        /// Page_Unloaded stops it.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Snapshot of unfinished works taken by openTimer; every tick polls each item in it, and
        /// items are not removed when they finish.
        /// </summary>
        private List<Works> newLi;

        public WorksPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the type filter and applies a type name handed over through
        /// PageLoadParameter.WorksPageParameter if it matches an item. It then loads the grid and
        /// starts polling if needed.
        /// </summary>
        private void Init()
        {
            List<ComboBoxItem> comboBoxItems = new List<ComboBoxItem>();
            ComboBoxItem c1 = new ComboBoxItem();
            c1.Content = "--全部--";
            comboBoxItems.Add(c1);

            ComboBoxItem c2 = new ComboBoxItem();
            c2.Content = "机器合成";
            comboBoxItems.Add(c2);

            ComboBoxItem c3 = new ComboBoxItem();
            c3.Content = "真人配音";
            comboBoxItems.Add(c3);

            this.TypeComboBox.ItemsSource = comboBoxItems;
            this.TypeComboBox.SelectedItem = c1;
            foreach (ComboBoxItem i in comboBoxItems)
            {
                // A matching handover value selects that filter and is cleared, so a later load
                // falls back to the default; a value that matches none, such as the JSON written
                // by ChangeBgMusicBtn_Click, is left in place.
                if (i.Content.ToString().Equals(PageLoadParameter.WorksPageParameter))
                {
                    TypeComboBox.SelectedItem = i;
                    PageLoadParameter.WorksPageParameter = null;
                }
            }

            bool isHaveNew = false;
            Search(out isHaveNew);
            if (isHaveNew)
            {
                openTimer();
            }

        }

        /// <summary>
        /// Opens the selected work with the program the shell associates with the file; a work
        /// whose Type is neither known value does nothing.
        /// </summary>
        private void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    // With nothing selected, the first row is selected and used; on an empty grid
                    // SelectedItem stays null and the message below is shown.
                    dataGrid.SelectedIndex = 0;
                    select = (Works)dataGrid.SelectedItem;
                }
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                if ("机器合成".Equals(select.Type))
                {
                    Process.Start(select.FileName);
                    return;
                }
                else if ("真人配音".Equals(select.Type))
                {
                    if ("完成".Equals(select.Status))
                    {
                        // Human-dubbed audio is cached as temp\<FileName>.mp3 relative to the
                        // current directory and downloaded from OssKey only when that file is
                        // missing, so later plays reuse it.
                        String path = "temp\\" + select.FileName + ".mp3";
                        if (!File.Exists(path))
                        {
                            OperateHttpWeb.HttpDownload(select.OssKey, path);
                        }
                        Process.Start(path);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("配音制作中,尚未完成。");
                    }
                    return;
                }

                

            }
            catch (Exception ex)
            {
                // Download or launch failures are shown to the user rather than rethrown.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies a shareable link to the selected work to the clipboard, but only after the server
        /// confirms a paid membership.
        /// </summary>
        private void ToPhoneBtn_Click(object sender, RoutedEventArgs e)
        {

            try
            {

                if (!Settings.Default.isRegistered)
                {
                    System.Windows.MessageBox.Show("未注册");
                    return;
                }

                // The server reply must contain success; its text also decides which version name
                // is stored in Settings, checked in the order shown, so a reply naming both paid
                // versions records 标准版.
                if (Settings.Default.isRegistered)
                {
                    String res = OperateHttpWeb.Verification();
                    if (res.IndexOf("success") == -1)
                    {
                        System.Windows.MessageBox.Show("您已经退出登录，请重新注册/登录");
                        return;
                    }

                    if (res.Contains("标准版"))
                    {
                        Properties.Settings.Default.Version = "标准版";
                    }
                    else if (res.Contains("高级版"))
                    {
                        Properties.Settings.Default.Version = "高级版";
                    }
                    else if (res.Contains("游客"))
                    {
                        Properties.Settings.Default.Version = "免费版";
                    }
                    // Only the two paid versions go on; a guest or unrecognized reply opens the
                    // membership window and stops.
                    if (!res.Contains("标准版") && !res.Contains("高级版"))
                    {

                        System.Windows.MessageBox.Show("请先开通会员");
                        OpenVipWindow w1 = new OpenVipWindow();
                        w1.ShowDialog();
                        return;
                    }
                }

                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    dataGrid.SelectedIndex = 0;
                    select = (Works)dataGrid.SelectedItem;
                }
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                if ("机器合成".Equals(select.Type))
                {
                    // With the checks above, a machine work is shared only when the reply names
                    // 高级版 and not 标准版.
                    if ("标准版".Equals(Properties.Settings.Default.Version))
                    {
                        System.Windows.MessageBox.Show("标准版不能使用该功能");
                        return;
                    }


                    string ossKey = select.OssKey;
                    // A work without an OssKey is uploaded once: the WAV is encoded to an MP3
                    // beside it, skipped if that MP3 exists, then uploaded. The returned key is
                    // saved to the works row and the object, so later shares reuse it.
                    if(string.IsNullOrWhiteSpace(ossKey)){
                        // Example: out\a.wav becomes out\a.mp3; a name without .wav is unchanged,
                        // so the path equals the source, the existence check skips encoding and
                        // the source itself is uploaded.
                        String path = select.FileName.Replace(".wav", ".mp3");
                        if (!File.Exists(path))
                        {
                            using (AudioFileReader reader = new AudioFileReader(select.FileName))
                            {
                                // Configure the encoder with the source file's information
                                using (LameMP3FileWriter writer = new LameMP3FileWriter(path, reader.WaveFormat, LAMEPreset.ABR_128, null))
                                {
                                    // Use the copy function to do the encoding work. And we're done!
                                    reader.CopyTo(writer);
                                }
                            }
                        }
                        ossKey = uploadMixResultFile(path);
                        // The row is matched on id using FileName, because Search fills FileName
                        // from the id column; a null key is stored as an empty string.
                        SqLiteFactory.GetInstance().UpdateValues("works", new string[] { "oss_key" }, new string[] { ossKey??"" }, "id", select.FileName, "=");
                        select.OssKey = ossKey;
                    }
                    // Machine works are shared through the site's share page with the OSS key as
                    // the query string.
                    String url = App.getMyWebsite() + "/share.html?" + ossKey;
					Clipboard.SetText(url);

                    MessageBoxResult res = System.Windows.MessageBox.Show("音频连接已复制，是否查看连接？", "提示", MessageBoxButton.YesNo);
                    if (res == MessageBoxResult.Yes)
                    {
                        Process.Start(url);
                    }
                    return;
                }
                else if ("真人配音".Equals(select.Type))
                {
                    if ("完成".Equals(select.Status))
                    {
                        string ossKey = select.OssKey;
                        // For human-dubbed works OssKey is itself used as the address, the same
                        // value HttpDownload fetches elsewhere.
                        Clipboard.SetText(ossKey);
                        MessageBoxResult res = System.Windows.MessageBox.Show("音频连接已复制，是否查看连接？", "提示", MessageBoxButton.YesNo);
                        if (res == MessageBoxResult.Yes)
                        {
                            Process.Start(ossKey);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("配音制作中,尚未完成。");
                    }
                    return;
                }



            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copies only the selected work's text and, unlike the other buttons, does not fall back
        /// to the first row. Any error, such as a null Ptext rejected by Clipboard.SetText, is
        /// swallowed without a message.
        /// </summary>
        private void DetailBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }
                Clipboard.SetText(select.Ptext);
                System.Windows.MessageBox.Show("内容已复制到粘贴板");
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Looks up a display label in App.fyr, a two-column table: column 0 holds the stored voice
        /// name and column 1 the label. Length counts every cell, so Length / 2 is the row count;
        /// 10 rows give 20 / 2 = 10 iterations. An unknown name is returned unchanged, and a null
        /// one throws.
        /// </summary>
        private object getVoiceName(String voice_name)
        {
            for (int i = 0; i < App.fyr.Length / 2; i++)
            {
                if (voice_name.Equals(App.fyr[i, 0]))
                {
                    return App.fyr[i, 1];
                }
            }
            return voice_name;
        }

        /// <summary>
        /// App.bg has three columns, so Length / 3 is its row count; a stored value matching column
        /// 2 yields column 0. Otherwise the text after the last backslash is returned, or after the
        /// last slash only when there is no backslash. For example, music\a.mp3 gives a.mp3, and
        /// x/y\b.mp3 gives b.mp3.
        /// </summary>
        private object getBgMusic(string bg_music)
        {
            for (int i = 0; i < App.bg.Length / 3; i++)
            {
                if (bg_music.Equals(App.bg[i, 2]))
                {
                    return App.bg[i, 0];
                }
            }
            int pos = bg_music.LastIndexOf("\\");
            if (pos < 0)
            {
                pos = bg_music.LastIndexOf("/");
            }
            if (pos > -1)
            {
                return bg_music.Substring(pos + 1);
            }
            return bg_music;
        }


        /// <summary>
        /// Hands the selected work to tab 3 of the main window as JSON in
        /// PageLoadParameter.WorksPageParameter. It verifies login like ToPhoneBtn_Click but does
        /// not refresh the stored version, so the standard-version check uses whatever version was
        /// saved earlier.
        /// </summary>
        private void ChangeBgMusicBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Settings.Default.isRegistered)
                {
                    System.Windows.MessageBox.Show("未注册");
                    return;
                }
                if (Settings.Default.isRegistered)
                {
                    String res = OperateHttpWeb.Verification();
                    if (res.IndexOf("success") == -1)
                    {
                        System.Windows.MessageBox.Show("您已经退出登录，请重新注册/登录");
                        return;
                    }
                }

                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    dataGrid.SelectedIndex = 0;
                    select = (Works)dataGrid.SelectedItem;
                }
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                if ("机器合成".Equals(select.Type))
                {
                    if ("标准版".Equals(Properties.Settings.Default.Version))
                    {
                        System.Windows.MessageBox.Show("标准版不能使用该功能");
                        return;
                    }


                    MainWindow m = Window.GetWindow(this) as MainWindow;
                    PageLoadParameter.WorksPageParameter = JsonConvert.SerializeObject(select);
                    // If the page is not hosted in a MainWindow, m is null and the resulting
                    // exception is swallowed by the empty catch.
                    m.TabControl(3);
                    return;
                }
                else if ("真人配音".Equals(select.Type))
                {
                    if ("完成".Equals(select.Status))
                    {
                        // The MP3 is downloaded first so it exists at temp\<FileName>.mp3 before
                        // the tab switches.
                        String path = "temp\\" + select.FileName + ".mp3";
                        if (!File.Exists(path))
                        {
                            OperateHttpWeb.HttpDownload(select.OssKey, path);
                        }
                        MainWindow m = Window.GetWindow(this) as MainWindow;
                        PageLoadParameter.WorksPageParameter = JsonConvert.SerializeObject(select);
                        m.TabControl(3);
                        
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("配音制作中,尚未完成。");
                    }
                    return;
                }



            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Removes the confirmed row from the works table and from _li; files on disk are left
        /// alone.
        /// </summary>
        private void DelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    System.Windows.MessageBox.Show("请先选择要删除的列");
                    return;
                }

                MessageBoxResult mbr = System.Windows.MessageBox.Show("确认删除该条配音记录吗？", "确认", MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.No)
                {
                    return;
                }
                foreach (Works dubwork in _li)
                {
                    // The loop stops at the first match, which also keeps it from continuing to
                    // enumerate _li after Remove has changed it, which would throw.
                    if (dubwork.Equals(select))
                    {
                        // FileName is the row id; single quotes in it are doubled so the value
                        // stays one SQL string literal, e.g. it's becomes 'it''s'.
                        SqLiteFactory.GetInstance().DeleteValuesAND("works", new string[] { "id" }, new string[] { "'" + (select.FileName ?? "").Replace("'", "''") + "'" }, new string[] { "=" });
                        _li.Remove(select);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// isFirst is never set to false, so Init runs on every Loaded event. Each run rebuilds the
        /// filter, requeries, and restarts any polling that Page_Unloaded stopped.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                Init();
                isFirst = true;
            }
        }

        /// <summary>
        /// Loads at most the 100 newest works for the selected filter into a new collection and
        /// binds it; LIMIT 0,100 skips no rows. isHaveNew is true when any loaded human-dubbed work
        /// is not finished.
        /// </summary>
        private void Search(out bool isHaveNew)
        {
            isHaveNew = false;
            try
            {
                // Throws if no filter item is selected yet; the catch below then leaves isHaveNew
                // false and the grid unchanged.
                String type = (TypeComboBox.SelectedItem as ComboBoxItem).Content.ToString();

                SQLiteDataReader reader = null;

                string[] fields = new string[] { "id",
                                        "title",
                                        "type",
                                        "create_time",
                                        "status",
                                        "oss_key",
                                        "voice_name",
                                        "speed",
                                        "volume",
                                        "pitch",
                                        "rdn",
                                        "ptext",
                                        "bg_music",
                                        "detail",
                                        "bg_volume1",
                                        "bg_volume2",
                                        };
                // --全部-- matches every row whose type is not dub; other filters match the item
                // text exactly, which is always one of the fixed combo strings.
                if ("--全部--".Equals(type))
                {
                    String[] _wheres = new string[] { "type" };
                    String[] _wheres_compares = new string[] { "!=" };
                    String[] _wheres_value = new string[] { "'dub'" };

                    reader = SqLiteFactory.GetInstance().ReadTable("works", fields, _wheres, _wheres_compares, _wheres_value, "order by create_time desc limit 0,100");
                }
                else
                {
                    String[] _wheres = new string[] { "type" };
                    String[] _wheres_compares = new string[] { "=" };
                    String[] _wheres_value = new string[] { "'" + type + "'" };
                    reader = SqLiteFactory.GetInstance().ReadTable("works", fields, _wheres, _wheres_compares, _wheres_value, "order by create_time desc limit 0,100");
                }
                ObservableCollection<Works> li = new ObservableCollection<Works>();
                // A NULL in any column read below makes GetString or GetInt32 throw. The catch
                // then skips binding, and the grid and _li keep their earlier items.
                using (reader)
                while (reader.Read())
                {
                    //列出每个条目的相关信息
                    string fileName = reader.GetString(reader.GetOrdinal("id"));//音频文件名
                    string title = reader.GetString(reader.GetOrdinal("title"));
                    // From here on, type holds each row's own type; the filter value is no longer
                    // needed.
                    type = reader.GetString(reader.GetOrdinal("type"));
                    string create_time = reader.GetString(reader.GetOrdinal("create_time"));
                    string status = reader.GetString(reader.GetOrdinal("status"));
                    string oss_key = reader.GetString(reader.GetOrdinal("oss_key"));

                    Works works = new Works();
                    works.FileName = fileName;
                    works.Title = title;
                    works.Type = type;
                    works.Create_time = create_time;
                    works.Status = status;

                    // isHaveNew is set while rows are still being read, so a later failing row can
                    // leave it true while _li keeps its earlier items.
                    if (!"完成".Equals(status) && "真人配音".Equals(type))
                    {
                        isHaveNew = true;
                    }
                    works.OssKey = oss_key;

                    works.Voice_name = reader.GetString(reader.GetOrdinal("voice_name"));
                    works.Volume = reader.GetInt32(reader.GetOrdinal("volume"));
                    works.Speed = reader.GetInt32(reader.GetOrdinal("speed"));
                    works.Pitch = reader.GetInt32(reader.GetOrdinal("pitch"));
                    works.Bg_music = reader.GetString(reader.GetOrdinal("bg_music"));
                    works.Ptext = reader.GetString(reader.GetOrdinal("ptext"));

                    works.BgVolume1 = reader.GetInt32(reader.GetOrdinal("bg_volume1"));
                    works.BgVolume2 = reader.GetInt32(reader.GetOrdinal("bg_volume2"));

                    works.Detail = reader.GetString(reader.GetOrdinal("detail"));

                    li.Add(works);
                }

                _li = li;
                dataGrid.ItemsSource = _li;
            }
            catch
            {

            }

        }

        /// <summary>
        /// Changing the filter reloads the grid. Polling restarts only if the new result has an
        /// unfinished human-dubbed work; otherwise any running timer keeps polling its earlier
        /// snapshot.
        /// </summary>
        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool isHaveNew = false;
            Search(out isHaveNew);
            if (isHaveNew)
            {
                openTimer();
            }
        }

        /// <summary>
        /// Collects every work in _li whose Status is not finished, whatever its Type.
        /// </summary>
        private void openTimer()
        {
            try
            {
                 //将所有未完成的拿出来
                newLi = new List<Works>();
                foreach (Works w in _li)
                {
                    if (!"完成".Equals(w.Status))
                    {
                        newLi.Add(w);
                    }
                }

                // Stopping the previous timer keeps a single poller; the old one is stopped but
                // its Tick handler is not detached.
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
                // One poll runs immediately and synchronously, so statuses refresh without waiting
                // for the first 60 seconds.
                timer_tick(null, null);
                timer = new DispatcherTimer();
                // DispatcherTimer ticks on the UI thread, so each poll's network calls run there.
                timer.Interval = TimeSpan.FromSeconds(60);
                timer.Tick += timer_tick;
                timer.Start();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Polls each work in newLi, then refreshes the grid so changed Status and OssKey values
        /// appear; one failing request skips the remaining items and the refresh for that tick.
        /// </summary>
        private void timer_tick(object sender, EventArgs e)
        {
            try
            {
                foreach (Works w in newLi)
                {
                    getResult(w);
                }
                dataGrid.Items.Refresh();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Asks the server for the task state by id (the work's FileName) and copies the returned
        /// Status and Result into the work, with Result becoming OssKey. Both are then stored in
        /// the works row, with nulls written as empty strings.
        /// </summary>
        private void getResult(Works w)
        {
            String url = "/dubTask/getTaskDub";
            Dictionary<String, String> d = new Dictionary<string, string>();
            d.Add("id", w.FileName);
            Works ret = JsonConvert.DeserializeObject<Works>(ApiUtil.get(url, d));
            w.Status = ret.Status;
            w.OssKey = ret.Result;
            SqLiteFactory.GetInstance().UpdateValues("works", new string[] { "oss_key", "status" }, new string[] { w.OssKey == null ? "" : w.OssKey, w.Status == null ? "" : w.Status }, "id", w.FileName, "=");


        }
		
		/// <summary>
		/// Uploads the file to the dub bucket and returns the key that ToPhoneBtn_Click stores as
		/// oss_key and puts in the share link.
		/// </summary>
		private String uploadMixResultFile(String fileName)
		{
			return Aliyun.OSS.Samples.PutObjectSample.PutObjectWithHeader(Aliyun.OSS.Samples.Config.dubBucketName, fileName);
		}

        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    dataGrid.SelectedIndex = 0;
                    select = (Works)dataGrid.SelectedItem;
                }
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                if ("机器合成".Equals(select.Type))
                {
                    // The save dialog may change the current directory, so it is restored right
                    // after; relative paths such as the temp cache, and possibly FileName, resolve
                    // against it.
                    String tempCurpath = System.Environment.CurrentDirectory;

                    string srcFile = select.FileName;

                    string savePath = FileDialogUtil.SelectSaveFile("", "mp3文件|*.mp3|wav文件|*.wav");
                    System.Environment.CurrentDirectory = tempCurpath;
                    if (string.IsNullOrEmpty(savePath))
                    {
                        return;
                    }
                    // The extension test is case-sensitive: a name ending in .WAV goes to the MP3
                    // branch.
                    if (savePath.EndsWith(".wav"))
                    {
                        // The save dialog has already asked before an existing target is
                        // overwritten.
                        File.Copy(srcFile, savePath, true);
                    }
                    else
                    {
                        // On Windows version 6 and above, the source is read as WAV and
                        // LAME-encoded at bitrate 32; older systems use FFmpegUtil.Convert
                        // instead.
                        if (System.Environment.OSVersion.Version.Major >= 6)
                        {
                            using (WaveFileReader reader = new WaveFileReader(srcFile))
                            {
                                // Configure the encoder with the source wav file's information
                                using (LameMP3FileWriter writer = new LameMP3FileWriter(savePath, reader.WaveFormat, 32, null))
                                {
                                    // Use the copy function to do the encoding work. And we're done!
                                    reader.CopyTo(writer);
                                }
                            }
                        }
                        else
                        {
                            FFmpegUtil.Convert(srcFile, savePath, 16000, 16, 1, true);
                        }

                    }


                    System.Windows.MessageBox.Show("导出完成");
                    return;
                }
                else if ("真人配音".Equals(select.Type))
                {
                    if ("完成".Equals(select.Status))
                    {
                        String tempCurpath = System.Environment.CurrentDirectory;
                        // Unlike PlayBtn_Click, this builds the cache path as an absolute path
                        // from the directory saved before the dialog.
                        String path = tempCurpath + "\\temp\\" + select.FileName + ".mp3";
                        String savePath = FileDialogUtil.SelectSaveFile("", "mp3文件|*.mp3");
                        System.Environment.CurrentDirectory = tempCurpath;
                        if (string.IsNullOrEmpty(savePath))
                        {
                            return;
                        }
                        if (!File.Exists(path))
                        {
                            OperateHttpWeb.HttpDownload(select.OssKey, path);
                        }
                        File.Copy(path, savePath, true);
                        System.Windows.MessageBox.Show("导出完成");
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("配音制作中,尚未完成。");
                    }
                    return;
                }



            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Stops polling when the page leaves; Init on the next load starts it again if an
        /// unfinished human-dubbed work is found.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
            }
            catch { }

        }

        /// <summary>
        /// Deletes every file in the temp cache and every works row except id dub001, then empties
        /// the grid.
        /// </summary>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult mbr = System.Windows.MessageBox.Show("是否清空所有数据及缓存？", "清空", MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.No)
                {
                    return;
                }

                // If the temp folder is missing, GetFiles throws and the outer catch exits before
                // any rows are deleted.
                DirectoryInfo di = new DirectoryInfo("temp\\\\");
                FileInfo[] files = di.GetFiles();
                try
                {
                    // A failed delete stops the remaining file deletions, but this catch lets the
                    // database clear still run.
                    foreach (FileInfo f in files)
                    {

                        File.Delete(f.FullName);

                    }
                }
                catch
                {

                }

                //清空所有
                SqLiteFactory.GetInstance().DeleteValuesAND("works", new string[] { "id" }, new string[] { "'dub001'" }, new string[] { "!=" });


                // Rows are removed regardless of the type filter, but only _li is cleared here;
                // the timer and newLi are left running as they are.
                _li.Clear();
                dataGrid.Items.Refresh();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Marks the event handled, then shows the selected work's settings in a message box.
        /// </summary>
        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            try
            {
                Works select = dataGrid.SelectedItem as Works;
                if (select == null)
                {
                    dataGrid.SelectedIndex = 0;
                    select = (Works)dataGrid.SelectedItem;
                }
                if (select == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                // A null Voice_name or Bg_music makes these lookups throw, and the empty catch
                // then shows nothing.
                object voiceName = getVoiceName(select.Voice_name);
                object bg = getBgMusic(select.Bg_music);
                String str = String.Format("发音人:{0}，音量:{1}，语速:{2}，语调:{3}", voiceName, select.Volume, select.Speed, select.Pitch);
                str += String.Format("\n\r背景音乐:{0}，音量1:{1}，音量2:{2}", bg, select.BgVolume1, select.BgVolume2);
                str += "\n\r内容：" + "\n\r" + select.Ptext;
                // Works other than machine ones get the whole text replaced: only the voice, the
                // bg_music value labelled as the reference sample, and the text are shown.
                if (!"机器合成".Equals(select.Type))
                {
                    str = String.Format("发音人:{0}", voiceName);
                    str += String.Format("\n\r参考样音:{0}", bg);
                    str += "\n\r内容：" + "\n\r" + select.Ptext;
                }
                System.Windows.MessageBox.Show(str);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
