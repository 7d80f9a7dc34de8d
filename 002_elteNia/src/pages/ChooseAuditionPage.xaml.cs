/*
 * Builds the voice picker for dubbing. The built-in voice list is read from an embedded JSON
 * resource, extended once with voices fetched from the server, and merged on every load with the
 * user's own configured voices. Favourites are kept in a ';'-joined id file, and entries are
 * tagged "my" or "shoucang" in remark2 so the category filter can find them. The bound collection
 * view is filtered by the checked category radio button plus the search text. Previews play a
 * cached MP3 or download it; if the server has none, a sample is synthesized, played, converted
 * and uploaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using elteNia.api;
using elteNia.business;
using elteNia.model;
using elteNia.util;
using elteNia.windows;
using Aliyun.OSS.Samples;
using System.Windows.Threading;
using NAudio.Wave;
using NAudio.Lame;
using elteNia.Properties;
using Newtonsoft.Json;

namespace elteNia.pages
{
    /// <summary>
    /// ChooseAuditionPage.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseAuditionPage : Page, IBasePage
    {
        /// <summary>
        /// Shared by play, stop, download and unload; each preview replaces it with a new instance,
        /// and stop sets it to null.
        /// </summary>
        private MediaPlayer mediaPlayer;
        /// <summary>
        /// Collection bound to the grid, rebuilt from list on every page load.
        /// </summary>
        private ObservableCollection<AuditionPerson> _li;
        /// <summary>
        /// Master voice list: built-in entries from the resource, plus web entries appended once by
        /// InitAuditionWeb.
        /// </summary>
        private List<AuditionPerson> list;
        /// <summary>
        /// Default view of _li; its Filter decides which rows the grid shows.
        /// </summary>
        private ListCollectionView view;
        /// <summary>
        /// Guards InitAuditionWeb, which appends to list and App.fyrWeb, so that a repeated load
        /// does not add the web voices again.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// Receives the chosen voice; it must be set through SetExtraData before chooseFyr runs.
        /// </summary>
        private DubPage dubPage_;
        /// <summary>
        /// Favourite ids joined with ';', mirrored to shoucang.data in the working directory.
        /// </summary>
        private string shoucangs = string.Empty;

        /// <summary>
        /// Current category label; the default matches the "全部" case in filterData, which shows
        /// everything.
        /// </summary>
        private string _type = "全部";

        public ChooseAuditionPage()
        {
            InitializeComponent();
            try
            {
                // The pack URI reads dubber.js as a resource compiled into the application, not as
                // a file on disk.
                using (StreamReader reader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/dubber.js")).Stream))
                {
                    string json = reader.ReadToEnd();
                    list = JsonConvert.DeserializeObject<List<AuditionPerson>>(json);
                }
            }
            catch
            {

            }
           
        }
        

        /// <summary>
        /// The order matters: web voices must be in list before InitAuditionLocal copies it, and
        /// favourites must be read before ShowAudition tags them.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //加载网络上的试听音色
            if (isFirst)
            {
                InitAuditionWeb();
                isFirst = false;
            }
            //加载内置及我的发音人              
            InitAuditionLocal();
            //初始收藏
            InitShoucangs();
            // 展示数据
            ShowAudition();
        }
        /// <summary>
        /// 展示数据
        /// </summary>
        private void ShowAudition()
        {
            try
            {
                // Favourites are stored as one ';'-joined id string, split into ids for the
                // membership test.
                foreach (var tmp in _li)
                {
                    if (shoucangs.Split(';').Contains(tmp.id))
                    {
                        if (tmp.remark2 == null)
                        {
                            tmp.remark2 = "shoucang";
                        }
                        else
                        {
                            tmp.remark2 = tmp.remark2 + ";shoucang";
                        } 
                    }
                }
                // The same collection serves as the grid source and the page DataContext.
                dataGrid.ItemsSource = _li;
                DataContext = _li;
                // This is the view the DataGrid uses, so setting its Filter in filterData changes
                // the visible rows.
                view = (ListCollectionView)CollectionViewSource.GetDefaultView(_li);
                view.CurrentChanged += new EventHandler(view_CurrentChanged);
                view_CurrentChanged(this, null);
                // Reapplies the filter from the radio button that is already checked, so a reload
                // keeps the chosen category and search text.
                foreach (RadioButton rb in ScenePanel.Children.OfType<RadioButton>())
                {
                    if (rb.IsChecked == true)
                    {
                        string type = rb.Content.ToString();
                        _type = type;
                        string keyword = SearchText.Text.Trim();
                        filterData(type, keyword);
                        break;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 加载本地(SAPI/科大讯飞内置)试听发音
        /// </summary>
        private void InitAuditionLocal()
        {
            try
            {
                #region Init audition list
                // A new collection on each load, so "my" entries read from the local settings are
                // not added twice.
                _li = new ObservableCollection<AuditionPerson>();
                foreach (var tmp in list)
                {
                    _li.Add(tmp);
                }
                #endregion
                #region Add my
                // User voices qualify only if they are checked and have an appId, plus a
                // secretKey, an appKey, or an id starting with "ifly_offline_"; they are tagged
                // "my" for the "我的" category.
                List<AuditionPerson> lis = App.ReadLocalInit(null, 0);
                foreach (var tmp in lis)
                {                   
                    if (tmp.ischecked && !string.IsNullOrWhiteSpace(tmp.appId))
                    {
                        if (!string.IsNullOrWhiteSpace(tmp.secretKey) || tmp.id.StartsWith("ifly_offline_") || !string.IsNullOrWhiteSpace(tmp.appKey))
                        {
                            tmp.remark2 = "my";
                            _li.Add(tmp);
                        }
                        
                    }
                }
                #endregion
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// 初始化收藏
        /// </summary>
        private void InitShoucangs()
        {
            try
            {
                // Relative to the process working directory, not to the executable folder.
                string dataPath = Environment.CurrentDirectory + "//shoucang.data";
                shoucangs = TxtUtil.TxtRead(dataPath);//获取txt里面内容
                // An empty string keeps the Split calls in ShowAudition and shoucangHLink_Click
                // working when the file has no content.
                if (shoucangs == null)
                {
                    shoucangs = string.Empty;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 加载网站上试听相关发音
        /// </summary>
        private void InitAuditionWeb()
        {
            #region Get web api data ,add into list
            try
            {
                string url = "/dubDubber/selectByMachine";
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("machine", "1");
                // The server is queried with the stored registration code and fixed machine and
                // ttype values.
                parameters.Add("registerCode", elteNia.Properties.Settings.Default.RegisterCode);
                parameters.Add("ttype", "morePC");
                string json = ApiUtil.post(url,parameters);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    List<AuditionPerson> dubList = JsonConvert.DeserializeObject<List<AuditionPerson>>(json);
                    foreach (var tmp in dubList)
                    {
                        //解析情绪
                        if (!string.IsNullOrWhiteSpace(tmp.emotion))
                        {
                            // The emotion field holds a JSON array as a string, decoded here into
                            // typed emotion entries.
                            List<AuditionPersonEmotion> emotions = JsonConvert.DeserializeObject<List<AuditionPersonEmotion>>(tmp.emotion);
                            tmp.emotions = emotions;
                        }
                        
                        // A null name becomes "" so later string use on the name does not meet
                        // null.
                        tmp.name = tmp.name == null ? "" : tmp.name;
                        list.Add(tmp);
                        // Each web voice also goes into App.fyrWeb, so it is visible outside this
                        // page.
                        App.fyrWeb.Add(tmp);
                    }
                }
            }
            catch
            {

            }        
            #endregion               
        }

        private void view_CurrentChanged(object sender, EventArgs e)
        {
            Console.WriteLine("view_CurrentChanged");
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's Content is the category label, for example "男声".
                string type = (sender as RadioButton).Content.ToString();
                _type = type;
                string keyword = SearchText.Text.Trim();
                filterData(type, keyword);
            }
            catch
            {

            }
        }

        /// <summary>
        /// 搜索按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string keyword = SearchText.Text.Trim();
                // Search keeps the category chosen earlier and changes only the keyword.
                filterData(_type, keyword);
            }
            catch
            {

            }
        }
        /// <summary>
        /// 将字符类型转换为拼音名称；根据拼音名称过滤数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="keyword"></param>
        private void filterData(string type,string keyword)
        {
            // Maps the category label to the marker the filter matches: "男声" to "male", "我的" to
            // "my", "收藏" to "shoucang" (the remark2 tags set on this page), others to codes "04"
            // to "16", and "全部" or any unknown label to "", which means no category.
            string tval = "";
            // Switches on the _type field, which each caller sets to the same label before
            // calling.
            switch (_type)
            {
                case "全部":
                    tval = "";
                    break;
                case "男声":
                    tval = "male";
                    break;
                case "女声":
                    tval = "woman";
                    break;
                case "解说":
                    tval = "04";
                    break;
                case "播报":
                    tval = "05";
                    break;
                case "情绪":
                    tval = "06";
                    break;
                case "方言":
                    tval = "07";
                    break;
                case "童声":
                    tval = "08";
                    break;
                case "外语":
                    tval = "09";
                    break;
                case "新闻":
                    tval = "10";
                    break;
                case "情感":
                    tval = "11";
                    break;
                case "促销":
                    tval = "12";
                    break;
                case "彩铃":
                    tval = "13";
                    break;
                case "搞笑":
                    tval = "14";
                    break;
                case "模仿":
                    tval = "15";
                    break;
                case "专题":
                    tval = "16";
                    break;
                case "我的":
                    tval = "my";
                    break;
                case "收藏":
                    tval = "shoucang";
                    break;
                default:
                    tval = "";
                    break;
            }
            var personFilter = new AuditionPersonFilter2(type, keyword, tval);
            // Replacing the Filter makes the view re-evaluate every item at once.
            view.Filter = new Predicate<object>(personFilter.FilterItem);
        }
        /// <summary>
        /// 试听搜索框回车搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    // Enter runs the same path as the search button.
                    SearchBtn_Click(null, null);
                }
            }
            catch
            {
            }
        }

        private void chooseHLink_Click(object sender, RoutedEventArgs e)
        {
            // true stops any preview and tells the dub page to close its popup.
            chooseFyr(true);
        }
        /// <summary>
        /// 选择发音人
        /// </summary>
        /// <param name="isClosePopup"></param>
        private void chooseFyr(bool isClosePopup)
        {
            try
            {
                // Playback is stopped only when the popup closes; a double-click keeps the preview
                // running.
                if (mediaPlayer != null)
                {
                    if (isClosePopup)
                    {
                        mediaPlayer.Stop();
                    }
                }
                AuditionPerson fi = dataGrid.SelectedItem as AuditionPerson;
                if (fi == null)
                {
                    // With no selection the first row is used; if the filtered grid is empty, the
                    // selection stays null and the user is told.
                    dataGrid.SelectedIndex = 0;
                    fi = (AuditionPerson)dataGrid.SelectedItem;
                }
                if (fi == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                // Passes the voice and the close flag on to the dub page.
                dubPage_.setFyr(fi, isClosePopup);
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// 试听文本，播放线上（本地）试听Mp3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //选中行data
                AuditionPerson fi = dataGrid.SelectedItem as AuditionPerson;
                if (fi == null)
                {
                    dataGrid.SelectedIndex = 0;
                    fi = (AuditionPerson)dataGrid.SelectedItem;
                }
                if (fi == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                // The old player is stopped and closed before a new one is made, so two previews
                // never overlap.
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
                mediaPlayer = new MediaPlayer();
                // Cache path relative to the working directory, for example id "x1" gives
                // "audition//x1.mp3"; the download below writes to the same path, so the next
                // preview plays from disk.
                string path = "audition//" + fi.id + ".mp3";
                if (!File.Exists(path))
                {
                    // Remote layout: the configured base URL, then "/试听/", then the id and ".mp3".
                    string webPath = Settings.Default.AuditionFilesUrl + "/试听/" + fi.id + ".mp3";
                    downLoadMediaFile(webPath, path,fi);
                }
                else
                {
                    mediaPlayer.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                    mediaPlayer.Play();
                }               
            }
            catch (System.Exception ee)
            {
                System.Windows.MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// Downloads and plays synchronously on the UI thread. On failure, synthesis runs only when
        /// the server answers 404; any other failure is shown. The synthesized sample is
        /// played, saved as MP3 at filePath and uploaded, so later previews can download it.
        /// </summary>
        private void downLoadMediaFile(string url, string filePath, AuditionPerson vfi)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // A blocking download; the UI waits until it finishes or fails.
                    client.DownloadFile(new Uri(url), filePath);
                }
                mediaPlayer.Open(new Uri(filePath, UriKind.RelativeOrAbsolute));
                mediaPlayer.Play();
            }
            catch (Exception ee)
            {
                // Only an HTTP 404 means the server has no sample for this voice; other errors,
                // such as no network, go to the message box.
                if ((ee as WebException)?.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
                {
                    string text = "欢迎使用示例配音专家，我们专注语音识别、语音合成软件，淘宝搜示例科技2017。";
                    KDXFText2SoundParamter paramter = new KDXFText2SoundParamter();
                    paramter.Voice_name = vfi.id;
                    // Fixed mid-range speed and pitch at full volume, so each generated sample
                    // sounds alike.
                    paramter.Speed = 50;
                    paramter.Volume = 100;
                    paramter.Pitch = 50;
                    int totalVolume = 100;
        
                    if (paramter.Voice_name.StartsWith("WebTTSWS_"))
                    {
                        // Voices whose id starts with WebTTSWS_ use "(p1000)" and "(p500)" pause
                        // markup in place of the bracketed second markers.
                        text = text.Replace("[1秒]", "(p1000)").Replace("[0.5秒]", "(p500)");
                    }
                    paramter.Ptext = text;
                    String bgFileName = null;
                    // Runs as an asynchronous delegate off the UI thread; msg and mediaPlayer are
                    // only touched through Dispatcher.BeginInvoke.
                    new Action(()=> {
                        Dispatcher.BeginInvoke(new Action(() => {
                            msg.Content = "合成中...";
                        }), DispatcherPriority.SystemIdle);
                        // Returns the synthesized file path, or null if synthesis threw.
                        string path = doDub(paramter, 100, 40, bgFileName, totalVolume);
                        Dispatcher.BeginInvoke(new Action(() => {
                            msg.Content = "...";
                            // Synthesis failed (path is null) or playback was stopped meanwhile.
                            if (path == null || mediaPlayer == null) return;
                            mediaPlayer.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                            mediaPlayer.Play();
                        }), DispatcherPriority.SystemIdle);
                        //临时文件转换为mp3并上传服务器，使用时从服务器下载．
                        if (!(path.EndsWith(".mp3", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            using (var reader = new WaveFileReader(path))
                            {
                                using (var writer = new LameMP3FileWriter(filePath, reader.WaveFormat, LAMEPreset.ABR_128))
                                {
                                    reader.CopyTo(writer);
                                }
                            }
                        }
                        else
                        {
                            //拷贝一次，避免MP3正在被播放，无法操作的问题．
                            File.Copy(path, filePath);
                        }
                        // Uploads the cached MP3 under the same "试听/" key that playHLink_Click
                        // downloads from.
                        PutObjectSample.PutObjectFromFile("drarovio", "试听/" + vfi.id + ".mp3", filePath);
                    }).BeginInvoke(null, null);
                    
                }
                else
                {
                    MessageBox.Show(ee.Message);
                }
            }
        }
        private String doDub(KDXFText2SoundParamter fyrParam, int bgVolume, int bgVolume2, String bgFileName, int totalVolume)
        {
            try
            {
                // A new parameter object with fixed 16000 Hz sample rate, gb2312 text encoding and
                // Rdn 2; only pitch, speed, volume, voice and text come from the caller.
                KDXFText2SoundParamter param = new KDXFText2SoundParamter();
                param.Pitch = fyrParam.Pitch;
                param.Rdn = 2;
                param.Speed = fyrParam.Speed;
                param.Sample_rate = 16000;
                param.Text_encoding = "gb2312";
                param.Voice_name = fyrParam.Voice_name;
                param.Volume = fyrParam.Volume;
                param.Ptext = fyrParam.Ptext;
                Text2Sound text2Sound = new Text2Sound();
                // The part list is shared with the caller's parameter object, and DoText2Sound
                // fills in the output file names.
                param.setAllPart(fyrParam.getAllPart());
                text2Sound.DoText2Sound(param);
                // Result is the first part's file name; any exception, including an empty part
                // list, returns null.
                return param.getAllPart().First().FileName;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stopHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(mediaPlayer!=null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    // Set to null so the synthesis callback in downLoadMediaFile skips playback
                    // after a stop.
                    mediaPlayer = null;
                }          
            }
            catch
            {
            }
        }

        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based: the row at index 0 shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each step has its own try, so a failed preview still lets the voice be chosen.
                playHLink_Click(null, null);
            }
            catch { }
            try
            {
                // false leaves the popup open and the preview playing.
                chooseFyr(false);
            }
            catch { }
        }

        public void SetExtraData(object extraData)
        {
            if (extraData != null)
            {
                // A value that is not a DubPage leaves dubPage_ null.
                dubPage_ = extraData as DubPage;
            }
        }
        /// <summary>
        /// 收藏发音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shoucangHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //选中行data
                AuditionPerson fi = dataGrid.SelectedItem as AuditionPerson;
                if (fi == null)
                {
                    return;
                }
                // Three cases: no tags yet, so it becomes a favourite; already a favourite, so it
                // is removed; other tags present, so ";shoucang" is appended.
                if (fi.remark2 == null)
                {
                    fi.remark2 = "shoucang";
                    // Appending to "" gives ";a" for id "a"; the empty first entry never equals an
                    // id, so it does no harm.
                    shoucangs = shoucangs + ";" + fi.id;
                    TxtUtil.Write(Environment.CurrentDirectory + "//shoucang.data", shoucangs);
                }
                else if(fi.remark2.Contains("shoucang"))
                {
                    // Clears both the ";shoucang" suffix and a bare "shoucang"; for example
                    // "my;shoucang" becomes "my".
                    fi.remark2 = fi.remark2.Replace(";shoucang", "").Replace("shoucang", "");
                    // Deletes every entry equal to the id, leaving the other ids whole.
                    shoucangs = string.Join(";", shoucangs.Split(';').Where(s => s != fi.id));
                    // Example: ";a;b" without "a" becomes ";b". Each change is written straight to
                    // the file.
                    TxtUtil.Write(Environment.CurrentDirectory + "//shoucang.data", shoucangs);
                }
                else
                {
                    fi.remark2 = fi.remark2 + ";shoucang";
                    shoucangs = shoucangs + ";" + fi.id;
                    TxtUtil.Write(Environment.CurrentDirectory + "//shoucang.data", shoucangs);
                } 
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if(mediaPlayer!=null)
            {
                // Only stops; the player is not closed and stays available when the page comes
                // back.
                mediaPlayer.Stop();
            }
        }
    }
}
