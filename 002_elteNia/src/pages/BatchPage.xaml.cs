/*
 * Runs batch text-to-speech: the user picks .txt, .doc or .docx files, a voice, background music,
 * speed and pitch, and each file becomes a WAV saved beside it. Init and InitFyr fill the combo
 * boxes, addFileBtn_Click fills the grid's Works list, and transformBtn_Click checks registration
 * and version, copies the combo selections into fields, then runs doDub on a background thread.
 * doDub hands each file to doDubOne, which reads the text, synthesizes it, mixes or joins the
 * audio and copies out.wav to the result path. Worker code reaches the UI only through showMsg and
 * ChangeUI, which post to the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using elteNia.business;
using elteNia.model;
using elteNia.Properties;
using elteNia.util;
using elteNia.windows;

namespace elteNia.pages
{
    /// <summary>
    /// BatchPage.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPage : Page
    {
        /// <summary>
        /// Speed passed to the synthesizer; overwritten from yusuComBox on every run, so 50 only
        /// matters before the first run.
        /// </summary>
        private int yusu = 50;
        /// <summary>
        /// Pitch passed to the synthesizer; overwritten from yudiaoComBox on every run.
        /// </summary>
        private int yudiao = 50;

        /// <summary>
        /// Rows shown in dataGrid and walked by doDub; null until files are added, and replaced,
        /// not appended to, on each add.
        /// </summary>
        private ObservableCollection<Works> _li;

        /// <summary>
        /// Makes Page_Loaded run Init once, so navigating back to the page keeps the current combo
        /// selections.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Voice id of the selected item, captured on the UI thread before the worker starts.
        /// </summary>
        private String voiceName;
        /// <summary>
        /// DataContext of the selected background item: "wbjyy" for no music, otherwise a path
        /// handed to the mixer.
        /// </summary>
        private String bgMusic;

        /// <summary>
        /// Keys of a user-configured voice, or null when a built-in voice from App.fyrBatch is
        /// chosen.
        /// </summary>
        ServerKeyAndSecret skas;

        /// <summary>
        /// Voices InitFyr accepted from the local settings; notSelf and notSelfOr35 treat these ids
        /// as always allowed.
        /// </summary>
        List<AuditionPerson> selfPerson;

        public BatchPage()
        {

            InitializeComponent();

        }

        /// <summary>
        /// Each pick replaces the whole list, so files chosen earlier drop out of the batch.
        /// Extensions are stored with the dot, for example ".docx", as getContent expects.
        /// </summary>
        private void addFileBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String[] files = CommonTools.chooseFile("可选文件|*.doc;*.docx;*.txt;", true);
                _li = new ObservableCollection<Works>();
                foreach (String file in files)
                {
                    Works works = new Works();
                    works.FileName = file;
                    works.Type = Path.GetExtension(file);
                    works.Status = "新添加";
                    _li.Add(works);
                }
                dataGrid.ItemsSource = _li;
            }
            catch (Exception ex)
            {
                msgLabel.Content = ex.Message;
            }
        }

        /// <summary>
        /// Rebuilds the voice list after the settings dialog closes, because that dialog can change
        /// which local voices are checked. Errors are ignored.
        /// </summary>
        private void setBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks the event handled, which matters when textBlock_MouseDown forwards a mouse
                // event here.
                e.Handled = true;
                AuditionSetWindow w = new AuditionSetWindow() { WindowStartupLocation = WindowStartupLocation.CenterScreen };
                w.ShowDialog();
                InitFyr();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Voice list order: accepted local voices, then a separator whose DataContext is the
        /// string "test", then every row of App.fyrBatch. The first entry is selected.
        /// </summary>
        private void InitFyr()
        {
            try
            {
                List<ComboBoxItem> fyrList = new List<ComboBoxItem>();
             
                bool ischecked = false;
                List<AuditionPerson> list = App.ReadLocalInit();

                selfPerson = new List<AuditionPerson>();

                foreach (AuditionPerson ap in list)
                {
                    // A local voice is offered only if it is checked and has an appId.
                    if (!ap.ischecked || String.IsNullOrWhiteSpace(ap.appId)) continue;
                    // It also needs a secretKey or an appKey, unless its id marks an
                    // "ifly_offline_" voice, which is offered without keys.
                    if (String.IsNullOrWhiteSpace(ap.secretKey) && !ap.id.StartsWith("ifly_offline_") && String.IsNullOrWhiteSpace(ap.appKey)) continue;  
                    ComboBoxItem cb = new ComboBoxItem();
                    cb.Content = ap.name;
                    cb.DataContext = ap;
                    fyrList.Add(cb);
                    ischecked = true;

                    selfPerson.Add(ap);

                }

                // The separator appears only when at least one local voice was added.
                if (list.Count > 0 && ischecked)
                {
                    ComboBoxItem cb = new ComboBoxItem();
                    cb.Content = "------------";
                    cb.DataContext = "test";
                    fyrList.Add(cb);
                }

                // App.fyrBatch has two columns: column 0 is the voice id used as DataContext and
                // column 1 is the display text. For example, a Length of 40 gives 20 rows.
                int len = App.fyrBatch.Length / 2;

                for (int i = 0; i < len; i++)
                {
                    ComboBoxItem cb = new ComboBoxItem();
                    cb.Content = App.fyrBatch[i, 1];
                    cb.DataContext = App.fyrBatch[i, 0];
                    fyrList.Add(cb);
                }

                fyrComBox.ItemsSource = fyrList;
                if (fyrList.Count > 0)
                {
                    fyrComBox.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Three stages: work out the voice and keys, check registration and version, then start
        /// the batch. Only voices whose id starts with "ifly_offline_" skip the checks.
        /// </summary>
        private void transformBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isped = false;
            try
            {
                // For a built-in item, DataContext is a string, so "as" yields null and ap.id
                // throws. The catch then takes the string as the voice id.
                AuditionPerson ap = ((ComboBoxItem)fyrComBox.SelectedItem).DataContext as AuditionPerson;
                voiceName = ap.id;
                skas = new ServerKeyAndSecret();
                skas.voiceName = ap.id;
                skas.appId = ap.appId;
                skas.appKey = ap.appKey;
                skas.secretKey = ap.secretKey;
                // isped records that a user-configured voice was chosen; it lets a user without
                // 标准版 or 高级版 through the membership check below.
                isped = true;
            }
            catch
            {
                skas = null;
                voiceName = ((ComboBoxItem)fyrComBox.SelectedItem).DataContext.ToString();
                isped = false;
            }

            if (!voiceName.StartsWith("ifly_offline_"))
            {

                if (!Settings.Default.isRegistered)
                {
                    MessageBox.Show("未注册用户不支持批量合成");
                    RegisterWindow rw = new RegisterWindow();
                    rw.Owner = Application.Current.MainWindow;
                    rw.ShowDialog();
                    return;
                }

                // This test uses the version stored from an earlier check, before the server is
                // asked below.
                if ("标准版".Equals(Settings.Default.Version))
                {
                    MessageBox.Show("标准版暂不支持批量合成");
                    return;
                }

                if (Settings.Default.isRegistered)
                {
                    // Asks the server for the current status; any reply without "success" counts
                    // as logged out.
                    String status = OperateHttpWeb.Verification();
                    if (status.IndexOf("success") == -1)
                    {
                        MessageBox.Show("您已经退出登录，请重新注册/登录");
                        return;
                    }
                    // Stores the version the reply reports; isRightPerson later reads it when
                    // deciding which voices each part may use.
                    if (status.Contains("标准版"))
                    {
                        Settings.Default.Version = "标准版";
                    }
                    else if (status.Contains("高级版"))
                    {
                        Settings.Default.Version = "高级版";
                    }
                    else if (status.Contains("游客"))
                    {
                        Settings.Default.Version = "免费版";
                    }
                    if (!status.Contains("标准版") && !status.Contains("高级版") && !isped)
                    {
                        MessageBox.Show("请先开通会员");
                        OpenVipWindow exw = new OpenVipWindow();
                        exw.ShowDialog();
                        return;
                    }

                }

            }


            msgLabel.Content = "正在合成...长时间不出结果请点击这里";
            addFileBtn.IsEnabled = false;
            transformBtn.IsEnabled = false;
            // Combo values are read here on the UI thread, because doDub runs on another thread
            // and must not touch controls. Each DataContext must be a number string for int.Parse.
            bgMusic = ((ComboBoxItem)bgMusicComBox.SelectedItem).DataContext.ToString();
            yusu = int.Parse(((ComboBoxItem)yusuComBox.SelectedItem).DataContext.ToString());
            yudiao = int.Parse(((ComboBoxItem)yudiaoComBox.SelectedItem).DataContext.ToString());
            // Invoking the delegate asynchronously runs doDub on a thread-pool thread. The buttons
            // stay disabled until the posted callback re-enables them and counts the run in
            // TryNum.
            new Action(() =>
            {
                doDub();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    addFileBtn.IsEnabled = true;
                    transformBtn.IsEnabled = true;
                    Settings.Default.TryNum++;
                    Settings.Default.Save();
                }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            }).BeginInvoke(null, null);
        }

        private void doDub()
        {
            try
            {
                showMsg("开始...");
                // _li is null until files have been added. The resulting exception is caught below
                // and shown as the message.
                // The batch walks a copy of the list, so deleting a row meanwhile does not end it.
                foreach (Works w in new List<Works>(_li))
                {

                    doDubOne(w);

                }
                showMsg("结束");
            }
            catch (Exception e)
            {
                showMsg(e.Message);
            }
        }

        /// <summary>
        /// Handles one row. Any exception becomes the row's Status and the message label, and the
        /// batch goes on with the next file.
        /// </summary>
        private void doDubOne(Works w)
        {
            try
            {
                String content = getContent(w);
                KDXFText2SoundParamter kp = new KDXFText2SoundParamter();
                kp.Pitch = yudiao;
                kp.Rdn = 2;//发音人数字音标处理策略 1：自动判断处理，如果不确定将采用拼音的方式 2：所有的数字都采用音标的方式 3：所有的数字都采用拼音的方式。
                kp.Speed = yusu;//语速
                // 16 kHz sample rate with gb2312 text encoding, passed to the synthesizer
                // unchanged for every file.
                kp.Sample_rate = 16000;
                kp.Text_encoding = "gb2312";  //gb2312,gbk,utf8,utf-16le,big5 默认 utf8
                kp.Voice_name = voiceName;

                kp.ServerKeyAndSecret = skas;

                kp.Volume = 100;
                kp.Ptext = content;


                // Name given to the mixer as the voice input, alongside the text-to-speech output
                // of DoText2Sound.
                String file = "tts_sample.wav";
                Text2Sound cii = new Text2Sound();
                kp.setAllPart(kp.getAllPart());

                // The version check runs on the parts from getAllPart; a refused file keeps its
                // previous Status and gets no result file.
                if (!isRightPerson(kp.getAllPart()))
                {
                    MessageBox.Show("包含不在权限范围内的发音人");
                    return;
                }
                showMsg(w.FileName + "开始配音...");
                w.Status = "合成中...";
                ChangeUI();
                cii.DoText2Sound(kp);
                showMsg(w.FileName + "干音完成...");

                MixProperties mix = new MixProperties();
                mix.FileName = file;
                mix.Volume = 100;

                MixProperties mix2 = new MixProperties();

                bool isJoin = true;
                mix2.FileName = null;
                // "wbjyy" is the no-music key set in Init. Then the parts are only joined;
                // otherwise bgMusic is mixed in as a second input.
                if (bgMusic.Equals("wbjyy"))
                {
                    w.Status = "拼接...";
                    ChangeUI();
                    
                }
                else
                {
                    w.Status = "加背景音乐...";
                    ChangeUI();
                    isJoin = false;
                    mix2.FileName = bgMusic;
                }
                mix2.Volume = 40;
                mix2.Volume2 = 40;

                MixSoundAndBackground msb = new MixSoundAndBackground(mix, mix2);
                // Major version 6 or higher gets doMix, and older Windows gets doMix4XP.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    msb.doMix(kp.getAllPart(), isJoin);
                }
                else
                {
                    msb.doMix4XP(kp.getAllPart(), isJoin);
                }

                if (isJoin)
                {
                    showMsg(w.FileName + "拼接完成...");
                }
                else
                {
                    showMsg(w.FileName + "添加背景音乐完成...");
                }
                w.Status = "导出...";
                ChangeUI();

                // The mixer's result is read from out.wav in the current directory, which is why
                // the music dialogs restore Environment.CurrentDirectory.
                String mixFile = Environment.CurrentDirectory + "\\out.wav";
                String targetFile = w.FileName + "-合成结果.wav";
                // Any old result is deleted first because File.Copy without the overwrite flag
                // throws if the target exists.
                if (File.Exists(targetFile))
                {
                    File.Delete(targetFile);
                }
                if (targetFile.EndsWith(".wav"))
                {
                    File.Copy(mixFile, targetFile);
                }
                showMsg(w.FileName + "制作完成");
                w.Status = "完成";
                ChangeUI();

            }
            catch (Exception ex)
            {
                w.Status = ex.Message;
                ChangeUI();
                showMsg(ex.Message);
            }
        }

        /// <summary>
        /// Chooses the reader from the stored extension, ignoring case. Any other type returns null
        /// as the text.
        /// </summary>
        private String getContent(Works w)
        {
            if (w.Type.ToLower().EndsWith(".txt"))
            {
                return TxtUtil.TxtRead(w.FileName);
            }
            else if (w.Type.ToLower().EndsWith(".doc")
                || w.Type.ToLower().EndsWith(".docx")
                    )
            {
                return WordUtil.WordRead(w.FileName);
            }

            return null;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                Init();
                isFirst = false;
            }
        }

        /// <summary>
        /// Fills the voice, background music, speed and pitch combo boxes.
        /// </summary>
        private void Init()
        {
            InitFyr();

            List<ComboBoxItem> bgList = new List<ComboBoxItem>();
            ComboBoxItem bgcb = new ComboBoxItem();
            bgcb.Content = "--无背景音乐--";
            bgcb.DataContext = "wbjyy";
            bgList.Add(bgcb);
            // App.bg has three columns: column 0 is shown and column 2 becomes the value passed to
            // the mixer; column 1 is not read here.
            int len = App.bg.Length / 3;
            for (int i = 0; i < len; i++)
            {
                bgcb = new ComboBoxItem();
                bgcb.Content = App.bg[i, 0];
                bgcb.DataContext = App.bg[i, 2];
                bgList.Add(bgcb);
            }

            bgMusicComBox.ItemsSource = bgList;
            if (bgList.Count > 0)
            {
                bgMusicComBox.SelectedIndex = 0;
            }

            // Two lists of separate items are built because one ComboBoxItem can belong to only
            // one ComboBox.
            List<ComboBoxItem> percentList = new List<ComboBoxItem>();
            List<ComboBoxItem> percentList2 = new List<ComboBoxItem>();
            // Values run from 0 to 100 inclusive (101 items), and each index equals its value, so
            // index 50 selects the value 50.
            for (int i = 0; i < 100 + 1; i++)
            {
                ComboBoxItem percentcb = new ComboBoxItem();
                percentcb.Content = i;
                percentcb.DataContext = i;
                percentList.Add(percentcb);

                ComboBoxItem percentcb2 = new ComboBoxItem();
                percentcb2.Content = i;
                percentcb2.DataContext = i;
                percentList2.Add(percentcb2);
            }

            yusuComBox.ItemsSource = percentList2;
            yudiaoComBox.ItemsSource = percentList;
            yusuComBox.SelectedIndex = 50;
            yudiaoComBox.SelectedIndex = 50;

        }

        /// <summary>
        /// Safe to call from the worker: the update is queued on the Dispatcher at SystemIdle
        /// priority.
        /// </summary>
        private void showMsg(String msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                msgLabel.Content = msg;
                // This one error also shows a message box and opens a help page; a failure to open
                // the page is ignored.
                if(msg.StartsWith("Wrong Local header signature"))
                {
                    MessageBox.Show(msg);
                    try
                    {
                        System.Diagnostics.Process.Start(App.getMyWebsite() + "/helpDub.html?Wrong Local header signature");
                    }
                    catch { }
                }
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes the grid read every row again, so the new
        /// Status values appear. msg replaces the label only when it is not blank.
        /// </summary>
        private void ChangeUI(String msg = null)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                dataGrid.ItemsSource = null;
                dataGrid.ItemsSource = _li;
                if (!String.IsNullOrWhiteSpace(msg))
                {
                    msgLabel.Content = msg;
                }
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        /// <summary>
        /// With no selection the first row is selected and used; the result is opened with its
        /// default program.
        /// </summary>
        private void playHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works w = dataGrid.SelectedItem as Works;
                if (w == null)
                {
                    dataGrid.SelectedIndex = 0;
                    w = (Works)dataGrid.SelectedItem;
                }
                if (w == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                String targetFile = w.FileName + "-合成结果.wav";
                if (!File.Exists(targetFile))
                {
                    MessageBox.Show("合成结果不存在");
                    return;
                }
                System.Diagnostics.Process.Start(targetFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same row choice as playHLink_Click; Explorer's "/select," argument opens the folder with
        /// the result file highlighted.
        /// </summary>
        private void openHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Works w = dataGrid.SelectedItem as Works;
                if (w == null)
                {
                    dataGrid.SelectedIndex = 0;
                    w = (Works)dataGrid.SelectedItem;
                }
                if (w == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }
                String targetFile = w.FileName + "-合成结果.wav";
                if (!File.Exists(targetFile))
                {
                    MessageBox.Show("合成结果不存在");
                    return;
                }
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("Explorer.exe");
                psi.Arguments = " /select," + targetFile;
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Removes only the selected row and does nothing to result files on disk. Errors,
        /// including a missing list, are ignored.
        /// </summary>
        private void deleteHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Works w = dataGrid.SelectedItem as Works;
                if (w == null)
                {
                    MessageBox.Show("请先选择要删除的列");
                    return;
                }
                foreach (Works sw in _li)
                {
                    if (sw.Equals(w))
                    {
                        _li.Remove(w);
                        // The break is needed: changing _li inside its own foreach would make the
                        // next step throw.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// On Windows 6 and later, a file counts as readable if MediaFoundationReader can open it;
        /// the reader is disposed at once. Older systems accept any file without a check.
        /// </summary>
        private bool TryOpenInputFile(String file)
        {
            bool input_file_ok = false;
            try
            {
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    using (NAudio.Wave.MediaFoundationReader reader = new NAudio.Wave.MediaFoundationReader(file))
                    {
                        input_file_ok = true;
                    }
                }
                else
                {
                    input_file_ok = true; ;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Not a supported input file ({0})", e.Message));
            }
            return input_file_ok;
        }

        /// <summary>
        /// Only registered users can add their own music. It is copied into the "other" folder
        /// under the working directory and added as an extra, selected background entry.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

            if (!Settings.Default.isRegistered)
            {
                MessageBox.Show("未注册用户不能自定义背景音乐");
                RegisterWindow rw = new RegisterWindow();
                rw.Owner = Application.Current.MainWindow;
                rw.ShowDialog();
                return;
            }
            // The dialog can change the process's current directory, so it is saved here and
            // restored on every exit path, because doDubOne finds out.wav relative to it.
            String basePath = Environment.CurrentDirectory;
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "音频文件(*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma;";
            if (openFileDialog.ShowDialog() == false || !TryOpenInputFile(openFileDialog.FileName))
            {
                Environment.CurrentDirectory = basePath;
                return;
            }
            // The copy overwrites any earlier file of the same name in the "other" folder; a file
            // picked from that folder itself is used as it is. A failed copy is shown and changes
            // nothing.
            try
            {
                if (!string.Equals(Path.GetFullPath(openFileDialog.FileName), Path.GetFullPath(basePath + "\\other\\" + openFileDialog.SafeFileName), StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(openFileDialog.FileName, basePath + "\\other\\" + openFileDialog.SafeFileName, true);
                }
            }
            catch (Exception ex)
            {
                Environment.CurrentDirectory = basePath;
                MessageBox.Show(ex.Message);
                return;
            }



            // The list is rebuilt from App.bg, so an earlier custom or online track is dropped and
            // only this one is added.
            List<ComboBoxItem> bgList = new List<ComboBoxItem>();
            ComboBoxItem bgcb = new ComboBoxItem();
            bgcb.Content = "--无背景音乐--";
            bgcb.DataContext = "wbjyy";
            bgList.Add(bgcb);
            int len = App.bg.Length / 3;
            for (int i = 0; i < len; i++)
            {
                bgcb = new ComboBoxItem();
                bgcb.Content = App.bg[i, 0];
                bgcb.DataContext = App.bg[i, 2];
                bgList.Add(bgcb);
            }

            bgcb = new ComboBoxItem();
            bgcb.Content = openFileDialog.SafeFileName;
            bgcb.DataContext = basePath + "\\other\\" + openFileDialog.SafeFileName;
            bgList.Add(bgcb);



            bgMusicComBox.ItemsSource = bgList;
            bgMusicComBox.SelectedItem = bgcb;
            Environment.CurrentDirectory = basePath;

        }

        /// <summary>
        /// Adds a track picked in the online music window. It is downloaded under its Id followed
        /// by its Name, and the returned path becomes the entry's value.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            sing_broadcast.Pages.AddOnlineMusicWindow aomw = new sing_broadcast.Pages.AddOnlineMusicWindow();
            if (aomw.ShowDialog() == false)
            {
                return;
            }
            sing_broadcast.Model.MusicInfoModel mim = aomw.SelectedMusicInfoModel;
            String file = sing_broadcast.CMediaPlayer.GetInstance().MusicDownload(mim.Url, mim.Id + mim.Name);
            List<ComboBoxItem> bgList = new List<ComboBoxItem>();
            ComboBoxItem bgcb = new ComboBoxItem();
            bgcb.Content = "--无背景音乐--";
            bgcb.DataContext = "wbjyy";
            bgList.Add(bgcb);
            // Same rebuild as Init, with the downloaded track added last and selected.
            int len = App.bg.Length / 3;
            for (int i = 0; i < len; i++)
            {
                bgcb = new ComboBoxItem();
                bgcb.Content = App.bg[i, 0];
                bgcb.DataContext = App.bg[i, 2];
                bgList.Add(bgcb);
            }

            bgcb = new ComboBoxItem();
            bgcb.Content = mim.Name;
            bgcb.DataContext = file;
            bgList.Add(bgcb);

            bgMusicComBox.ItemsSource = bgList;
            bgMusicComBox.SelectedItem = bgcb;
        }

        /// <summary>
        /// Clicking the text opens the same settings dialog as the button.
        /// </summary>
        private void textBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            setBtn_Click(sender, e);
        }

        /// <summary>
        /// Goes back in the main window's toolFrame; errors, including a missing main window, are
        /// ignored.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow mw = Window.GetWindow(this) as MainWindow;
                mw.toolFrame.GoBack();
            }
            catch { }

        }

        /// <summary>
        /// Returns true when every part's voice is allowed for the stored version. 高级版 allows all
        /// voices, 标准版 uses notSelfOr35 and 免费版 uses notSelf. Any other version value allows all
        /// voices.
        /// </summary>
        private bool isRightPerson(List<Part> list)
        {
            if ("高级版".Equals(Settings.Default.Version))
            {
                return true;
            }
            else if ("标准版".Equals(Settings.Default.Version))
            {
                foreach (Part part in list)
                {
                    if (notSelfOr35(part))
                        return false;
                }
            }
            else if ("免费版".Equals(Settings.Default.Version))
            {
                foreach (Part part in list)
                {
                    if (notSelf(part))
                        return false;
                }
            }

            return true;

        }

        /// <summary>
        /// True only for a part that names a voice not among selfPerson. A part with no param or a
        /// blank voice name passes.
        /// </summary>
        private bool notSelf(Part part)
        {
            if (part.param == null) return false;
            if (String.IsNullOrWhiteSpace(part.param.Voice_name)) return false;

            foreach (AuditionPerson ap in selfPerson)
            {
                if (part.param.Voice_name.Equals(ap.id)) return false;
            }

            return true;
        }

        /// <summary>
        /// Like notSelf, but the ids in the first 14 rows of App.fyrBatch are also allowed.
        /// </summary>
        private bool notSelfOr35(Part part)
        {
            if (part.param == null) return false;
            if (String.IsNullOrWhiteSpace(part.param.Voice_name)) return false;

            foreach (AuditionPerson ap in selfPerson)
            {
                if (part.param.Voice_name.Equals(ap.id)) return false;
            }
            for (int i = 0; i < 14; i++)
            {
                if (part.param.Voice_name.Equals(App.fyrBatch[i, 0])) return false;
            }

            return true;
        }

    }
}
