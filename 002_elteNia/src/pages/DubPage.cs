/*
 * Turns the text in a rich text editor, plain or as SRT-style cues, into dubbed audio.
 * transformBtn_Click applies the not-read and replacement rules from _readTxtingModel and gathers
 * voice, emotion, slider and background settings into a KDXFText2SoundParamter. It then runs
 * licence and voice-permission checks and starts doDub on a worker thread, which synthesizes,
 * mixes with the background, copies the mixed out.wav under temp\ and logs it in the works table.
 * A MediaPlayer then plays the result and exportBtn_Click can save it. CameraBtn_Click, also run
 * when the main window closes, saves the page state to the works row dub001, temp\content.xml and
 * ReadTxtingModel.json, and Snapshot and Page_Loaded read it back.
 */
namespace elteNia.pages {
    /// <summary>
    /// 配音页
    /// </summary>
    public partial class DubPage : System.Windows.Controls.Page {
        // 是否要合成
        private bool isTransformed = false;
        // 发音人选项列表
        private System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem> fyrlist;
        // 背景类型
        private System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem> bgTypelist;
        // 背景音乐
        private System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem> bglist;

        // 存储自己发音人列表
        private System.Collections.Generic.List<elteNia.model.AuditionPerson> selfPerson;
        // 播放器
        private System.Windows.Media.MediaPlayer mediaPlayer = null;
        /// <summary>
        /// Relative path (other\ plus file name) of the last custom background file the user
        /// picked. setBg uses it to preselect that file, and choosing a built-in background type
        /// clears it.
        /// </summary>
        private string zdyInputFile;
        /// <summary>
        /// True when the dub gets no background music. It is set by the wbjy type or when no
        /// background file is selected at conversion, cleared at every background type change, and
        /// read by doDub on the worker thread.
        /// </summary>
        private bool isWbjy = false;
        /// <summary>
        /// Mirrors zhengshouCheckBox at the moment of conversion or save. doDub passes it to the
        /// mixer, and the saved dub001 row keeps it in the title column as the text True or False.
        /// </summary>
        private bool isNTimes = false;
        /// <summary>
        /// Whether playback restarts at the end. Init loads it from settings and the toggle button
        /// handlers save it again.
        /// </summary>
        private bool isRepeatPlay = false;
        /// <summary>
        /// Ticks once a second while audio is open to move soundSlider. MediaPlayer_MediaOpened
        /// stops it and replaces it for each newly opened file.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;
        // 源文本
        private elteNia.model.ReadTxtingModel _readTxtingModel;
        /// <summary>
        /// Currently chosen voice. InitFyr sets a default, setFyr sets the chooser's pick and
        /// setPerson restores a saved one. transformBtn_Click, isIn35, Button_Click and
        /// CameraBtn_Click read it.
        /// </summary>
        private elteNia.model.AuditionPerson _auditionPerson;
        // 信号量防并发
        private System.Threading.Semaphore _s = new System.Threading.Semaphore(0, 1);
        /// <summary>
        /// Tracks MyPopup's open state so FayinrenBtn_Click can toggle it.
        /// </summary>
        private bool isPopupOpen;
        /// <summary>
        /// True until Init has completed once. While it is true, a background type change that
        /// comes from restoring state skips the file and online music dialogs in
        /// comboBoxBgType_SelectionChanged.
        /// </summary>
        private bool isFirst = true;

        public DubPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. InitBg must fill comboBoxBgType before Snapshot selects a restored
        /// type in it, and both run while isFirst is still true, so the resulting type changes open
        /// no dialogs.
        /// </summary>
        private void Init() {
            InitFyr();
            InitBg();
            Snapshot();
            isRepeatPlay = elteNia.Properties.Settings.Default.isRepeatPlay;
            isRepeatPlayButton.IsChecked = isRepeatPlay;
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            
            // 第一次进入时执行下列代码
            try { 
                // isFirst is cleared only after Init returns. If Init throws, the exception is
                // swallowed and Init runs again on the next Loaded event.
                if (isFirst) {
                    Init();
                    isFirst = false;
                }
            } catch {

            }
            
            // 初始化上次不读的文本
            try {
                // The not-read and replacement lists are read from ReadTxtingModel.json in the
                // working directory. A missing or unreadable file leaves _readTxtingModel as it
                // was, and a file holding null sets it to null.
                string content = elteNia.util.TxtUtil.TxtRead("ReadTxtingModel.json");
                _readTxtingModel = Newtonsoft.Json.JsonConvert.DeserializeObject<elteNia.model.ReadTxtingModel>(content);
            } catch {

            }

            // Subscribes OnMainWindowClosed to the MainWindowClosed message, so closing the main
            // window saves the page state through CameraBtn_Click.
            sing_broadcast.Messenger.Default.Register (
                1,
                new System.Action<int>(OnMainWindowClosed), 
                "MainWindowClosed"
            );
        }

        /// <summary>
        /// CameraBtn_Click is given null sender and args; it does not read them.
        /// </summary>
        private void OnMainWindowClosed(int obj) {
            // 直接执行保存当前版的代码, 保存到works表
            CameraBtn_Click(null, null);
        }

