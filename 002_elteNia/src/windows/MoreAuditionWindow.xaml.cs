/*
 * Shows the extra voices offered by the server and lets the user tick which ones to keep, search
 * them and preview them. On load, InitAuditionSet posts to the server, parses the list into _li,
 * copies ischecked from the encrypted local file by id, and binds _li and its default view to the
 * grid. The category radio buttons and the search box both call filterData, which replaces
 * view.Filter with a new AuditionPersonFilter2. The OK button encrypts all of _li back into
 * moreAuditionSet.data, which ReadLocalInit reads on the next load. The play link caches one mp3
 * per voice id under audition and plays it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;
using elteNia.model;
using elteNia.api;
using elteNia.Properties;
using elteNia.Server.detail;
using elteNia.util;

namespace elteNia.windows
{
    /// <summary>
    /// Interaction logic for MoreAuditionWindow.xaml
    /// </summary>
    public partial class MoreAuditionWindow : Window
    {
        /// <summary>
        /// A fresh player is made for each preview, and the stop link releases it.
        /// </summary>
        private System.Windows.Media.MediaPlayer mediaPlayer;
        private ObservableCollection<AuditionPerson> _li;
        /// <summary>
        /// Assigned only in InitAuditionSet. Until then filterData fails with a null reference, and
        /// its callers swallow that.
        /// </summary>
        private System.Windows.Data.ListCollectionView view;
        /// <summary>
        /// The current category label. RadioButton_Checked sets it, and filterData switches on it.
        /// </summary>
        private string _type="全部";
        public MoreAuditionWindow()
        {
            InitializeComponent();
            
        }
        /// <summary>
        /// Header checkbox: copies its state to the ischecked flag of every row, and to the
        /// first-column checkbox of each row that has a container; any exception ends the loop
        /// silently.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGrid.SelectAll();
                System.Windows.Controls.CheckBox checkbox = (System.Windows.Controls.CheckBox)sender;
                for (int i = 0; i < dataGrid.Items.Count; i++)
                {
                    ((AuditionPerson)dataGrid.Items[i]).ischecked = checkbox.IsChecked == true;
                    DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (row == null) continue;
                    ((CheckBox)dataGrid.Columns[0].GetCellContent(row)).IsChecked = checkbox.IsChecked;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Mirrors CheckBox_Checked but clears the selection. Because IsChecked is false here,
        /// every row's ischecked becomes false.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGrid.UnselectAll();
                System.Windows.Controls.CheckBox checkbox = (System.Windows.Controls.CheckBox)sender;

                for (int i = 0; i < dataGrid.Items.Count; i++)
                {
                    ((AuditionPerson)dataGrid.Items[i]).ischecked = checkbox.IsChecked == true;
                    DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (row == null) continue;
                    ((CheckBox)dataGrid.Columns[0].GetCellContent(row)).IsChecked = checkbox.IsChecked;
                }
            }
            catch
            {

            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving is refused when Settings.Default.Version equals this edition label.
                if ("标准版".Equals(elteNia.Properties.Settings.Default.Version))
                {
                    MessageBox.Show("标准版不能扩展发音人");
                    return;
                }
                // The whole list is serialised, unticked rows included. On reload, ReadLocalInit
                // uses only each entry's id and ischecked.
                String setjs = JsonConvert.SerializeObject(_li);
                //加密
                var password = EncryptUtil.GetMd5Str_16(elteNia.Properties.Settings.Default.RegisterCode);
                setjs = AESUtil.AesEncrypt(setjs, password);
                String fileurl = Environment.CurrentDirectory + "//moreAuditionSet.data";
                if (System.IO.File.Exists(fileurl))
                {
                    System.IO.File.Delete(fileurl);
                }
                // Encoding.Default must match the StreamReader in ReadLocalInit, or the decrypted
                // text will not parse.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(fileurl, false, Encoding.Default);
                sw.Write(setjs);
                sw.Flush();
                sw.Close();
                msgTB.Text = "保存成功";
            }
            catch (Exception ex)
            {
                // Failures go to the console and replace msgTB's previous text.
                Console.WriteLine(ex.Message);
                msgTB.Text = ex.Message;
            }
        }

        private void playHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, row 0 of the current view is selected and used. If the
                // grid is empty, SelectedItem stays null and the message below appears.
                AuditionPerson audition = dataGrid.SelectedItem as AuditionPerson; 
                if (audition == null)
                {
                    dataGrid.SelectedIndex = 0; audition=(AuditionPerson)dataGrid.SelectedItem;
                }
                if (audition == null)
                {
                    System.Windows.MessageBox.Show("没有音频文件");
                    return;
                }

                // Releasing the previous player first means two previews never overlap.
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
                mediaPlayer = new MediaPlayer();
                // The relative path resolves against the current directory. A file that already
                // exists is reused and not downloaded again.
                var path = "audition//" + audition.id + ".mp3";
                if (!System.IO.File.Exists(path))
                {
                    // The download is synchronous, so the window waits until it finishes. A failed
                    // download throws into the catch, which shows the message before anything
                    // plays.
                    downLoadMediaFile(Settings.Default.MediaUrl + "/%E8%AF%95%E5%90%AC/" + audition.id + ".mp3", path);
                }

                mediaPlayer.Open(new Uri(path, UriKind.RelativeOrAbsolute));
                mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
        private static void downLoadMediaFile(String url, String name)
        {
            using (System.Net.WebClient webClient = new System.Net.WebClient())
            {
                webClient.DownloadFile(new Uri(url), name);
            }
        }
        /// <summary>
        /// Stops and releases the player. If nothing is playing, this does nothing.
        /// </summary>
        private void stopHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitAuditionSet();
        }
        /// <summary>
        /// Fills _li from the server, restores the saved ticks, binds the grid and creates the
        /// filterable view. Window_Loaded is the only caller.
        /// </summary>
        private void InitAuditionSet()
        {

            String url = "/dubDubber/selectByMachine";
            var pas = new Dictionary<string, string>();
            pas.Add("machine", "1");
            pas.Add("registerCode", elteNia.Properties.Settings.Default.RegisterCode);

            String ismoto = "morePC";
            pas.Add("ttype", ismoto);
            // The reply body is expected to be a JSON array of voices.
            var bn = JsonConvert.DeserializeObject<List<AuditionPerson>>(ApiUtil.post(url, pas));
            _li = new ObservableCollection<AuditionPerson>();
            foreach (AuditionPerson model in bn)
            {
                // emotion holds a nested JSON string, which is parsed into the emotions list.
                // Entries with a blank emotion keep whatever emotions they already had.
                if (!string.IsNullOrWhiteSpace(model.emotion))
                {
                    var emotions= JsonConvert.DeserializeObject<List<AuditionPersonEmotion> >(model.emotion);
                    model.emotions = emotions;
                }
                // A null name becomes "" so that later Contains calls on it do not throw.
                model.name = model.name == null ? "" : model.name;
                {
                    _li.Add(model);
                }
            }
            // For each server voice, the first saved entry with the same id supplies ischecked.
            // Voices missing from the file keep the value from the server JSON. For example, if
            // the file has {id 7, ticked} and the server sends ids 7 and 9, then 7 shows ticked
            // and 9 keeps the server's value.
            var befores= ReadLocalInit();
            foreach (var item1 in _li)
            {
                foreach (var item2 in befores)
                {
                    if (item2.id.Equals(item1.id))
                    {
                        item1.ischecked = item2.ischecked;break;
                    }
                }
            }

            dataGrid.ItemsSource = _li;
            this.DataContext = _li;
            // The default view of an ObservableCollection is a ListCollectionView. Filters set on
            // it change what the grid shows, because the grid is bound to the same collection.
            view = (ListCollectionView)CollectionViewSource.GetDefaultView(_li);
            view.CurrentChanged += new EventHandler(view_CurrentChanged);
            
            // Called once by hand so the handler also runs for the initial current item. It only
            // writes to the console.
            view_CurrentChanged(this, null);
        }
        private void view_CurrentChanged(object sender, EventArgs e)
        {
            Console.WriteLine("view_CurrentChanged");
        }
        /// <summary>
        /// If the file is missing, fails to decrypt or does not parse, the exception is swallowed
        /// and an empty list is returned, so the first run shows the server's flags unchanged.
        /// </summary>
        private List<AuditionPerson> ReadLocalInit()
        {
            
                try
                {
                    String fileurl = Environment.CurrentDirectory + "//moreAuditionSet.data";
                    System.IO.StreamReader sr = new System.IO.StreamReader(fileurl, Encoding.Default);
                    String setjs = sr.ReadToEnd();
                    sr.Close();
                    //解密
                    var password = EncryptUtil.GetMd5Str_16(elteNia.Properties.Settings.Default.RegisterCode);
                    setjs = AESUtil.AesDecrypt(setjs, password);
                    return JsonConvert.DeserializeObject<List<AuditionPerson>>(setjs);
                }
                catch(Exception)
                {

                }
            return new List<AuditionPerson>();
        }

        /// <summary>
        /// Stores the chosen label in _type before filtering, so SearchBtn_Click reuses it later.
        /// The current search text is applied together with it.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                string type= (sender as RadioButton).Content.ToString();
                _type = type;
                string keyword = SearchText.Text.Trim();
                filterData(type, keyword);
            }
            catch
            {

            }
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string type = _type;
                string keyword = SearchText.Text.Trim();
                filterData(type, keyword);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Maps _type, not the type argument, to the code that is matched against remark2. Labels
        /// the switch does not know give "". The label itself is still passed on for matching type
        /// and scene.
        /// </summary>
        private void filterData(string type,string keyword)
        {
            string emotion = "";
            switch (_type){
                case "全部":emotion = "";break;
                case "男声": emotion = "male"; break;
                case "女声": emotion = "woman"; break;
                case "解说": emotion = "04"; break;
                case "播报": emotion = "05"; break;
                case "情绪": emotion = "06"; break;
                case "方言": emotion = "07"; break;
                case "童声": emotion = "08"; break;
                case "外语": emotion = "09"; break;
                case "新闻": emotion = "10"; break;
                case "情感": emotion = "11"; break;
                case "促销": emotion = "12"; break;
                case "彩铃": emotion = "13"; break;
                case "搞笑": emotion = "14"; break;
                case "模仿": emotion = "15"; break;
                case "专题": emotion = "16"; break;
                default:emotion = ""; break;
            }
            AuditionPersonFilter2 fl = new AuditionPersonFilter2(type, keyword,emotion);
            // Assigning a new Filter makes the view re-evaluate every item at once.
            view.Filter = new Predicate<object>(fl.FilterItem);
        }

        private void SearchText_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Enter runs the same search as the button. The null arguments are never read.
                    SearchBtn_Click(null, null);
                }
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// filter is the category label, filter2 the search keyword and filter3 the remark2 code that
    /// filterData chose.
    /// </summary>
    public class AuditionPersonFilter2
    {
        private string filter;
        private string filter2;
        private string filter3;
        public AuditionPersonFilter2(string filter,string filter2,string filter3)
        {
            this.filter = filter;
            this.filter2 = filter2;
            this.filter3 = filter3;
        }
        /// <summary>
        /// An item passes when the keyword, if any, appears in name, type or scene, and the
        /// category matches type or scene, or the code matches remark2. Any exception rejects the
        /// item.
        /// </summary>
        internal bool FilterItem(object obj)
        {
            try
            {
                AuditionPerson model = obj as AuditionPerson;
                if (model == null)
                {
                    return false;
                }
                // Blank fields are replaced with "" on the shared model itself, so the change also
                // shows anywhere else that model is used.
                if (String.IsNullOrWhiteSpace(model.remark2))
                {
                    model.remark2 = "";
                }
                if (String.IsNullOrWhiteSpace(model.scene))
                {
                    model.scene = "";
                }
                if (string.IsNullOrWhiteSpace(model.type))
                {
                    model.type = "";
                }
                if (string.IsNullOrWhiteSpace(model.name))
                {
                    model.name = "";
                }
                // Rejects early when a keyword is given and none of name, type or scene contains
                // it.
                if (!string.IsNullOrWhiteSpace(filter2))
                {
                    if (!model.name.Contains(filter2) && !model.type.Contains(filter2) && !model.scene.Contains(filter2))

                        return false;
                }
                // The all-category label becomes "". Since "" is contained in every string, every
                // item then passes the category test. The field keeps this value for later calls
                // on the same filter object.
                if ("全部".Equals(filter))
                {
                    filter = "";
                }
                // For example, with filter "男声" and filter3 "male", an item passes if its type or
                // scene contains that label or its remark2 contains "male". With filter3 "",
                // remark2 contains it, so every item passes the category test.
                if ((model.type.Contains(filter) || model.scene.Contains(filter) || model.remark2.Contains(filter3))
                    && (model.name.Contains(filter2) || model.type.Contains(filter2) || model.scene.Contains(filter2)))
                {
                    return true;
                }
                return false;

            }
            catch
            {

            }
            return false;

        }
    }
}
