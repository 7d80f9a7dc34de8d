/*
 * Shows the list of selectable voices with their provider credentials, lets the user filter it by
 * provider and scene, preview sample audio, and save the choices to an encrypted local file.
 * Window_Loaded calls InitAuditionSet, which builds the shared _li list in three passes: server
 * results, then entries from myselfvoice.json, then saved state laid over them. Choosing a
 * provider radio button sets an id prefix, and ResetScene turns that prefix into a scene list.
 * Selecting a scene installs an AuditionPersonFilter on the grid's view. The checkbox handlers
 * copy or clear credentials across entries in the same library, and OkBtn_Click writes all of _li
 * back to disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using sing_broadcast;
using elteNia.api;
using elteNia.model;
using elteNia.util;
using elteNia.Properties;

namespace elteNia.windows {
    /// <summary>
    /// AuditionSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuditionSetWindow : Window {

        
        /// <summary>
        /// Holds at most one player at a time. Playing a sample stops and replaces it, and the stop
        /// link sets it back to null.
        /// </summary>
        private MediaPlayer mediaPlayer;

        /// <summary>
        /// Holds every voice entry, whether or not the current filter hides it. The grid, the scene
        /// list, the checkbox handlers and the save all read this one collection.
        /// </summary>
        private ObservableCollection<AuditionPerson> _li;
        /// <summary>
        /// Default view over _li. Its Filter is swapped on each scene change, so the grid and
        /// dataGrid.Items only expose entries that pass the current prefix and scene.
        /// </summary>
        private System.Windows.Data.ListCollectionView view;
        private Boolean isChange = false;

        /// <summary>
        /// When true, Window_Loaded checks AliRadioBtn and opens MyselfVoicceWindow. If that dialog
        /// returns true, newly written entries are merged in by InitAuditionSet2.
        /// </summary>
        public Boolean isSetMyselfVoice { get; set; }
        public AuditionSetWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Serializes the whole of _li, filtered-out rows included, so the checked state and
        /// credentials of hidden entries are kept. The text is encrypted with the same key that
        /// ReadLocalInit uses to decrypt.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            try {
                String li = JsonConvert.SerializeObject(_li);
                li = AESUtil.AesEncrypt(li, AESUtil.AESPW);

                // Built from the working directory, unlike myselfvoice.json, which uses the base
                // directory. ReadLocalInit uses the same path and the same Encoding.Default, so
                // any change here must be made there as well.
                String path = Environment.CurrentDirectory + @"//auditionSet.data";
                if (File.Exists(path)) {
                    File.Delete(path);
                }
                StreamWriter sw = new StreamWriter(path, false, Encoding.Default);
                sw.Write(li);
                sw.Flush();
                sw.Close();
                msgTB.Text = "保存成功";
                // Records that settings were saved so closing reports DialogResult true. Any
                // failure is shown in the message instead.
                isChange = true;
            } catch (Exception ex) {
                msgTB.Text = ex.Message;
            }
        }

        /// <summary>
        /// Reports true if a save succeeded at any point while the window was open, even if later
        /// edits were never saved.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            if (isChange) {
                this.DialogResult = true;
            } else {
                this.DialogResult = false;
            }
            Close();
        }


        private void QueryBtn_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Maps the clicked provider's label to the id prefix that its entries use. It also
        /// relabels or hides the three credential fields to match that provider's key names. A
        /// label that matches no branch keeps the default prefix and leaves the headers as they
        /// were last set. Any exception, including one from a null sender, is swallowed before
        /// ResetScene runs.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e) {
            try {
                msgTB.Text = "";
                String content = (sender as RadioButton).Content.ToString();
                String filter = "baidu_";
                cRUID.Visibility = System.Windows.Visibility.Visible;
                if ("阿里".Equals(content)) {
                    filter = "ali_";
                    appid.Header = "AccessKeyID";
                    secretkey.Header = "Secret";
                    appKey.Header = "Appkey";
                    appKey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                } else if ("腾讯".Equals(content)) {
                    filter = "T_";
                    appid.Header = "SecretId";
                    secretkey.Header = "SecretKey";
                    appKey.Visibility = System.Windows.Visibility.Hidden;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                } else if ("百度".Equals(content)) {
                    filter = "baidu_";
                    appid.Header = "apiKey";
                    secretkey.Header = "secretKey";
                    appKey.Visibility = System.Windows.Visibility.Hidden;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                } else if ("科大讯飞".Equals(content)) {
                    filter = "WebTTSWS_";
                    appid.Header = "APPID";
                    secretkey.Header = "APISecret";
                    appKey.Header = "APIKey";
                    appKey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                } else if ("思必驰".Equals(content)) {
                    filter = "speech_";
                    appid.Header = "Product ID";
                    secretkey.Header = "APISecret";
                    appKey.Header = "APIKEY";
                    appKey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Hidden;
                } else if ("华为".Equals(content)) {
                    filter = "HW_";
                    appid.Header = "AK";
                    secretkey.Header = "SK";
                    appKey.Header = "project_id";
                    appKey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                    msgTB.Text = "目前仅支持北京四区";
                } else if ("aws".Equals(content)) {
                    filter = "aws_";
                    appid.Header = "awsAccessKeyId";
                    secretkey.Header = "awsSecretAccessKey";
                    appKey.Visibility = System.Windows.Visibility.Hidden;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                } else if ("讯飞(离线)".Equals(content)) {
                    filter = "ifly_offline_";
                    appid.Header = "APPID";
                    appKey.Visibility = System.Windows.Visibility.Hidden;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Hidden;
                } else if ("京东".Equals(content)) {
                    filter = "jd_";
                    appid.Header = "AccessKeyId";
                    secretkey.Header = "AccessKeySecret";
                    secretkey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    appKey.Visibility = System.Windows.Visibility.Hidden;
                } else if ("微软".Equals(content)) {
                    filter = "mc_";
                    appid.Header = "密钥";
                    appKey.Header = "位置/区域";
                    appKey.Visibility = System.Windows.Visibility.Visible;
                    appid.Visibility = System.Windows.Visibility.Visible;
                    secretkey.Visibility = System.Windows.Visibility.Hidden;
                }


                ResetScene(filter);
            } catch (Exception ex) {
            }
        }

        /// <summary>
        /// Gathers the distinct scene values of the entries whose id starts with the prefix, and
        /// puts a placeholder item first. AuditionPersonFilter treats that placeholder as matching
        /// every scene. Each item carries the prefix in DataContext, so the selection handler can
        /// rebuild the filter without reading the radio buttons. For example, with prefix "T_" and
        /// entries T_1 in scene A, T_2 in scene B and T_3 in scene A, the items are the
        /// placeholder, A and B.
        /// </summary>
        private void ResetScene(String filter) {
            HashSet<String> hs = new HashSet<string>();

            for (int t = 0; t < _li.Count; t++) {
                AuditionPerson ap3 = _li.ElementAt(t);
                if (ap3.id.StartsWith(filter)) {
                    hs.Add(ap3.scene);
                }
            }
            List<ComboBoxItem> ls = new List<ComboBoxItem>();
            ComboBoxItem cbi = new ComboBoxItem();
            cbi.Content = "使用场景";
            cbi.DataContext = filter;
            ls.Add(cbi);
            for (int x = 0; x < hs.Count; x++) {
                ComboBoxItem cbix = new ComboBoxItem();
                cbix.Content = hs.ElementAt(x);
                cbix.DataContext = filter;
                ls.Add(cbix);
            }

            // Selecting index 0 raises SelectionChanged with the placeholder, which applies the
            // new prefix with all scenes shown.
            sceneComboBox.ItemsSource = null;
            sceneComboBox.ItemsSource = ls;
            sceneComboBox.SelectedIndex = 0;
        }

        private void QueryTb_KeyDown(object sender, KeyEventArgs e) {

        }

        /// <summary>
        /// InitAuditionSet must run first, because every later handler reads _li and view. If the
        /// server call fails, the exception is swallowed and the window opens with an empty grid.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {

                InitAuditionSet();
                if (isSetMyselfVoice) {
                    AliRadioBtn.IsChecked = true;
                    MyselfVoicceWindow mw = new MyselfVoicceWindow();
                    Boolean? result = mw.ShowDialog();
                    if (result == true) {
                        InitAuditionSet2();
                    }
                }
            } catch { }
        }


        /// <summary>
        /// Asks the server for the voice list and parses each entry's emotion field, which is a
        /// JSON string, into its emotions list.
        /// </summary>
        private void InitAuditionSet() {
            string url = "/dubDubber/selectByMachine";
            var values = new Dictionary<string, string>
            {
                {"machine", "1"},
                {"ttype","setPC"},
            };
            string str = ApiUtil.post(url, values);
            List<AuditionPerson> li3 = JsonConvert.DeserializeObject<List<AuditionPerson>>(str);
            _li = new ObservableCollection<AuditionPerson>();
            foreach (AuditionPerson ap in li3) {

                if (!String.IsNullOrWhiteSpace(ap.emotion)) {
                    List<AuditionPersonEmotion> li2 = JsonConvert.DeserializeObject<List<AuditionPersonEmotion>>(ap.emotion);
                    ap.emotions = li2;
                }
                // Server entries get a non-null name, so the name.Equals calls in the overlay
                // below and in isExistLi do not throw for them.
                ap.name = ap.name ?? "";
                _li.Add(ap);
            }
            //从JSon文件里读取
            ObservableCollection<AuditionPerson> li2b = JsonConvert.DeserializeObject<ObservableCollection<AuditionPerson>>(JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "myselfvoice.json"));
            if (li2b != null && li2b.Count > 0) {
                foreach (AuditionPerson ap in li2b) {
                    _li.Add(ap);
                }
            }

            List<AuditionPerson> srt = ReadLocalInit();

            // Lays saved state over the fresh list by matching both id and name. The first saved
            // match copies the checked flag and the three credentials. Entries with no saved match
            // keep what the server sent.
            foreach (AuditionPerson ap in _li) {
                foreach (AuditionPerson ap2 in srt) {
                    if (ap2.id.Equals(ap.id) && ap2.name.Equals(ap.name)) {
                        ap.ischecked = ap2.ischecked;
                        ap.appId = ap2.appId;
                        ap.secretKey = ap2.secretKey;
                        ap.appKey = ap2.appKey;
                        break;
                    }
                }
            }

            dataGrid.ItemsSource = _li;
            this.DataContext = _li;

            // The default view of an ObservableCollection is a ListCollectionView, which makes
            // this cast hold. The handler is also called once directly so it runs for the initial
            // state.
            view = (System.Windows.Data.ListCollectionView)(System.Windows.Data.CollectionViewSource.GetDefaultView(_li));
            view.CurrentChanged += view_CurrentChanged;
            view_CurrentChanged(this, null);

            bdRB.IsChecked = true;

            RadioButton_Checked(null, null);
        }
        /// <summary>
        /// Re-reads myselfvoice.json after the custom-voice dialog. It adds only entries whose name
        /// and id pair is not already in _li, so entries loaded earlier are not doubled.
        /// </summary>
        private void InitAuditionSet2() {
            ObservableCollection<AuditionPerson> li2 = JsonConvert.DeserializeObject<ObservableCollection<AuditionPerson>>(JsonFileHelper.Read(AppDomain.CurrentDomain.BaseDirectory + "myselfvoice.json"));
            if (li2 == null || li2.Count < 1) {
                return;
            }
            foreach (AuditionPerson ap in li2) {
                if (!isExistLi(ap)) {
                    _li.Add(ap);
                }
            }
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Linear scan of _li. An entry counts as present only when both its name and its id match.
        /// </summary>
        private Boolean isExistLi(AuditionPerson person) {
            foreach (AuditionPerson ap in _li) {
                if (ap.name.Equals(person.name) && ap.id.Equals(person.id)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing file, a failed decryption or a parse error all end in an empty list. On first
        /// run, every entry therefore keeps its server defaults.
        /// </summary>
        private List<AuditionPerson> ReadLocalInit() {
            try {
                //读取
                StreamReader sr = new StreamReader(Environment.CurrentDirectory + @"//auditionSet.data", Encoding.Default);
                string liStr = sr.ReadToEnd();
                sr.Close();
                liStr = AESUtil.AesDecrypt(liStr, AESUtil.AESPW);
                return JsonConvert.DeserializeObject<List<AuditionPerson>>(liStr);
            } catch (Exception ex) { }
            return new List<AuditionPerson>();
        }

        void view_CurrentChanged(object sender, EventArgs e) {
            Console.WriteLine("mmmm");
        }

        /// <summary>
        /// dataGrid.Items follows the filtered view, so only the entries currently shown are
        /// checked. Entries hidden by the provider or scene filter keep their flag.
        /// </summary>
        private void ckbSelectedAll_Checked(object sender, RoutedEventArgs e) {
            try {
                this.dataGrid.SelectAll();
                CheckBox checkSelectedAll = (CheckBox)sender;
                for (int i = 0; i < this.dataGrid.Items.Count; i++) {
                    // Off-screen rows have no container; the save reads the item's flag.
                    ((AuditionPerson)this.dataGrid.Items[i]).ischecked = checkSelectedAll.IsChecked == true;
                    DataGridRow row = (DataGridRow)this.dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (row == null) continue;
                    // Assumes column 0 holds a CheckBox. If a cast fails, the catch ends the loop,
                    // and the rows after it are left unchanged.
                    CheckBox cb = (CheckBox)this.dataGrid.Columns[0].GetCellContent(row);
                    cb.IsChecked = checkSelectedAll.IsChecked;
                }
            } catch { }
        }

        /// <summary>
        /// Mirrors the checked handler. Only the entries shown under the current filter are
        /// cleared.
        /// </summary>
        private void ckbSelectedAll_Unchecked(object sender, RoutedEventArgs e) {
            try {
                this.dataGrid.UnselectAll();
                CheckBox checkSelectedAll = (CheckBox)sender;
                for (int i = 0; i < this.dataGrid.Items.Count; i++) {
                    // Off-screen rows have no container; the save reads the item's flag.
                    ((AuditionPerson)this.dataGrid.Items[i]).ischecked = checkSelectedAll.IsChecked == true;
                    DataGridRow row = (DataGridRow)this.dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (row == null) continue;
                    CheckBox cb = (CheckBox)this.dataGrid.Columns[0].GetCellContent(row);
                    cb.IsChecked = checkSelectedAll.IsChecked;
                }
            } catch { }
        }

        /// <summary>
        /// Toggles the checkbox of the selected row, which raises its Checked or Unchecked handler.
        /// With no selection the index is -1, no container is found, and the exception is
        /// swallowed.
        /// </summary>
        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try {
                DataGridRow row = (DataGridRow)this.dataGrid.ItemContainerGenerator.ContainerFromIndex(dataGrid.SelectedIndex);
                CheckBox w = (CheckBox)this.dataGrid.Columns[0].GetCellContent(row);
                if (w.IsChecked == true) {
                    w.IsChecked = false;
                } else {
                    w.IsChecked = true;
                }
            } catch { }
        }

        /// <summary>
        /// Works on the grid's selected item, not on the row that owns the sender. It copies that
        /// entry's credentials and checked flag to every entry of the same library whose appId is
        /// blank. For example, if T_1 has appId "k", then T_2 with no appId receives "k", while T_3
        /// with appId "m" keeps its own values.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            try {
                AuditionPerson ap = dataGrid.SelectedItem as AuditionPerson;

                foreach (AuditionPerson ap2 in _li) {
                    if (String.IsNullOrWhiteSpace(ap2.appId) && isSameSoundLibrary(ap, ap2)) {
                        ap2.appId = ap.appId;
                        ap2.secretKey = ap.secretKey;
                        ap2.appKey = ap.appKey;
                        ap2.ischecked = ap.ischecked;
                    }
                }
                // Items.Refresh clears the selection, so the index is saved and restored to keep
                // later handlers working on the same row.
                int index = dataGrid.SelectedIndex;
                dataGrid.Items.Refresh();
                dataGrid.SelectedIndex = index;

            } catch (Exception ex) { }
        }
        /// <summary>
        /// 只比较第一个下划线之前的前缀
        /// </summary>
        private Boolean isSameSoundLibrary(AuditionPerson ap, AuditionPerson srt) {
            // For example, "HW_a_b" gives "HW_", because only the first underscore counts, and
            // "T_101" and "T_202" both give "T_".
            int indexBclid = ap.id.IndexOf("_");
            String apLibId = ap.id.Substring(0, indexBclid + 1);
            indexBclid = srt.id.IndexOf("_");
            String srtLibId = srt.id.Substring(0, indexBclid + 1);
            if (apLibId.Equals(srtLibId)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the credentials and checked flag of every other entry that shares the selected
        /// entry's appId, whatever its library. The selected entry is skipped by id and keeps its
        /// own values.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            try {
                AuditionPerson ap = dataGrid.SelectedItem as AuditionPerson;

                foreach (AuditionPerson ap2 in _li) {
                    if (!ap.id.Equals(ap2.id) && ap.appId.Equals(ap2.appId)) {
                        ap2.appId = null;
                        ap2.secretKey = null;
                        ap2.appKey = null;
                        ap2.ischecked = false;
                    }
                }
                int index = dataGrid.SelectedIndex;
                dataGrid.Items.Refresh();
                dataGrid.SelectedIndex = index;

            } catch (Exception ex) { }
        }

        /// <summary>
        /// Plays the sample for the selected entry, or for the first row when nothing is selected.
        /// A sample missing on disk is downloaded first and kept as a cache for later plays.
        /// </summary>
        private void playHLink_Click(object sender, RoutedEventArgs e) {
            try {
                AuditionPerson ap = dataGrid.SelectedItem as AuditionPerson;

                if (ap == null) {
                    dataGrid.SelectedIndex = 0;
                    ap = (AuditionPerson)dataGrid.SelectedItem;
                }

                if (ap == null) {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                if (mediaPlayer != null) {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
                mediaPlayer = new MediaPlayer();
                string path = @"audition//" + ap.id + ".mp3";
                // The trailing separator stops a sibling folder whose name merely starts with the
                // same text from passing the StartsWith check. An id whose path resolves outside
                // the folder gets the same message as a missing file.
                string auditionDir = Path.GetFullPath("audition").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(path).StartsWith(auditionDir, StringComparison.OrdinalIgnoreCase)) {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                if (!File.Exists(path)) {
                    // WebClient.DownloadFile is synchronous, so the UI waits until the file is
                    // written. A download failure reaches the catch below and is shown as a
                    // message.
                    downLoadMediaFile(String.Format(Settings.Default.AudioSamplesUrl + "/%E8%AF%95%E5%90%AC/{0}.mp3", ap.id), path);
                }
                mediaPlayer.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                mediaPlayer.Play();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }
        private static void downLoadMediaFile(string url, string name) {
            using (System.Net.WebClient client = new System.Net.WebClient()) {
                client.DownloadFile(new Uri(url), name);
            }
        }
        /// <summary>
        /// Setting the field to null makes the next play create a fresh player.
        /// </summary>
        private void stopHLink_Click(object sender, RoutedEventArgs e) {
            try {
                if (mediaPlayer != null) {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
            } catch { }
        }

        /// <summary>
        /// Chooses the page to open from the name of the clicked TextBlock. Names it does not know
        /// fall back to the preview page on the app's own site, and both offline names open the
        /// same page. Process.Start passes the address to the system's default handler.
        /// </summary>
        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                String name = (sender as TextBlock).Name;
                string url = App.getMyWebsite()+ "/shiting.html";
                if ("bdTB".Equals(name)) {
                    url = "https://ai.baidu.com/tech/speech/tts_online";
                } else if ("aliTB".Equals(name)) {
                    url = "https://ai.aliyun.com/nls/tts";
                } else if ("txTB".Equals(name)) {
                    url = "https://cloud.tencent.com/product/tts";
                } else if ("xfOnlineTB".Equals(name)) {
                    url = "https://www.xfyun.cn/services/online_tts";
                } else if ("xfOff1TB".Equals(name)) {
                    url = "https://www.xfyun.cn/services/offline_tts";
                } else if ("xfOff2TB".Equals(name)) {
                    url = "https://www.xfyun.cn/services/offline_tts";
                }
                Process.Start(url);
            } catch (Exception ex) { }

        }

        /// <summary>
        /// Marking the event handled stops the click from bubbling to parent elements before the
        /// help page opens.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
                e.Handled = true;
                System.Diagnostics.Process.Start(App.getMyWebsite()+ "/helpDub.html?%E9%9F%B3%E5%BA%93%E8%AE%BE%E7%BD%AE%E6%8C%87%E5%8D%97");
            } catch (Exception ex) { }
        }
        //场景过滤
        private void sceneComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                // Clearing ItemsSource in ResetScene raises this with no added item. The index
                // then throws and the current filter stays until the new list's first item is
                // selected.
                ComboBoxItem sceneItem = e.AddedItems[0] as ComboBoxItem;
                // The prefix comes from the item's DataContext and the scene from its Content.
                // Assigning a new predicate to view.Filter makes the view re-evaluate every entry.
                string filter = sceneItem.DataContext as string;
                string filter2 = sceneItem.Content as string;
                AuditionPersonFilter ff = new AuditionPersonFilter(filter, filter2);
                view.Filter = ff.FilterItem;
            } catch (Exception ex) { }
        }

        private void Window_Closed(object sender, EventArgs e) {
            // The player is closed here to release the media. The stop link also closes it
            // before dropping the reference.
            if (mediaPlayer != null) {
                mediaPlayer.Stop();
                mediaPlayer.Close();
            }
        }
    }
    /// <summary>
    /// Predicate for the grid's view. An entry passes when its id starts with the prefix and either
    /// its scene equals the chosen scene or the placeholder is chosen. For example, with prefix
    /// "T_" and scene A, T_1 in scene A passes and T_2 in scene B does not. With the placeholder
    /// chosen, every entry starting with "T_" passes.
    /// </summary>
    class AuditionPersonFilter {

        private String filter;
        private String filter2;
        public AuditionPersonFilter(String filter, String filter2) {
            this.filter = filter;
            this.filter2 = filter2;
        }

        internal bool FilterItem(object obj) {
            AuditionPerson person = obj as AuditionPerson;
            // Items that are not AuditionPerson objects are always hidden.
            if (person == null) {
                return false;
            }
            if (person.id.StartsWith(filter)) {
                if (person.scene.Equals(filter2) || "使用场景".Equals(filter2)) {
                    return true;
                }
            }

            return false;
        }
    }
}