        /// <summary>
        /// 初始化发音人
        /// </summary>
        private void InitFyr() {
            // 设置默认发音人
            try {
                // The default voice is set before the list is built, so a failure later in InitFyr
                // still leaves a usable _auditionPerson. Each call, including the reloads after
                // AuditionSetWindow closes with OK, resets the current voice to this default.
                _auditionPerson = new elteNia.model.AuditionPerson("晓燕女1", "", null);
                _auditionPerson.id = "my_xiaoyan";
            } catch {

            }
            //发音人
            try {
                if(fyrlist == null) {
                    fyrlist = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();
                }
                // Keeps only checked voices that have an appId and also a secretKey, an appKey or
                // an id with the offline prefix. selfPerson is rebuilt on each call and is the
                // list that notSelf and notSelfOr35 compare ids against. fyrlist is created once
                // and grows on each call.
                System.Collections.Generic.List<elteNia.model.AuditionPerson> personList = App.ReadLocalInit(null, 0);
                selfPerson = new System.Collections.Generic.List<elteNia.model.AuditionPerson>();
                foreach(elteNia.model.AuditionPerson p in personList) {
                    if(p.ischecked && !string.IsNullOrWhiteSpace(p.appId)) {
                        if(!string.IsNullOrWhiteSpace(p.secretKey) || p.id.StartsWith("ifly_offline_") || !string.IsNullOrWhiteSpace(p.appKey)) {
                            System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                            item.Content = p.name;
                            item.DataContext = p;
                            fyrlist.Add(item);
                            selfPerson.Add(p);
                        }
                    }
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 初始化背景
        /// </summary>
        private void InitBg() {
            try {
                bgTypelist = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();
                
                // App.bgType is a two-column table of display name and type key, so Length / 2 is
                // its row count; for example, 9 rows give Length 18 and size 9. Selecting index 0
                // below raises comboBoxBgType_SelectionChanged while isFirst is still true.
                int size = App.bgType.Length / 2;
                for(int i = 0; i < size; i++) {
                    System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                    item.Content = App.bgType[i, 0];
                    item.DataContext = App.bgType[i, 1];
                    bgTypelist.Add(item);
                }
                comboBoxBgType.ItemsSource = bgTypelist;
                if(bgTypelist.Count > 0) {
                    comboBoxBgType.SelectedIndex = 0;
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void halfBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            // The bracketed markers stay as plain text in the editor and go into Ptext unchanged.
            // The one exception is the fallback in transformBtn_Click, which rewrites [1秒] and
            // [0.5秒] for WebTTSWS_ voices.
            Insert("[0.5秒]");
        }

        private void oneBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[1秒]");
        }

        private void twoBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[2秒]");
        }

        private void thirtyBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[30秒]");
        }

        private void sixtyBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[60秒]");
        }

        private void transformBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            bool personIsNotExist = false;
            // 获取配置
            elteNia.model.KDXFText2SoundParamter paramter = new elteNia.model.KDXFText2SoundParamter();

            // 获取文字
            string content = GetText(richTextBox);
            // The length limit is tested on the raw trimmed text through CommonTools.GetTxtLen,
            // before not-read parts are removed and before any marker is rewritten.
            if(elteNia.util.CommonTools.GetTxtLen(content.Trim()) > 5000) {
                System.Windows.MessageBox.Show("内容过长,最多5000字");
                return;
            }
            // Removal runs before replacement, so a replacement rule cannot match text that is
            // marked not-read. Both steps are plain substring replaces over the whole text; for
            // example, a rule from 甲 to 乙 changes every 甲.
            if(_readTxtingModel != null) {
                // 去掉不读的部分
                foreach(string notReadTxt in _readTxtingModel.notReadTxts) {
                    content = content.Replace(notReadTxt, "");
                }
                // 替换的部分
                foreach(elteNia.model.ReplaceTxt replaceTxt in _readTxtingModel.replaceTxts) {
                    content = content.Replace(replaceTxt.oldTxt, replaceTxt.newTxt);
                }
            }
            // The cue parse must come before BeautifyContent, which turns line breaks into 。 and
            // would erase the cue structure. For plain text srts is null or empty and the
            // beautified content is synthesized. For cues, the parsed cue texts are used and the
            // beautified content is only checked against the length limit.
            System.Collections.Generic.List<elteNia.model.Srt> srts = ParsingSrt(content);
            content = BeautifyContent(content);

            // 获取发音人
            try {
                elteNia.model.AuditionPerson currentAuditionPerson = _auditionPerson;
                paramter.realName = currentAuditionPerson.name;
                paramter.Voice_name = currentAuditionPerson.id;

                // An emotion is used when the current voice listed any. Its intensity comes from
                // sliderQX, and the voice name gets the category appended; for example, id a with
                // category b becomes a_b.
                if(comboBoxQX.Items.Count > 0) {
                    elteNia.model.AuditionPersonEmotion emotion = ((System.Windows.Controls.ComboBoxItem)comboBoxQX.SelectedItem).DataContext as elteNia.model.AuditionPersonEmotion;
                    emotion.intensity = sliderQX.Value.ToString();
                    paramter.Voice_name = currentAuditionPerson.id + "_" + emotion.category;
                    paramter.emotion = emotion;
                }

                // A voice with its own credentials (typed in 音库设置) carries them, as in BatchPage.
                // personIsNotExist then exempts this conversion from the membership prompt below.
                if(!string.IsNullOrWhiteSpace(currentAuditionPerson.appId)) {
                    elteNia.model.ServerKeyAndSecret serverKeyAndSecret = new elteNia.model.ServerKeyAndSecret();
                    serverKeyAndSecret.voiceName = currentAuditionPerson.id;
                    serverKeyAndSecret.appId = currentAuditionPerson.appId;
                    serverKeyAndSecret.appKey = currentAuditionPerson.appKey;
                    serverKeyAndSecret.secretKey = currentAuditionPerson.secretKey;

                    paramter.ServerKeyAndSecret = serverKeyAndSecret;
                    personIsNotExist = true;
                }
            }catch {
                // Reached when reading the voice or its emotion throws, for example when no
                // emotion item is selected; the voice name falls back to the plain id. Only on
                // this path are [1秒] and [0.5秒] rewritten to (p1000) and (p500), and only for ids
                // with the WebTTSWS_ prefix.
                paramter.Voice_name = _auditionPerson.id;
                paramter.realName = _auditionPerson.name;
                if(paramter.Voice_name.StartsWith("WebTTSWS_")) {
                    content = content.Replace("[1秒]", "(p1000)").Replace("[0.5秒]", "(p500)");
                }
            }
            // Offline-prefixed voices skip every licence and membership check below.
            if(!paramter.Voice_name.StartsWith("ifly_offline_")) {
                // 校验字数
                if(!elteNia.Properties.Settings.Default.isRegistered && content.Length > 60) {
                    System.Windows.MessageBox.Show("未注册用户转换字数不能超过40");
                    new elteNia.windows.RegisterWindow() {
                        Owner = System.Windows.Application.Current.MainWindow,
                    }.ShowDialog();
                    return;
                }
                // 标准版只能选择前35名发音人
                if("标准版".Equals(elteNia.Properties.Settings.Default.Version) && !isIn35()) {
                    System.Windows.MessageBox.Show("标准版只能选择前35位发音人");
                    return;
                }
                
                // 未注册用户不能超过10次
                if(!elteNia.Properties.Settings.Default.isRegistered && elteNia.Properties.Settings.Default.TryNum > 10) {
                    System.Windows.MessageBox.Show("试用次数超过限制，最多10次");
                    new elteNia.windows.RegisterWindow() {
                        Owner = System.Windows.Application.Current.MainWindow,
                    }.ShowDialog();
                    return;
                }

                // 已经注册用户
                if(elteNia.Properties.Settings.Default.isRegistered) {

                    // Verification is a network call made on the UI thread before each online
                    // conversion, and its reply is matched by substring. A reply without success
                    // means the user is logged out. Otherwise any version name it contains
                    // overwrites the saved Version, which isRightPerson reads next.
                    string veri = elteNia.util.OperateHttpWeb.Verification();
                    // 已退出登录
                    if(veri.IndexOf("success") == -1) {
                        System.Windows.MessageBox.Show("您已经退出登录，请重新注册/登录");
                        return;
                    }
                    // 只能期限内的用户使用
                    if(veri.Contains("标准版")) {
                        elteNia.Properties.Settings.Default.Version = "标准版";
                    } else if(veri.Contains("高级版")) {
                        elteNia.Properties.Settings.Default.Version = "高级版";
                    } else if(veri.Contains("游客")) {
                        elteNia.Properties.Settings.Default.Version = "免费版";
                    }
                    // A reply naming neither paid version stops the conversion with the membership
                    // window, unless the current voice brings its own appId.
                    if(!veri.Contains("标准版") && !veri.Contains("高级版")) {
                        if(!personIsNotExist) {
                            System.Windows.MessageBox.Show("请先开通会员");    
                            var w = new elteNia.windows.OpenVipWindow();
                            w.ShowDialog();
                            return;
                        }
                    }
                }
            }
            // From here on the conversion runs. The label text invites a click, which opens the
            // help page through msgLabel_MouseLeftButtonDown.
            msgLabel.Content = "正在转换...长时间不出结果请点击这里";
            // Speed, volume and pitch come from sliderYusu, sliderFyrYinliang and
            // sliderFyrYinliang_Copy, truncated to integers.
            paramter.Speed = (int)sliderYusu.Value;
            paramter.Volume = (int)sliderFyrYinliang.Value;
            paramter.Pitch = (int)sliderFyrYinliang_Copy.Value;

            // Plain text is sent whole in Ptext. Cues become an explicit list of parts with the
            // silent gaps included, and Ptext is set to the marker srt.
            if(srts == null || srts.Count == 0) {
                paramter.Ptext = content;
            } else {
                paramter.Ptext = "srt";
                System.Collections.Generic.List<elteNia.model.Part> parts = new System.Collections.Generic.List<elteNia.model.Part>();
                System.TimeSpan time = System.TimeSpan.Zero;

                // A part with null Text and FileName stands for silence lasting its Time. If the
                // first start time fails to parse, TryParseExact leaves startTime at zero and no
                // leading silence is added.
                elteNia.model.Srt t = System.Linq.Enumerable.First(srts);

                System.TimeSpan startTime = System.TimeSpan.Zero;
                System.TimeSpan.TryParseExact(t.StartTime, "hh\\:mm\\:ss\\,fff", null, out startTime);
                // A first cue that starts after zero gets a leading silence. For example,
                // 00:00:02,000 gives a 2-second silent part, and time becomes 2 s.
                if(startTime.CompareTo(System.TimeSpan.Zero) > 0) {
                    elteNia.model.Part part1 = new elteNia.model.Part();
                    part1.Text = null;
                    part1.Time = startTime;
                    part1.FileName = null;
                    parts.Add(part1);
                    time = startTime;
                }
                // time holds the end of the previous cue. For example, cues 2–5 s and 6–8 s give
                // silence 2 s, speech 3 s, silence 1 s and speech 2 s. Only a start later than
                // time adds a gap, so overlapping cues get none, and a time that fails to parse
                // counts as zero.
                foreach(elteNia.model.Srt t1 in srts) {
                    elteNia.model.Part part = new elteNia.model.Part();
                    System.TimeSpan startTimeT = getTime(t1.StartTime);
                    System.TimeSpan endTimeT = getTime(t1.EndTime);
                    part.Time = endTimeT.Subtract(startTimeT);
                    part.Text = t1.Content;

                    // A cue whose text holds a voice header is split by a temporary parameter
                    // object that shares the page's voice, emotion and credentials. Only the first
                    // resulting part's text and param are kept for the cue.
                    System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\{.*?\}：", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if(r.IsMatch(t1.Content)) {
                        elteNia.model.KDXFText2SoundParamter keds = new elteNia.model.KDXFText2SoundParamter();
                        keds.Voice_name = paramter.Voice_name;
                        keds.emotion = paramter.emotion;
                        keds.emotionRate = paramter.emotionRate;
                        keds.ServerKeyAndSecret = paramter.ServerKeyAndSecret;
                        keds.Ptext = t1.Content;
                        var pars = keds.getAllPart();
                        part.Text = System.Linq.Enumerable.ElementAt(pars, 0).Text;
                        part.param = System.Linq.Enumerable.ElementAt(pars, 0).param;
                    }
                    if(startTimeT.CompareTo(time) > 0) {
                        elteNia.model.Part part2 = new elteNia.model.Part();
                        part2.Text = null;
                        part2.Time = startTimeT.Subtract(time);
                        part2.FileName = null;
                        parts.Add(part2);
                    }
                    parts.Add(part);
                    time = endTimeT;
                }
                paramter.setAllPart(parts);
            }

            // 判断用户权能是否合法
            if(!isRightPerson(paramter.getAllPart())) {
                System.Windows.MessageBox.Show("包含不在权限范围内的发音人");
                return;
            }
            isNTimes = false;
            // isNTimes and isWbjy are fields rather than locals because doDub reads them on the
            // worker thread.
            bool? isYes_zszsh = zhengshouCheckBox.IsChecked;
            bool ynzszsh = true;
            if(isYes_zszsh == ynzszsh) {
                isNTimes = true;
            }
            string bgFileName = null;
            // No background is used when the wbjy type is active or no background file is
            // selected. isWbjy is forced true so that doDub mixes without one.
            if(isWbjy || comboBoxBg.SelectedItem == null) {
                bgFileName = null;
                isWbjy = true;
            } else {
                bgFileName = ((System.Windows.Controls.ComboBoxItem)comboBoxBg.SelectedItem).DataContext.ToString();
            }

            int bgVolume = (int)sliderBgYinliang.Value;
            int bgVolume2 = (int)sliderBgYinliang2.Value;
            // The buttons stay disabled until the dispatcher callback below runs. This keeps a
            // second conversion, playback, export and import from overlapping this one. The old
            // player is stopped and closed before a new file is produced.
            transformBtn.IsEnabled = false;
            playBtn.IsEnabled = false;
            exportBtn.IsEnabled = false;
            importBtn.IsEnabled = false;
            if(mediaPlayer != null) {
                mediaPlayer.Stop();
                mediaPlayer.Close();
            }
            playTB.Text = "播放";

            // Action.BeginInvoke runs doDub on a thread-pool thread. doDub catches its own
            // exceptions, so the callback still follows a failure. The callback is queued at
            // SystemIdle on the UI thread, so the new player and its events belong to that thread.
            // It opens out.wav from the application base directory, re-enables the buttons and
            // adds one to TryNum.
            new System.Action(() => {
                doDub(paramter, bgVolume, bgVolume2, bgFileName);
                this.isTransformed = true;
                this.Dispatcher.BeginInvoke(new System.Action(() => {
                    this.mediaPlayer = new System.Windows.Media.MediaPlayer();
                    this.mediaPlayer.Volume = 1.0;
                    this.mediaPlayer.Open(new System.Uri(System.AppDomain.CurrentDomain.BaseDirectory + "\\out.wav", System.UriKind.RelativeOrAbsolute));
                    this.mediaPlayer.MediaOpened += this.MediaPlayer_MediaOpened;
                    this.mediaPlayer.MediaEnded += this.MediaPlayer_MediaEnded;

                    transformBtn.IsEnabled = true;
                    playBtn.IsEnabled = true;
                    exportBtn.IsEnabled = true;
                    importBtn.IsEnabled = true;
                    elteNia.Properties.Settings.Default.TryNum += 1;
                    elteNia.Properties.Settings.Default.Save();
                }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
            }).BeginInvoke(null, null);
        }

        private bool isIn35() {
            // True when the current voice id is in column 0 of the first 35 rows of App.fyr, or
            // when its remark2 is my. App.fyr needs at least 35 rows, or the loop throws.
            bool isIn35 = false;
            for(int i = 0; i < 35; i++) {
                if(App.fyr[i, 0].Equals(_auditionPerson.id)) {
                    isIn35 = true;
                    break;
                }
            }
            if("my".Equals(_auditionPerson.remark2)) {
                isIn35 = true;
            }
            return isIn35;
        }

        internal object setFyr(elteNia.model.AuditionPerson vfi, bool isClosePopup) {
            // Called by the voice chooser page shown in MyPopup, which gets this page through
            // SetExtraData. When the voice's emotion field is non-blank, the emotion list is
            // rebuilt from its emotions and the first one is selected. The method returns null in
            // every case and swallows any error.
            try {
                this._auditionPerson = vfi;
                FyrTB.Text = vfi.name;
                elteNia.model.AuditionPerson auditionPerson = this._auditionPerson;
                // 默认情感初始化
                System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem> items = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();

                if (auditionPerson != null && !string.IsNullOrWhiteSpace(auditionPerson.emotion)) {
                    int emosize = auditionPerson.emotions.Count;
                    for (int i = 0; i < emosize; i++) {
                        System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                        item.Content = auditionPerson.emotions[i].name;
                        item.DataContext = auditionPerson.emotions[i];
                        items.Add(item);
                    }
                }
                comboBoxQX.ItemsSource = items;
                if (comboBoxQX.Items.Count > 0) {
                    comboBoxQX.SelectedIndex = 0;
                }
                // 选择完要关掉
                if (isClosePopup) {
                    MyPopup.IsOpen = false;
                    this.isPopupOpen = false;
                }
                return null;
            } catch {

            }
            return null;
        }

        /// <summary>
        /// 是否合法
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool isRightPerson(System.Collections.Generic.List<elteNia.model.Part> list) {
            // 高级版 accepts everything. 标准版 rejects a part whose header voice is neither
            // self-configured nor among the first 35 rows of App.fyr, and 免费版 accepts only
            // self-configured voices. Any other Version value accepts everything.
            if("高级版".Equals(elteNia.Properties.Settings.Default.Version)) {
                return true;
            }
            if("标准版".Equals(elteNia.Properties.Settings.Default.Version)) {
                foreach(elteNia.model.Part p in list) {
                    if(notSelfOr35(p)) {
                        return false;
                    }
                }

            } else if("免费版".Equals(elteNia.Properties.Settings.Default.Version)) {
                foreach(elteNia.model.Part p in list) {
                    if(notSelf(p)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool notSelf(elteNia.model.Part part) {
            // Returns true only for a part that names a voice missing from selfPerson. Parts with
            // no param or no voice name count as allowed.
            if(part.param == null) {
                return false;
            }
            if(string.IsNullOrWhiteSpace(part.param.Voice_name)) {
                return false;
            }
            foreach(elteNia.model.AuditionPerson p in selfPerson) {
                if(part.param.Voice_name.Equals(p.id)) {
                    return false;
                }
            }
            return true;
        }

        private bool notSelfOr35(elteNia.model.Part part) {
            // Same rule as notSelf, except that ids in the first 35 rows of App.fyr are also
            // allowed.
            if(part.param == null) {
                return false;
            }
            if(string.IsNullOrWhiteSpace(part.param.Voice_name)) {
                return false;
            }
            foreach(elteNia.model.AuditionPerson p in selfPerson) {
                if(part.param.Voice_name.Equals(p.id)) {
                    return false;
                }
            }
            for(int i = 0; i < 35; i++) {
                if(part.param.Voice_name.Equals(App.fyr[i, 0])) {
                    return false;
                }
            }
            return true;
        }

        private void playBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            // playTB's text holds the play state, with 播放 meaning stopped. mediaPlayer is null
            // until the first conversion finishes, and the resulting exception is then shown in a
            // message box.
            try {
                if("播放".Equals(playTB.Text)) {
                    if(isRepeatPlay) {
                        mediaPlayer.Play();
                    } else {
                        mediaPlayer.Play();
                    }
                    playTB.Text = "停止";
                } else if("停止".Equals(playTB.Text)) {
                    mediaPlayer.Stop();
                    playTB.Text = "播放";
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void MediaPlayer_MediaOpened(object sender, System.EventArgs e) {
            try {
                // NaturalDuration has a TimeSpan only once the media is open, which is why this
                // runs in MediaOpened. The slider range is in seconds; for example, a 75.5 s file
                // gives Maximum 75.5 and a total of 00:01:15.
                this.soundSlider.Maximum = mediaPlayer.NaturalDuration.TimeSpan.TotalSeconds;
                this.totalTime.Text = this.mediaPlayer.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss");
                if(this.timer != null) {
                    this.timer.Stop();
                }
                // The previous timer is stopped before a new one is made, so only one timer moves
                // the slider.
                this.timer = new System.Windows.Threading.DispatcherTimer();
                this.timer.Interval = System.TimeSpan.FromSeconds(1);
                this.timer.Tick += new System.EventHandler(timer_tick);
                this.timer.Start();
            }catch(System.Exception ex) {
                this.showMsg(ex.Message);
            }
        }

        private void timer_tick(object sender, System.EventArgs e) {
            try {
                // Errors while reading Position are ignored, so a failing tick does not escape the
                // timer.
                this.soundSlider.Value = this.mediaPlayer.Position.TotalSeconds;
            } catch {
                
            }
        }

        private void MediaPlayer_MediaEnded(object sender, System.EventArgs e) {
            // In repeat mode, rewinding to zero lets the player carry on from the start. Otherwise
            // Stop ends playback, and the next Play starts from the beginning.
            if(isRepeatPlay) {
                mediaPlayer.Position = System.TimeSpan.Zero;
            } else {
                mediaPlayer.Stop();
            }
        }

        private void exportBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Nothing can be exported before the first conversion. The source is out.wav in
                // the current directory, which is saved and restored around the save dialog
                // because the dialog can change it.
                if(!isTransformed) {
                    return;
                }
                string str = System.Environment.CurrentDirectory;
                string path = str + "\\out.wav";
                string file = elteNia.util.FileDialogUtil.SelectSaveFile("", "mp3文件|*.mp3|wav文件|*.wav");
                System.Environment.CurrentDirectory = str;
                if(string.IsNullOrEmpty(file)) {
                    return;
                }
                // The chosen name's ending picks the format. .wav is an overwriting copy, .mp4
                // renders dub.png as a still image over the audio, and any other name is encoded
                // as MP3.
                if(file.EndsWith(".wav", System.StringComparison.InvariantCultureIgnoreCase)) {
                    System.IO.File.Copy(path, file, true);
                }else if(file.EndsWith(".mp4",System.StringComparison.InvariantCultureIgnoreCase)) {
                    if(System.IO.File.Exists(file)) {
                        System.IO.File.Delete(file);
                    }
                    string inputImage = "dub.png";

                    string output = file;
                    FFMpegSharp.FFMPEG.FFMpeg ffMpeg = new FFMpegSharp.FFMPEG.FFMpeg();
                    ffMpeg.OnProgress += Encoder_OnProgress;
                    System.Console.WriteLine(ffMpeg.PosterWithAudio(new System.IO.FileInfo(inputImage), new System.IO.FileInfo(path), new System.IO.FileInfo(output)).ToString());
                } else {
                    
                    // On Windows Vista and later (major version 6 or more), NAudio with LAME
                    // encodes at average bitrate 128. Older systems go through FFmpegUtil.Convert.
                    if (System.Environment.OSVersion.Version.Major >= 6) {
                        using (var reader = new NAudio.Wave.WaveFileReader(path)) {
                            using (var writer = new NAudio.Lame.LameMP3FileWriter(file, reader.WaveFormat, NAudio.Lame.LAMEPreset.ABR_128)) {
                                reader.CopyTo(writer);
                            }
                        }
                    } else {
                        elteNia.util.FFmpegUtil.Convert(path, file, 16000, 16, 1, true);
                    }
                }
                System.Windows.MessageBox.Show("导出完成");
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Encoder_OnProgress(double percentage) {
            System.Console.WriteLine(percentage);
        }

        private void importBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Only the first chosen file is read. .doc and .docx go through WordUtil, and .txt
                // and .srt are read as text. Any other file gives empty content, and empty or
                // blank content leaves the editor as it is.
                string[] paths = elteNia.util.CommonTools.chooseFile("所有文件|*.doc;*.docx;*.txt;*.srt;", false);
                if(paths == null || System.Linq.Enumerable.Count(paths) < 1) {
                    return;
                }
                string content = "";
                if(paths[0].EndsWith(".doc",System.StringComparison.CurrentCultureIgnoreCase)
                    || paths[0].EndsWith(".docx", System.StringComparison.CurrentCultureIgnoreCase)) {
                    content = elteNia.util.WordUtil.WordRead(paths[0]);
                } else if(paths[0].EndsWith(".txt", System.StringComparison.CurrentCultureIgnoreCase)) {
                    content = elteNia.util.TxtUtil.TxtRead(paths[0]);
                } else if(paths[0].EndsWith(".srt", System.StringComparison.CurrentCultureIgnoreCase)) {
                    content = elteNia.util.TxtUtil.TxtRead(paths[0]);
                }
                if(string.IsNullOrWhiteSpace(content)) {
                    return;
                }
                // SetText replaces the whole document and recolours the known not-read and
                // replacement texts.
                SetText(content);
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void msgLabel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                // Handled keeps the click from reaching other handlers. The help page is opened
                // through the shell, which hands the address to the default browser.
                e.Handled = true;
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/helpDub.html");
            } catch {

            }
        }

        private void sliderYusu_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // The null check is needed because WPF can raise ValueChanged while
            // InitializeComponent is still building the page, before the label field is set. The
            // label shows the value truncated to an integer; for example, 49.8 shows 49.
            if(labelYusu != null) {
                int val = (int)e.NewValue;
                labelYusu.Content = val + "";
            }
        }

        private void sliderFyrYinliang_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // Same null guard and truncation as sliderYusu_ValueChanged.
            if(labelFyrYinliang != null) {
                int val = (int)e.NewValue;
                labelFyrYinliang.Content = val + "";
            }
        }

        private void comboBoxBgType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            // isWbjy is reset here and set again only by the wbjy branch. Each added item is
            // handled by its type key: zdy, wbjy and online have their own branches, and every
            // other key lists the built-in files of that type.
            isWbjy = false;
            foreach(System.Windows.Controls.ComboBoxItem item in e.AddedItems) {
                // zdy(自定义)，wq（舞曲），ll（流连），hz（航站），rg（弱国），qx（轻谐）
                if("zdy".Equals(item.DataContext.ToString())) {
                    //判断是否注册
                    if(!elteNia.Properties.Settings.Default.isRegistered) {
                        // Unregistered users cannot use custom music. The previous type is
                        // selected again, which raises this handler once more for that item.
                        System.Windows.MessageBox.Show("未注册用户不能自定义背景音乐");
                        comboBoxBgType.SelectedItem = e.RemovedItems[0];
                        return;
                    }
                    RChooseBtn.Visibility = System.Windows.Visibility.Visible;
                    // During a restore from Snapshot the dialog is skipped and setBg is not called
                    // here; setBg_music fills the file list afterwards.
                    if (isFirst) {
                        continue;
                    }
                    string curDir = System.Environment.CurrentDirectory;
                    var fileDialog = new Microsoft.Win32.OpenFileDialog();
                    fileDialog.Filter = "音频文件(*.mp3;*.wav;*.wma)|*.mp3;*.wav;*.wma;";
                    bool? isOk = fileDialog.ShowDialog();
                    if(isOk == true) {
                        if(TryOpenInputFile(fileDialog.FileName)) {
                            // The chosen file is copied into other\, overwriting a file of the
                            // same name; a file picked from other\ itself is used as it is.
                            // zdyInputFile keeps the relative path so setBg can preselect it. A
                            // cancelled dialog or a failed copy keeps the previous value.
                            try {
                                if(!string.Equals(System.IO.Path.GetFullPath(fileDialog.FileName), System.IO.Path.GetFullPath(curDir + "\\other\\" + fileDialog.SafeFileName), System.StringComparison.OrdinalIgnoreCase)) {
                                    System.IO.File.Copy(fileDialog.FileName, curDir + "\\other\\" + fileDialog.SafeFileName, true);
                                }
                                zdyInputFile = "other\\" + fileDialog.SafeFileName;
                            } catch(System.Exception ex) {
                                System.Windows.MessageBox.Show(ex.Message);
                            }
                        }
                    }
                    // The file dialog can change the working directory, so it is restored before
                    // setBg reads other\ from it. setBg also runs after a cancelled dialog,
                    // listing other\ with the previous zdyInputFile preselected.
                    System.Environment.CurrentDirectory = curDir;
                    setBg("zdy", zdyInputFile);
                } else if("wbjy".Equals(item.DataContext.ToString())) {
                    RChooseBtn.Visibility = System.Windows.Visibility.Hidden;
                    setBg(item.DataContext.ToString());

                    isWbjy = true;
                } else if("online".Equals(item.DataContext.ToString())) {
                    RChooseBtn.Visibility = System.Windows.Visibility.Visible;

                    // As in the zdy branch, no music window opens during a restore.
                    if (isFirst) {
                        continue;
                    }
                    // 显示搜索音乐窗口
                    var musicWindow = new sing_broadcast.Pages.AddOnlineMusicWindow();
                    bool? isOk = musicWindow.ShowDialog();
                    // A cancelled window keeps the previous background list.
                    if(isOk == false) {
                        return;
                    }
                    sing_broadcast.Model.MusicInfoModel musicInfoModel = musicWindow.SelectedMusicInfoModel;
                    // The music is downloaded on the UI thread right after the window closes,
                    // under a name built from the music's Id followed by its Name. The returned
                    // name becomes the only background item.
                    string musicName = sing_broadcast.CMediaPlayer.GetInstance(0).MusicDownload(musicInfoModel.Url, musicInfoModel.Id + musicInfoModel.Name);

                    System.Windows.Controls.ComboBoxItem item1 = new System.Windows.Controls.ComboBoxItem();
                    item1.Content = musicInfoModel.Name;
                    item1.DataContext = musicName;

                    bglist = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();
                    
                    bglist.Add(item1);

                    comboBoxBg.ItemsSource = bglist;
                    if(bglist.Count > 0) {
                        comboBoxBg.SelectedIndex = 0;
                    }
                } else {
                    // Built-in types clear zdyInputFile, so a later custom selection starts
                    // without a preselected file.
                    RChooseBtn.Visibility = System.Windows.Visibility.Hidden;
                    setBg(item.DataContext.ToString());
                    zdyInputFile = null;
                }
            }
        }

        private void sliderBgYinliang_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            if(labelBgYinliang != null) {
                int val = (int)e.NewValue;
                labelBgYinliang.Content = val + "";
            }
        }

        private void label1_Copy_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            e.Handled = true;
            elteNia.windows.BgMusicWindow musicWindow = new elteNia.windows.BgMusicWindow();
            musicWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            musicWindow.ShowDialog();
        }

        private void FlowDocument_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {

        }

        private void richTextBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
        }

        private void richTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
           
        }

        private void playBtn_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Unlike the toggle button, this choice is neither saved to settings nor shown on
            // isRepeatPlayButton.
            if(System.Windows.MessageBox.Show("是否开启重复播放", "播放设置", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes) {
                isRepeatPlay = true;
            } else {
                isRepeatPlay = false;
            }
        }

        private void comboBoxFayinren_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
        }

        private void sliderFyrYinliang_Copy_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            if(labelFyrYinliang_Copy != null) {
                int val = (int)e.NewValue;
                labelFyrYinliang_Copy.Content = val + "";
            }
        }

        private void sliderBgYinliang2_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            if(labelBgYinliang2 != null) {
                int val = (int)e.NewValue;
                labelBgYinliang2.Content = val + "";
            }
        }

        private void label1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            e.Handled = true;
            elteNia.windows.AuditionWindow win = new elteNia.windows.AuditionWindow();
            win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            win.ShowDialog();
        }

        /// <summary>
        /// 处理文本方法
        /// </summary>
        /// <param name="richTextBox"></param>
        /// <returns></returns>
        private string GetText(System.Windows.Controls.RichTextBox richTextBox) {
            // TextRange.Text joins paragraphs with \r\n, which ParsingSrt splits on and
            // BeautifyContent turns into 。.
            System.Windows.Documents.TextRange textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            return textRange.Text;
        }

        private void SetText(string str) {
            // Assigning TextRange.Text drops all formatting, so the gray not-read and red
            // replacement marks are reapplied from _readTxtingModel. ChangeColor moves the editor
            // selection while it does so.
            System.Windows.Documents.TextRange textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.Text = str;

            if(_readTxtingModel != null) {
                // 不读的部分
                ChangeColor(_readTxtingModel.notReadTxts, System.Windows.Media.Brushes.Gray);
                // 替换的部分
                ChangeColor(_readTxtingModel.replaceTxts, System.Windows.Media.Brushes.Red);
            }
        }

        private void SetSrt(System.Collections.Generic.List<elteNia.model.Srt> li) {
            // Writes the cues back as index, time and text lines. The arrow contains -->, so
            // ParsingSrt can read the result again.
            string str = "";
            foreach(elteNia.model.Srt srt in li) {
                str += srt.Index + "\r";
                str += srt.StartTime + "  --->   " + srt.EndTime + "\r";
                str += srt.Content + "\r\n";
            }
            System.Windows.Documents.TextRange textRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.Text = str;
        }

        private void ShowBtn() {
            halfBtn.Visibility = System.Windows.Visibility.Visible;
            oneBtn.Visibility = System.Windows.Visibility.Visible;
            twoBtn.Visibility = System.Windows.Visibility.Visible;
            thirtyBtn.Visibility = System.Windows.Visibility.Visible;
            sixtyBtn.Visibility = System.Windows.Visibility.Visible;
        }

        private void doDub(elteNia.model.KDXFText2SoundParamter fyrParam, int bgVolume, int bgVolume2, string bgFileName) {
            // Runs on the worker thread that transformBtn_Click starts, so it reaches the UI only
            // through showMsg. It copies the page parameters into a fresh object with fixed Rdn,
            // sample rate and text encoding, then synthesizes and mixes. It keeps a copy of
            // out.wav under temp\ and records it in works. Any failure ends the remaining steps
            // and shows its message in msgLabel.
            try {
                elteNia.model.KDXFText2SoundParamter text2SoundParamter = new elteNia.model.KDXFText2SoundParamter();
                text2SoundParamter.Pitch = fyrParam.Pitch;
                text2SoundParamter.Rdn = 2;
                text2SoundParamter.Speed = fyrParam.Speed;
                text2SoundParamter.Sample_rate = 16000;
                text2SoundParamter.Text_encoding = "gb2312";
                text2SoundParamter.Voice_name = fyrParam.Voice_name;
                text2SoundParamter.realName = fyrParam.realName;
                text2SoundParamter.emotion = fyrParam.emotion;
                text2SoundParamter.ServerKeyAndSecret = fyrParam.ServerKeyAndSecret;
                text2SoundParamter.Volume = fyrParam.Volume;
                text2SoundParamter.Ptext = fyrParam.Ptext;

                const string outFile = "tts_sample.wav";
                elteNia.business.Text2Sound text2Sound = new elteNia.business.Text2Sound();
                // The part list, including the silent gaps for cues, is carried over. The mixer
                // later receives this same list.
                text2SoundParamter.setAllPart(fyrParam.getAllPart());
                // 合成朗读

                showMsg("开始配音...");
                text2Sound.DoText2Sound(text2SoundParamter);

                showMsg("正在配音...");
                // The mixer is given tts_sample.wav as the voice track, at the speaker volume. The
                // background gets both background volume sliders.
                elteNia.model.MixProperties mixProperties0 = new elteNia.model.MixProperties();
                mixProperties0.FileName = outFile;
                mixProperties0.Volume = fyrParam.Volume;

                elteNia.model.MixProperties mixProperties = new elteNia.model.MixProperties();
                mixProperties.FileName = bgFileName;
                mixProperties.Volume = bgVolume;
                mixProperties.Volume2 = bgVolume2;
                elteNia.business.MixSoundAndBackground mixSoundAndBackground = new elteNia.business.MixSoundAndBackground(mixProperties0, mixProperties);

                // Windows Vista and later use doMix, and older systems use doMix4XP. isWbjy and
                // isNTimes are the fields set on the UI thread just before this thread started.
                if(System.Environment.OSVersion.Version.Major >= 6) {
                    mixSoundAndBackground.doMix(text2SoundParamter.getAllPart(), isWbjy, isNTimes);
                }else {
                    mixSoundAndBackground.doMix4XP(text2SoundParamter.getAllPart(), isWbjy, isNTimes);
                }

                // Each result is copied to a unique name, temp\out followed by 32 hex digits and
                // .wav. Later conversions that overwrite out.wav therefore leave earlier works
                // intact. The temp\ folder has to exist for the copy.
                string outName = "temp\\out" + System.Guid.NewGuid().ToString("N") + ".wav";
                System.IO.File.Copy("out.wav", outName);
                string ptext = Newtonsoft.Json.JsonConvert.SerializeObject(text2SoundParamter.getAllPart());
                // The short title shown for the work is at most 40 characters plus ...; for
                // example, a 50-character text gives 43 characters. For cues, Ptext is just srt.
                string showPtext = text2SoundParamter.Ptext.Length > 40
                        ? text2SoundParamter.Ptext.Substring(0, 40) + "..."
                        : text2SoundParamter.Ptext;
                showPtext = showPtext.Trim();
                // The row stores the copy's path, voice name, sliders, text, background file,
                // fixed type and status texts, time, short title, the parts as JSON and both
                // background volumes.
                elteNia.sqlLite.SqLiteFactory.GetInstance().InsertValues("works",
                    new string[] {
                        outName,
                        text2SoundParamter.realName,
                        text2SoundParamter.Speed.ToString(),
                        text2SoundParamter.Volume.ToString(),
                        text2SoundParamter.Pitch.ToString(),
                        text2SoundParamter.Rdn.ToString(),
                        text2SoundParamter.Ptext,
                        bgFileName,
                        "机器合成",
                        System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                        "完成",
                        showPtext,
                        ptext,
                        "",
                        bgVolume.ToString(),
                        bgVolume2.ToString()
                    }
                );
                showMsg("配音完成。");
            }catch(System.Exception ex) {
                showMsg(ex.Message);
            }
        }

        private void showMsg(string msg) {
            // Can be called from the worker thread. The label update is queued on the page's
            // dispatcher at SystemIdle, so messages show in call order once the UI is idle and the
            // last one stays.
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                msgLabel.Content = msg;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle, null);
        }

        private void Insert(string text) {
            // Appends to the selection's text, so the marker lands after any selected text, or at
            // the caret when nothing is selected.
            if(richTextBox.Selection != null) {
                richTextBox.Selection.Text += text;
            }
        }

        private void InsertFYR(string text) {
            // At the very start of the document the leading break is trimmed so no blank first
            // line is made. At the end a space is appended first so the header follows the
            // existing text. The inserted text is then coloured red.
            if(richTextBox.Selection != null) {
                if(richTextBox.Selection.Contains(richTextBox.Document.ContentStart)) {
                    richTextBox.Selection.Text = text.TrimStart();
                } else if(richTextBox.Selection.Contains(richTextBox.Document.ContentEnd)) {
                    richTextBox.AppendText(" ");
                    richTextBox.Selection.Text = text;
                } else {
                    richTextBox.Selection.Text = text;
                }
                richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Red);
            }
        }

        private bool TryOpenInputFile(string file) {
            // On Vista and later the file must open in MediaFoundationReader; on older systems any
            // file passes. A failure is shown in a message box and returns false.
            bool validInputFile = false;
            try {
                if (System.Environment.OSVersion.Version.Major >= 6) {
                    using (var mediafilereader = new NAudio.Wave.MediaFoundationReader(file)) {
                        validInputFile = true;
                    }
                } else {
                    validInputFile = true;
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));
            }
            return validInputFile;
        }

        /// <summary>
        /// 初始化背景
        /// </summary>
        /// <param name="bgType"></param>
        private void setBg(string bgType, string bgName = null) {
            // Rebuilds comboBoxBg for one background type and preselects bgName. zdy lists every
            // file in other\ under the working directory, and online shows bgName alone. Other
            // keys take the App.bg rows whose second column contains the key.
            bglist = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();
            int selIndex = 0;
            
            // zdy(自定义)，wq（舞曲），ll（流连），hz（航站），rg（弱国），qx（轻谐）
            if("zdy".Equals(bgType)) {
                string[] bgs = System.IO.Directory.GetFiles(System.Environment.CurrentDirectory + "\\other");
                for(int i = 0; i < bgs.Length; i++) {
                    string fileName = System.Linq.Enumerable.ElementAt(bgs, i);
                    System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                    string showName = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                    item.Content = showName;
                    item.DataContext = fileName;
                    bglist.Add(item);
                    // The last file whose name occurs inside bgName wins; for example, bgName
                    // other\a.mp3 selects a.mp3. With no match, the first file is selected.
                    if(bgName != null && bgName.Contains(showName)) {
                        selIndex = i;
                    }
                }
            } else if("online".Equals(bgType)) {
                System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                // The online branch needs a non-null bgName; a null one throws here.
                string showName = bgName.Substring(bgName.LastIndexOf('\\') + 1);
                item.Content = showName ;
                item.DataContext = bgName;
                bglist.Add(item);
                
            } else {
                // App.bg has three columns (display name, type tags and file), so Length / 3 is
                // its row count.
                int size = App.bg.Length / 3;
                for(int i = 0; i < size; i++) {
                    System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                    if(App.bg[i, 1].Contains(bgType)) {
                        item.Content = App.bg[i, 0];
                        item.DataContext = App.bg[i, 2];
                        bglist.Add(item);
                    }
                }
                // Preselects the item whose file equals bgName exactly, or index 0 when none does.
                for(int i = 0; i < bglist.Count; i++) {
                    if(System.Linq.Enumerable.ElementAt<System.Windows.Controls.ComboBoxItem>(bglist, i).DataContext.ToString().Equals(bgName)) {
                        selIndex = i;
                        break;
                    }
                }
            }
            comboBoxBg.ItemsSource = bglist;
            // An empty list leaves nothing selected, which transformBtn_Click and CameraBtn_Click
            // treat as no background.
            if(bglist.Count > 0) {
                comboBoxBg.SelectedIndex = selIndex;
            }
        }

        private void CopyBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Copies the plain text only; colours and other formatting are not put on the
                // clipboard.
                System.Windows.Clipboard.SetText(GetText(richTextBox));
                System.Windows.MessageBox.Show("复制成功");
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show("出错了" + ex);
            }
        }

        private void PasteBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                string nextText = GetText(richTextBox);
                // The editor is emptied first when it holds only the fixed welcome sentence.
                // SetText then replaces the document with the clipboard text either way.
                if("欢迎使用星辰配音专家，我们专注语音识别、语音合成软件，淘宝搜星辰科技2017。".Equals(nextText.Trim())) {
                    richTextBox.Document.Blocks.Clear();
                }
                nextText = System.Windows.Clipboard.GetText();
                SetText(nextText);
            }catch(System.Exception ex) {
                showMsg(ex.Message);
            }
        }

        private void TextTemplateBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                e.Handled = true;
                elteNia.windows.TextTemplateWindow w = new elteNia.windows.TextTemplateWindow();
                w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                bool? isOk = w.ShowDialog();
                if(isOk == true) {
                    // The template replaces the document as a single paragraph. Unlike SetText,
                    // this does not recolour not-read or replacement texts.
                    richTextBox.Document.Blocks.Clear();
                    System.Windows.Documents.Paragraph paragraph = new System.Windows.Documents.Paragraph();
                    paragraph.Inlines.Add(w.TemplateContent);
                    richTextBox.Document.Blocks.Add(paragraph);
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show("出错误" + ex.Message);
            }
        }

        private void Save2TextTemplateBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                string content = GetText(richTextBox);
                if(string.IsNullOrWhiteSpace(content)) {
                    showMsg("内容为空");
                    return;
                }
                // The new text is prepended to txt\我的.txt unless the file already contains it, in
                // which case the file is written back unchanged. The file is written in the system
                // ANSI code page.
                content += "\r\n\r\n";
                string path = System.Environment.CurrentDirectory + "//txt//" + @"我的.txt";
                if(System.IO.File.Exists(path)) {
                    System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default);
                    string line = sr.ReadToEnd();

                    // content already ends with two line breaks, so an existing entry counts as
                    // present only when a blank line follows it.
                    if(!line.Contains(content)) {
                        content = content + line;
                    } else {
                        content = line;
                    }
                    sr.Close();
                }
                System.IO.StreamWriter sw = new System.IO.StreamWriter(path, false, System.Text.Encoding.Default);
                sw.Write(content);
                sw.Flush();
                sw.Close();
                showMsg("保存成功");
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show("出错了" + ex.Message);
            }
        }

        private void BeautifyBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            string content = GetText(richTextBox);
            System.Collections.Generic.List<elteNia.model.Srt> li = ParsingSrt(content);
            // Beautifying is refused for cues, because turning line breaks into 。 would merge
            // their lines.
            if(li == null || li.Count < 1) {
                content = BeautifyContent(content);
                SetText(content);
            } else {
                System.Windows.MessageBox.Show("字幕合成不支持美化");
            }
        }

        private string BeautifyContent(string content) {
            // Strips a fixed set of symbols and turns each \r\n into 。. It then collapses
            // whitespace runs to one space and repeated 。 to one. For example, a\r\nb\r\n\r\nc
            // becomes a。b。。c and then a。b。c.
            string[] strs = { "@", "#", "$", "^", "&", "~", "*", "'", "\"" };
            foreach(string s in strs) {
                content = content.Replace(s, "");
            }
            content = content.Replace("\r\n", "。");

            content = System.Text.RegularExpressions.Regex.Replace(content, @"\s+", " ");
            content = System.Text.RegularExpressions.Regex.Replace(content, @"[。]+", "。");
            return content;
        }

        private void ClearBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            richTextBox.Document.Blocks.Clear();
        }

        private void CameraBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Saves the page to the single works row with id dub001, and saves the editor
                // content with its formatting as XAML to temp\content.xml. Snapshot reads both
                // back. voice_name stores the whole voice as JSON, title the isNTimes text, detail
                // the background type and oss_key the emotion intensity.
                System.Windows.Documents.TextRange contentTextRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                string dataFormat = System.Windows.DataFormats.Xaml;
                // File.Create overwrites the previous snapshot, and the temp\ folder has to exist.
                using(System.IO.FileStream fileStream = System.IO.File.Create("temp\\content.xml")) { contentTextRange.Save(fileStream, dataFormat); }

                elteNia.model.KDXFText2SoundParamter text2SoundParamter = new elteNia.model.KDXFText2SoundParamter();
                text2SoundParamter.Voice_name = _auditionPerson.id;
                if(comboBoxQX.Items.Count > 0) {
                    elteNia.model.AuditionPersonEmotion emo = ((System.Windows.Controls.ComboBoxItem)comboBoxQX.SelectedItem).DataContext as elteNia.model.AuditionPersonEmotion;
                    text2SoundParamter.Voice_name += "_" + emo.category;
                }
                string oss_key = sliderQX.Value.ToString();
                text2SoundParamter.Speed = (int)sliderYusu.Value;
                text2SoundParamter.Volume = (int)sliderFyrYinliang.Value;
                text2SoundParamter.Pitch = (int)sliderFyrYinliang_Copy.Value;
                text2SoundParamter.Ptext = ""; ;
                isNTimes = false;
                bool? isYes_zszsh = zhengshouCheckBox.IsChecked;
                bool ynzszsh = true;
                if(isYes_zszsh == ynzszsh) {
                    isNTimes = true;
                }
                string bgType = null;
                string bgFileName = null;
                // bgType and bgFileName stay null when there is no background; the type is read
                // only when a background file is selected.
                if(isWbjy || comboBoxBg.SelectedItem == null) {
                    bgFileName = null;
                    isWbjy = true;
                } else {
                    bgType = ((System.Windows.Controls.ComboBoxItem)comboBoxBgType.SelectedItem).DataContext.ToString();
                    bgFileName = ((System.Windows.Controls.ComboBoxItem)comboBoxBg.SelectedItem).DataContext.ToString();
                }

                int bgVolume = (int)sliderBgYinliang.Value;
                int bgVolume2 = (int)sliderBgYinliang2.Value;
                bool hasRecord;
                // Looks for the dub001 row, then updates it or inserts it with the same values, so
                // the table holds one saved page state under that id.
                using(var record = elteNia.sqlLite.SqLiteFactory.GetInstance().ReadTable("works", new string[] { "id" }, new string[] { "id" }, new string[] { "=" }, new string[] { "'dub001'" }, null)) { hasRecord = record.Read(); }
                if(hasRecord) {
                    elteNia.sqlLite.SqLiteFactory.GetInstance().UpdateValues(
                        "works",
                        new string[] {
                        "voice_name",
                        "speed",
                        "volume",
                        "pitch",
                        "rdn",
                        "ptext",
                        "bg_music",
                        "type",
                        "create_time",
                        "status",
                        "title",
                        "detail",
                        "oss_key",
                        "bg_volume1",
                        "bg_volume2"
                    }, new string[] {
                        Newtonsoft.Json.JsonConvert.SerializeObject(_auditionPerson),
                        text2SoundParamter.Speed.ToString(),
                        text2SoundParamter.Volume.ToString(),
                        text2SoundParamter.Pitch.ToString(),
                        text2SoundParamter.Rdn.ToString(),
                        text2SoundParamter.Ptext,
                        bgFileName,
                        "dub",
                        System.DateTime.Now.ToLongDateString() + System.DateTime.Now.ToShortTimeString(),
                        "完成",
                        isNTimes + "",
                        bgType,
                        oss_key,
                        bgVolume + "",
                        bgVolume2 + ""
                    }, "id", "dub001", "=");
                } else {
                    elteNia.sqlLite.SqLiteFactory.GetInstance().InsertValues("works",
                        new string[] {
                            "dub001",
                            Newtonsoft.Json.JsonConvert.SerializeObject(_auditionPerson),
                            text2SoundParamter.Speed.ToString(),
                            text2SoundParamter.Volume.ToString(),
                            text2SoundParamter.Pitch.ToString(),
                            text2SoundParamter.Rdn.ToString(),
                            text2SoundParamter.Ptext,
                            bgFileName,
                            "dub",
                            System.DateTime.Now.ToLongDateString() + System.DateTime.Now.ToShortTimeString(),
                            "完成",
                            isNTimes + "",
                            bgType,
                            oss_key,
                            bgVolume + "",
                            bgVolume2 + ""
                        }
                    );
                }
            } catch {

            }
            // 保存不读和替换的数据
            try {
                // Persists the not-read and replacement lists in the working directory in the
                // system ANSI code page. A null model is written as null, and Page_Loaded reads it
                // back as null.
                string content = Newtonsoft.Json.JsonConvert.SerializeObject(_readTxtingModel);
                using(System.IO.StreamWriter sw = new System.IO.StreamWriter(@"ReadTxtingModel.json", false, System.Text.Encoding.Default)) {
                    sw.Write(content);
                    sw.Flush();
                }
            } catch {
                
            }
        }

        private void Snapshot() {
            // Called once from Init. A missing content file throws before any settings are read,
            // and the message box shows the error. Otherwise row dub001 restores the voice,
            // background, isNTimes check box and sliders. The background type changes while
            // isFirst is still true, so no dialogs open.
            try {
                System.Windows.Documents.TextRange contentTextRange = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                string dataFormat = System.Windows.DataFormats.Xaml;
                using(System.IO.FileStream fileStream = System.IO.File.OpenRead("temp\\content.xml")) { contentTextRange.Load(fileStream, dataFormat); }
                string[] colnames = { "id", "title", "type", "create_time", "status", "oss_key", "voice_name", "speed", "volume", "pitch", "rdn", "ptext", "bg_music", "detail", "bg_volume1", "bg_volume2" };
                string[] colTiaojian = { "id" };
                string[] colSymbol = { "=" };
                string[] colValue = { "'dub001'" };
                using(System.Data.SQLite.SQLiteDataReader rd = elteNia.sqlLite.SqLiteFactory.GetInstance().ReadTable("works", colnames, colTiaojian, colSymbol, colValue, null)) {
                    if(rd.Read()) {
                        string id = rd.GetString(rd.GetOrdinal("id"));
                        string title = rd.GetString(rd.GetOrdinal("title"));
                        string type = rd.GetString(rd.GetOrdinal("type"));
                        string create_time = rd.GetString(rd.GetOrdinal("create_time"));
                        string status = rd.GetString(rd.GetOrdinal("status"));
                        string oss_key = rd.GetString(rd.GetOrdinal("oss_key"));
                        string detail = rd.GetString(rd.GetOrdinal("detail"));
                        elteNia.model.Works works = new elteNia.model.Works();
                        works.FileName = id;
                        works.Voice_name = rd.GetString(rd.GetOrdinal("voice_name"));
                        works.Volume = rd.GetInt32(rd.GetOrdinal("volume"));
                        works.Speed = rd.GetInt32(rd.GetOrdinal("speed"));
                        works.Pitch = rd.GetInt32(rd.GetOrdinal("pitch"));
                        works.Bg_music = rd.GetString(rd.GetOrdinal("bg_music"));
                        works.Ptext = rd.GetString(rd.GetOrdinal("ptext"));
                        works.BgVolume1 = rd.GetInt32(rd.GetOrdinal("bg_volume1"));
                        works.BgVolume2 = rd.GetInt32(rd.GetOrdinal("bg_volume2"));
                        works.OssKey = rd.GetString(rd.GetOrdinal("oss_key"));
                        
                        // setPerson gets the stored voice JSON and emotion intensity, setBg_music
                        // the background file and the type saved in detail, and setNtimes the
                        // title text.
                        setPerson(works.Voice_name, works.OssKey);
                        setBg_music(works.Bg_music, detail);
                        setNtimes(title);
                        
                        sliderYusu.Value = works.Speed;
                        sliderFyrYinliang.Value = works.Volume;
                        
                        sliderFyrYinliang_Copy.Value = works.Pitch;
                        
                        sliderBgYinliang.Value = works.BgVolume1;
                        sliderBgYinliang2.Value = works.BgVolume2;
                    }
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void setContent(string ptext) {
            // Replaces the document with plain text and does not recolour.
            richTextBox.Document.Blocks.Clear();
            richTextBox.AppendText(ptext);
        }

        private void setNtimes(string title) {
            try {
                // Only the exact text True checks the box, which matches how bool converts to a
                // string when CameraBtn_Click saves it.
                if("True".Equals(title)) {
                    zhengshouCheckBox.IsChecked = true;
                }else {
                    zhengshouCheckBox.IsChecked = false;
                }
            }catch {
                
            }
        }

        private void setBg_music(string bg_music, string bgType) {
            try {
                // The type is selected first, which runs comboBoxBgType_SelectionChanged. Then,
                // for types other than wbjy and empty, the file list is rebuilt with the saved
                // file preselected.
                setBgType(bgType);
                if(!"".Equals(bgType) && !"wbjy".Equals(bgType)) {
                    setBg(bgType, bg_music);
                }
            }catch {
                
            }
        }

        private void setBgType(string type) {
            // A blank type means no background, so wbjy is used. An unknown type changes nothing.
            if(string.IsNullOrWhiteSpace(type)) {
                type = "wbjy";
            }
            int len = App.bgType.Length / 2;
            for(int i = 0; i < len; i++) {
                if(type.Equals(App.bgType[i, 1])) {
                    comboBoxBgType.SelectedIndex = i;
                    break;
                }
            }
        }

        private void setPerson(string voice_name, string ossKey) {
            try {
                // Any error in this block replaces the current voice with the same default as
                // InitFyr.
                _auditionPerson = Newtonsoft.Json.JsonConvert.DeserializeObject<elteNia.model.AuditionPerson>(voice_name);

                FyrTB.Text = _auditionPerson.name;
                // 默认情感初始化
                System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem> items = new System.Collections.Generic.List<System.Windows.Controls.ComboBoxItem>();

                if(!string.IsNullOrWhiteSpace(_auditionPerson.emotion)) {
                    int emosize = _auditionPerson.emotions.Count;
                    for(int i = 0; i < emosize; i++) {
                        System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();
                        item.Content = _auditionPerson.emotions[i].name;
                        item.DataContext = _auditionPerson.emotions[i];
                        items.Add(item);
                    }
                }
                comboBoxQX.ItemsSource = items;
                if(comboBoxQX.Items.Count > 0) {
                    comboBoxQX.SelectedIndex = 0;
                }

            }catch {
                _auditionPerson = new elteNia.model.AuditionPerson("晓燕女1", "", null);
                _auditionPerson.id = "my_xiaoyan";
            }
            try {
                // The intensity is restored only from non-empty text. Text that does not parse
                // leaves sliderQX unchanged.
                if(string.IsNullOrWhiteSpace(ossKey)) {
                    return;
                }
                double val = double.Parse(ossKey);
                sliderQX.Value = val;
            }catch { 
                   
            }
        }

        private void BtnTone1_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[经典提示音]");
        }

        private void BtnTone2_Click(object sender, System.Windows.RoutedEventArgs e) {
            Insert("[机场提示音]");
        }

        /// <summary>
        /// Builds a voice header such as "{语速50，音量50，语调21，name}：" from the sliders. The full-width
        /// commas and colon must match what the parser at the "{.*?}：" regex expects. With an
        /// emotion the name becomes name_emotion_intensity.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
            if("标准版".Equals(elteNia.Properties.Settings.Default.Version) && !isIn35()) {
                System.Windows.MessageBox.Show("标准版只能选择前35位发音人");
                return;
            }

            string name = _auditionPerson.name;
            int rate = (int)sliderYusu.Value;
            int volume = (int)sliderFyrYinliang.Value;
            int pitch = (int)sliderFyrYinliang_Copy.Value;
            string p = "{" + string.Format("语速{0}，音量{1}，语调{2}，{3}", rate, volume, pitch, name) + "}：";

            if(comboBoxQX.Items.Count > 0) {
                string typeName = ((System.Windows.Controls.ComboBoxItem)comboBoxQX.SelectedItem).Content.ToString();
                int intensity = (int)sliderQX.Value;
                p = "{" + string.Format("语速{0}，音量{1}，语调{2}，{3}_{4}_{5}", rate, volume, pitch, name, typeName, intensity) + "}：";
            }

            // For plain text the header goes on its own line. Inside cues it is inserted inline so
            // that each cue stays three lines for ParsingSrt.
            string content = GetText(richTextBox);
            var li = ParsingSrt(content);
            if(li == null || li.Count < 1) {
                InsertFYR("\r\n" + p + "\r");
            } else {
                InsertFYR(p);
            }
        }

        private void textBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                e.Handled = true;

                // On OK, InitFyr reloads the self-configured voices and also resets the current
                // voice to the default. Hyperlink_Click opens the same window with
                // isSetMyselfVoice true.
                bool? isTrue = new elteNia.windows.AuditionSetWindow() {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    isSetMyselfVoice = false,
                }.ShowDialog();
                if(isTrue == true) {
                    InitFyr();
                }
            }catch(System.Exception) {
            }
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                e.Handled = true;

                bool? isTrue = new elteNia.windows.AuditionSetWindow() {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    isSetMyselfVoice = true,
                }.ShowDialog();
                if(isTrue == true) {
                    InitFyr();
                }
            }catch(System.Exception) {
            }
        }

        private void ToggleButton_Checked(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Also raised when Init checks the button from the saved setting, which saves the
                // same value again.
                this.isRepeatPlay = true;
                elteNia.Properties.Settings.Default.isRepeatPlay = true;
                elteNia.Properties.Settings.Default.Save();
                this.showMsg("循环播放已开启");
            }catch {
                
            }
        }

        private void ToggleButton_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            try {
                this.isRepeatPlay = false;
                elteNia.Properties.Settings.Default.isRepeatPlay = false;
                elteNia.Properties.Settings.Default.Save();
                this.showMsg("循环播放已关闭");
            }catch {
                
            }
        }

        private void parenthesesBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            if(richTextBox.Selection != null) {
                // Wraps the selected text in round brackets; with no selection, this inserts () at
                // the caret.
                richTextBox.Selection.Text = "(" + richTextBox.Selection.Text + ")";
            }
        }

        private void phonemeBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Each character gets its first pinyin reading in lower case appended as [=...]; for
            // example, a character whose first reading is HAO3 becomes 好[=hao3]. Characters
            // ChineseChar rejects, such as Latin letters, are kept. A character with an empty
            // first reading is dropped.
            string input = richTextBox.Selection.Text;
            string rtbeva = string.Empty;
            foreach(var x in input) {
                try {
                    Microsoft.International.Converters.PinYinConverter.ChineseChar cc = new Microsoft.International.Converters.PinYinConverter.ChineseChar(x);
                    if(cc.Pinyins.Count > 0 && cc.Pinyins[0].Length > 0) {
                        string temp = cc.Pinyins[0].ToLower();
                        rtbeva += x.ToString() + "[" + '=' + temp + "]";
                    }
                }catch(System.Exception) {
                    rtbeva += x.ToString();
                }
            }
            richTextBox.Selection.Text = rtbeva;
        }

        private void soundSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {
            try {
                // Seeks only when the drag ends, so the player is not repositioned on every move.
                // The timer then keeps the slider in step.
                var ts = System.TimeSpan.FromSeconds(this.soundSlider.Value);
                this.mediaPlayer.Position = ts;
                this.curTime.Text = ts.ToString(@"hh\:mm\:ss");
            } catch {
                
            }
        }

        private void soundSlider_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            try {
                // Updates the time label both for drags and for timer ticks.
                var ts = System.TimeSpan.FromSeconds(this.soundSlider.Value);
                this.curTime.Text = ts.ToString(@"hh\:mm\:ss");
            } catch {
                
            }
        }

        private void BtnTone3_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // Inserts the chosen audio file's full path as a bracketed marker. An ending of
                // any case is rewritten in lower case; for example, a.MP3 becomes a.mp3.
                string curDir = System.Environment.CurrentDirectory;
                var fileDialog = new Microsoft.Win32.OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Title = "file";
                //判断附件格式

                fileDialog.Filter = "文件(*.mp3)|*.mp3;";
                bool? isOk = fileDialog.ShowDialog();
                // The dialog can change the working directory, so it is restored right after.
                System.Environment.CurrentDirectory = curDir;
                if(isOk==true) {
                    // 获得选中的文件

                    string[] filesName = fileDialog.FileNames;
                    string pathName = filesName[0];
                    if(pathName.EndsWith(".mp3", System.StringComparison.CurrentCultureIgnoreCase)) {
                        pathName = pathName.Substring(0, pathName.Length - 4) + ".mp3";
                    }
                    if(pathName.EndsWith(".wav", System.StringComparison.CurrentCultureIgnoreCase)) {
                        pathName = pathName.Substring(0, pathName.Length - 4) + ".wav";
                    }

                    if(filesName != null && filesName.Length > 0) {
                        Insert("[" + pathName + "]");

                    }
                }
            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e) {
            int selIndex = comboBoxBgType.SelectedIndex;
            // Selecting index 6 and then the current index again raises
            // comboBoxBgType_SelectionChanged for the current item, so its branch runs once more.
            // Other indexes do nothing.
            if(selIndex == 8) {
                comboBoxBgType.SelectedIndex = 6;
                comboBoxBgType.SelectedIndex = 8;
            } else if(selIndex == 7) {
                comboBoxBgType.SelectedIndex = 6;
                comboBoxBgType.SelectedIndex = 7;
            }
        }

        private void sliderQX_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            if(labelQX != null) {
                int val = (int)e.NewValue;
                labelQX.Content = val + "";
            }
        }

        private void BtnColor_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // A selection with mixed colours gives no single brush, so the cast yields null
                // and the exception is swallowed with nothing changed. Red (#FFFF0000) becomes
                // black, and any other colour becomes red.
                var selBaseColor = richTextBox.Selection.GetPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty) as System.Windows.Media.SolidColorBrush;
                string baseColor = selBaseColor.Color.ToString();

                if("#FFFF0000".Equals(baseColor)) {
                    richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Black);
                } else {
                    richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Red);
                }
            }
            catch {

            }
        }

        /// <summary>
        /// [1]
        /// 00:00:01,404  ---> 00:00:04,313
        /// 显卡: 对不起，这台的存量OEM产品不做保修
        /// {语速50，音量50，语调21，echo}：这里我'还{he2}要再加一[yi1稍微长一些的文字][x=]这里我还要再加一。这里我{还要}再加一。
        /// we[直译]已经清除干净，并添加了新元素
        /// </summary>
        /// <param name="srtContent"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<elteNia.model.Srt> ParsingSrt(string srtContent) {
            try {
                // Splits on any line break, drops empty lines and reads groups of three: index,
                // time line and text. Fewer than three non-empty lines give an empty list. A
                // second line without --> makes SerializerSrt throw, and the whole result is null.
                // Callers read either outcome as plain text. Each cue needs exactly one text line,
                // or the following groups shift.
                string[] tempS = srtContent.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                System.Collections.Generic.List<elteNia.model.Srt> srts = new System.Collections.Generic.List<elteNia.model.Srt>();
                for(int i = 0; i < tempS.Length; i++) {
                    string count = System.Linq.Enumerable.ElementAt(tempS, i);
                    if(++i >= tempS.Length) { break; }
                    string time = System.Linq.Enumerable.ElementAt(tempS, i);
                    if(++i >= tempS.Length) { break; }
                    string temp1 = System.Linq.Enumerable.ElementAt(tempS, i);

                    string temp2 = null;

                    elteNia.model.Srt srt = SerializerSrt(count, time, temp1, temp2);
                    srts.Add(srt);
                }
                return srts;
            }catch {
            }
            return null;
        }

        private static elteNia.model.Srt SerializerSrt(string index, string v1, string v2, string v3) {
            // Splits the time line at --> and reads the index with TryParse, which gives 0 for
            // text that is not a number. A fraction shorter than three digits is scaled by 1000 /
            // 30 with integer division and padded to three digits. For example, 00:00:01,12
            // becomes 00:00:01,400, and ,5 becomes ,166.
            elteNia.model.Srt srt = new elteNia.model.Srt();
            int splitIndex = v1.IndexOf("-->");
            int serialNum = 0;
            int.TryParse(index, out serialNum);
            srt.Index = serialNum;
            string tempStart = v1.Substring(0, splitIndex).Trim();
            string tempEnd = v1.Substring(splitIndex + 3).Trim();

            string sTemp = tempStart.Trim();
            string eTemp = tempEnd.Trim();
            // A fraction that fails to parse leaves the time text as it was.
            try {
                int dot = sTemp.IndexOf(",");
                string tts = sTemp.Substring(dot + 1);
                if(tts.Length < 3) {
                    int ttsTemp = int.Parse(tts) * 1000 / 30;
                    tts = ttsTemp.ToString().PadLeft(3, '0');
                    sTemp = sTemp.Substring(0, dot) + "," + tts;
                }

                dot = eTemp.IndexOf(",");
                tts = eTemp.Substring(dot + 1);
                if(tts.Length < 3) {
                    tts = (int.Parse(tts) * 1000 / 30).ToString().PadLeft(3, '0');
                    eTemp = eTemp.Substring(0, dot) + "," + tts;
                }
            }catch {
                
            }

            srt.StartTime = sTemp;
            srt.EndTime = eTemp;
            srt.Content = v2;
            return srt;
        }

        private System.TimeSpan getTime(string time) {
            // Parses exactly hh:mm:ss,fff, with two-digit fields. Text that does not match gives
            // TimeSpan.Zero, so such a cue starts or ends at zero.
            try {
                System.TimeSpan t = System.TimeSpan.Zero;
                System.TimeSpan.TryParseExact(time, "hh\\:mm\\:ss\\,fff", null, out t);
                return t;
            } catch {

            }
            return System.TimeSpan.Zero;
        }

        private void richTextBox_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                // A non-empty selection shows the colour, not-read and replace buttons. The
                // default message is queued first and any matching rule message after it, so the
                // last one queued stays in msgLabel.
                if(richTextBox.Selection.Start != richTextBox.Selection.End) {
                    this.BtnColor.Visibility = System.Windows.Visibility.Visible;
                    this.notReadBtn.Visibility = System.Windows.Visibility.Visible;
                    this.ReplaceBtn.Visibility = System.Windows.Visibility.Visible;
                    this.showMsg("选中内容未设置不读或替换");
                    
                    string selText = richTextBox.Selection.Text;
                    if(this._readTxtingModel != null) {
                        // 判断选择是否需要弹出不读
                        if(this._readTxtingModel.notReadTxts.Contains(selText)) {
                            this.showMsg("该内容将不被朗读");
                        }
                        // 判断选择是否需要弹出替换
                        foreach(elteNia.model.ReplaceTxt t in this._readTxtingModel.replaceTxts) {
                            if(selText.Equals(t.oldTxt)) {
                                this.showMsg("替换为:" + t.newTxt);
                            }
                        }
                    }

                } else {
                    this.BtnColor.Visibility = System.Windows.Visibility.Hidden;
                    this.notReadBtn.Visibility = System.Windows.Visibility.Hidden;
                    this.ReplaceBtn.Visibility = System.Windows.Visibility.Hidden;
                }
            } catch {
                
            }
        }

        private void notReadBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // A gray (#FF808080) selection is un-marked: every occurrence turns black and it
                // is removed from notReadTxts. Any other selection turns gray everywhere and is
                // added, and the model is created on first use. The lists change only in memory
                // until CameraBtn_Click writes them.
                var selBaseColor = richTextBox.Selection.GetPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty) as System.Windows.Media.SolidColorBrush;
                string selText = richTextBox.Selection.Text;
                string baseColor = selBaseColor.Color.ToString();

                if("#FF808080".Equals(baseColor)) {
                    richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Black);
                    ChangeColor(selText, System.Windows.Media.Brushes.Black);
                    //保存到本地
                    _readTxtingModel.notReadTxts.Remove(selText);
                }else {
                    richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Gray);
                    ChangeColor(selText, System.Windows.Media.Brushes.Gray);

                    if(this._readTxtingModel == null) {
                        this._readTxtingModel = new elteNia.model.ReadTxtingModel() {
                            notReadTxts = new System.Collections.Generic.List<string>(),
                            replaceTxts = new System.Collections.Generic.List<elteNia.model.ReplaceTxt>()
                        };
                    }
                    //保存到本地
                    this._readTxtingModel.notReadTxts.Add(selText);
                }
            } catch {
                
            }
        }

        private void ReplaceBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                // The dialog is prefilled with the current replacement for the selected text, if
                // any. On OK with isReplace, the rule for that text is replaced and every
                // occurrence turns red. Otherwise the rule is removed and the occurrences turn
                // black.
                string temp = "";

                string selText = richTextBox.Selection.Text;
                // 获取txt的
                if(this._readTxtingModel != null) {
                    foreach(var txt in this._readTxtingModel.replaceTxts) {
                        if(selText.Equals(txt.oldTxt)) {
                            temp = txt.newTxt;
                        }
                    }
                }
                if(string.IsNullOrEmpty(selText)) {
                    return;
                }
                var ReplaceTxtWindow = new elteNia.windows.ReplaceTxtWindow(temp) {
                    Owner = System.Windows.Application.Current.MainWindow,
                };
                ReplaceTxtWindow.ShowDialog();

                if(ReplaceTxtWindow.DialogResult == true ) {
                    // 替换的文本变成红色
                    var selBaseColor = richTextBox.Selection.GetPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty) as System.Windows.Media.SolidColorBrush;

                    selText = richTextBox.Selection.Text;
                    if(ReplaceTxtWindow.isReplace) {
                        richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Red);
                        ChangeColor(selText, System.Windows.Media.Brushes.Red);

                        if(this._readTxtingModel == null) {
                            this._readTxtingModel = new elteNia.model.ReadTxtingModel() {
                                notReadTxts = new System.Collections.Generic.List<string>(),
                                replaceTxts = new System.Collections.Generic.List<elteNia.model.ReplaceTxt>(),
                            };
                        }
                        // The old entry is removed before the new one is added, which keeps one
                        // rule per oldTxt, with the newest at the end of the list.
                        int oldIndex = -1;
                        for(int i = 0; i < this._readTxtingModel.replaceTxts.Count; i++) {
                            if(selText.Equals(System.Linq.Enumerable.ElementAt(this._readTxtingModel.replaceTxts, i).oldTxt)) {
                                oldIndex = i;
                                break;
                            }
                        }
                        if(oldIndex != -1) {
                            this._readTxtingModel.replaceTxts.RemoveAt(oldIndex);
                        }
                        elteNia.model.ReplaceTxt replaceTxt = new elteNia.model.ReplaceTxt();
                        replaceTxt.oldTxt = selText;
                        replaceTxt.newTxt = ReplaceTxtWindow.txt;
                        this._readTxtingModel.replaceTxts.Add(replaceTxt);

                    } else {
                        richTextBox.Selection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, System.Windows.Media.Brushes.Black);
                        ChangeColor(selText, System.Windows.Media.Brushes.Black);

                        int oldIndex = -1;
                        for(int i = 0; i < this._readTxtingModel.replaceTxts.Count; i++) {
                            if(selText.Equals(System.Linq.Enumerable.ElementAt(this._readTxtingModel.replaceTxts, i).oldTxt)) {
                                oldIndex = i;
                                break;
                            }
                        }
                        if(oldIndex != -1) {
                            this._readTxtingModel.replaceTxts.RemoveAt(oldIndex);
                        }

                    }
                }

            }catch(System.Exception ex) {
                System.Windows.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// 批量选中变色
        /// </summary>
        /// <param name="keywords"></param>
        private System.Collections.Generic.List<System.Windows.Documents.TextRange> ChangeColor(System.Collections.Generic.List<string> keywords, System.Windows.Media.SolidColorBrush brush) {
            // Walks the text runs in order and, in each run, colours the first occurrence of the
            // first listed keyword that the run holds. Select moves the pointer past that match, and
            // the rest of the run is searched again from there for every keyword. A keyword split
            // across runs, or found only before an earlier listed keyword's match in the same run,
            // is not found. The editor's selection is left on the last coloured match.
            System.Collections.Generic.List<System.Windows.Documents.TextRange> list = new System.Collections.Generic.List<System.Windows.Documents.TextRange>();
            for(System.Windows.Documents.TextPointer pointer = richTextBox.Document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward)) {
                if(pointer.GetPointerContext(System.Windows.Documents.LogicalDirection.Forward) == System.Windows.Documents.TextPointerContext.Text) {
                    string context = pointer.GetTextInRun(System.Windows.Documents.LogicalDirection.Forward);
                    foreach(string item in keywords) {
                        int num = 1;
                        num = context.IndexOf(item);
                        if(num != -1) {
                            System.Windows.Documents.TextPointer startpointer = pointer.GetPositionAtOffset(num);
                            System.Windows.Documents.TextPointer endpointer = startpointer.GetPositionAtOffset(item.Length);
                            list.Add(new System.Windows.Documents.TextRange(startpointer, endpointer));
                            pointer = Select(item.Length, startpointer, endpointer, brush);
                            break;
                        }
                    }
                }

            }

            return list;
        }

        /// <summary>
        /// 批量选中变色
        /// </summary>
        /// <param name="keywords"></param>
        private System.Collections.Generic.List<System.Windows.Documents.TextRange> ChangeColor(System.Collections.Generic.List<elteNia.model.ReplaceTxt> keywords, System.Windows.Media.SolidColorBrush brush) {
            // Walks the runs the same way as the string-list overload, matching each rule's
            // oldTxt.
            System.Collections.Generic.List<System.Windows.Documents.TextRange> list = new System.Collections.Generic.List<System.Windows.Documents.TextRange>();
            for(System.Windows.Documents.TextPointer pointer = richTextBox.Document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward)) {
                if(pointer.GetPointerContext(System.Windows.Documents.LogicalDirection.Forward) == System.Windows.Documents.TextPointerContext.Text) {
                    string context = pointer.GetTextInRun(System.Windows.Documents.LogicalDirection.Forward);
                    foreach(var item1 in keywords) {
                        string item = item1.oldTxt;
                        int num = 1;
                        num = context.IndexOf(item);
                        if(num != -1) {
                            System.Windows.Documents.TextPointer startpointer = pointer.GetPositionAtOffset(num);
                            System.Windows.Documents.TextPointer endpointer = startpointer.GetPositionAtOffset(item.Length);
                            list.Add(new System.Windows.Documents.TextRange(startpointer, endpointer));
                            pointer = Select(item.Length, startpointer, endpointer, brush);
                            break;
                        }
                    }
                }

            }

            return list;
        }


        /// <summary>
        /// 单个选中
        /// </summary>
        /// <param name="keyword"></param>
        private System.Collections.Generic.List<System.Windows.Documents.TextRange> ChangeColor(string keyword, System.Windows.Media.SolidColorBrush brush) {

            // Colours the occurrences of one keyword, run by run. After each match the walk
            // resumes past it, so later occurrences in the same run can also be coloured.
            System.Collections.Generic.List<System.Windows.Documents.TextRange> list = new System.Collections.Generic.List<System.Windows.Documents.TextRange>();
            for(System.Windows.Documents.TextPointer pointer = richTextBox.Document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward)) {
                if(pointer.GetPointerContext(System.Windows.Documents.LogicalDirection.Forward) == System.Windows.Documents.TextPointerContext.Text) {
                    string context = pointer.GetTextInRun(System.Windows.Documents.LogicalDirection.Forward);
                    int num = 1;
                    num = context.IndexOf(keyword);
                    if(num != -1) {
                        System.Windows.Documents.TextPointer startpointer = pointer.GetPositionAtOffset(num);
                        System.Windows.Documents.TextPointer endpointer = startpointer.GetPositionAtOffset(keyword.Length);
                        list.Add(new System.Windows.Documents.TextRange(startpointer, endpointer));
                        pointer = Select(keyword.Length, startpointer, endpointer, brush);
                    }
                }
            }
            return list;
        }

        private System.Windows.Documents.TextPointer Select(int length, System.Windows.Documents.TextPointer start, System.Windows.Documents.TextPointer end, System.Windows.Media.SolidColorBrush brush) {
            // Moves the editor selection onto the match, colours it and returns the position after
            // it. The caller's loop then advances once more from that position.
            System.Windows.Documents.TextSelection textselection = richTextBox.Selection;
            textselection.Select(start, end);
            textselection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, brush);
            return end.GetNextContextPosition(System.Windows.Documents.LogicalDirection.Forward);
        }

        /// <summary>
        /// isPopupOpen mirrors whether the popup is open. setFyr clears it when it closes the popup after a
        /// choice.
        /// </summary>
        private void FayinrenBtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            if(this.isPopupOpen) {
                this.MyPopup.IsOpen = false;
                this.isPopupOpen = false;
            } else {
                this.MyPopup.IsOpen = true;
                this.isPopupOpen = true;
            }
        }

        /// <summary>
        /// The chooser page must implement IBasePage; it gets this page so it can call setFyr.
        /// </summary>
        private void chooseFyrFrame_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e) {
            (e.Content as IBasePage).SetExtraData(this);
        }

        private void MyPopup_Closed(object sender, System.EventArgs e) {
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
        }
    }
}
