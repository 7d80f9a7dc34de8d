/*
 * Runs the page for ordering human voice-over work. Init loads the voice actors from the server
 * into the combo box, and each actor selection loads that actor's sample works into the grid. The
 * rich text box holds the script, and tishi reprices it on every edit or grid click. makeOrTry
 * checks the user's balance or tries, submits the base64 text with a signature, stores a local
 * SQLite row and can upload an attachment. Other handlers play, export or copy the cached sample
 * mp3 and filter the actor list. A trailing "----" placeholder actor means "use the dubber of the
 * selected grid work", and most handlers resolve it the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using NAudio.Wave;
using elteNia.api;
using elteNia.business;
using elteNia.model;
using elteNia.Properties;
using elteNia.sqlLite;
using Microsoft.Win32;
using Aliyun.OSS.Samples;
using elteNia.util;
using elteNia.windows;
using System.Threading;
using System.Windows.Media;
using System.Windows.Documents;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace elteNia.pages
{
    /// <summary>
    /// RealPersonPage.xaml 的交互逻辑
    /// </summary>
    public partial class RealPersonPage : Page
    {
        private bool isTransformed = false;

        /// <summary>
        /// Items bound to comboBoxFayinren. showFyr appends one entry per actor to whichever list
        /// object this field holds at that moment, and showTemplates and makeOrTry swap in a fresh
        /// empty list.
        /// </summary>
        private List<ComboBoxItem> fyrlist;//发音人列表
        private List<ComboBoxItem> bgTypelist; // Background types
        private List<ComboBoxItem> bglist; // Background music

        /// <summary>
        /// Grid source of sample works. showTemplates and SearchBtn_Click replace it as a whole
        /// rather than editing it.
        /// </summary>
        private ObservableCollection<DubWork> _li;
        /// <summary>
        /// Single playback instance. Every play handler stops and closes the previous player before
        /// creating a new one, so only one sample sounds at a time.
        /// </summary>
        MediaPlayer mediaPlayer;
        private Semaphore _s = new Semaphore(0, 1);
        string zdyInputFile;
        /// <summary>
        /// Passed with isNTimes into the mixer's doMix or doMix4XP call in doDub.
        /// </summary>
        private bool isWbjy = false; // Background music loop
        private bool isNTimes = false; // Number of times to play background music
        private bool isRepeatPlay = false; // Alternate background music
                                           //显示人声的列表
        private List<AuditionPerson> auditionPeoples;
        /// <summary>
        /// Set by makeOrTry to the generated work id. UploadFile reads it back as the object key.
        /// </summary>
        private string _workId = null;//workid

        /// <summary>
        /// Loaded can fire every time the page is shown again, so this flag limits the server fetch
        /// to the first time.
        /// </summary>
        bool isFirst = true;
        public RealPersonPage()
        {
            InitializeComponent();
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
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Any failure, such as an unreachable server or malformed JSON, ends on the status
            // label and leaves the combo box empty.
            try
            {
                fyrlist = new List<ComboBoxItem>();
                string url = "/dubDubber/selectByMachine";
                Dictionary<string, string> paramter = new Dictionary<string, string>();
                paramter.Add("machine", "0");
                string resultR = ApiUtil.post(url, paramter);
                auditionPeoples = JsonConvert.DeserializeObject<List<AuditionPerson>>(resultR);

                // The placeholder goes last, which SearchBtn_Click relies on. Its prices, 10 per
                // character and a 1000 minimum, only count when no grid work is selected, because
                // oneCost prefers the work's price.
                auditionPeoples.Add(new AuditionPerson("----", "-",null) { type = "-",id="9999",scene="-" ,price=10f,minPrice=1000f});
                showFyr(auditionPeoples);
            }
            catch (Exception ex)
            {
                showMsg(ex.Message);
            }
        }
        /// <summary>
        /// Builds the combo label as name plus "--(type类)" unless the type is "-", so an actor
        /// named A of type B shows "A--(B类)". It keeps the actor object in DataContext, which is
        /// where every handler reads it back from.
        /// </summary>
        private void showFyr(List<AuditionPerson> objs)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                var cbi = new ComboBoxItem();
                string type = "";
                if (!"-".Equals(objs[i].type))
                {
                    type = "--(" + objs[i].type + "类)";
                }
                cbi.Content = objs[i].name + type;

                cbi.DataContext = objs[i];
                fyrlist.Add(cbi);
            }

            //设置音色下拉框
            comboBoxFayinren.ItemsSource = null;
            comboBoxFayinren.ItemsSource = fyrlist;
            comboBoxFayinren.Items.Refresh();
            if (fyrlist.Count > 0)
            {
                // Selecting the first entry raises comboBoxFayinren_SelectionChanged, which loads
                // that actor's works and reprices the text.
                comboBoxFayinren.SelectedIndex = 0;
            }
        }

        private void importBtn_Click(object sender, RoutedEventArgs e)
        {
            // A blank result means nothing was chosen, and the editor is left untouched. Otherwise
            // the returned string replaces the whole text.
            string file = CommonTools.importFile("可选文件|*.doc;*.docx;*.txt;");
            if (string.IsNullOrWhiteSpace(file))
            {
                return;
            }
            SetText(file);
        }

        private void msgLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                e.Handled = true;
                // Handled stops the click from reaching the parent. A failure to start the browser
                // is ignored.
                Process.Start(App.getMyWebsite() + "/helpDub.html");
            }
            catch { }
        }

        private void FlowDocument_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the editor only when it holds one of the two hint texts exactly, so clicking
            // never erases the user's own script.
            string content = GetText(richTextBox).Trim();
            if ("真人配音已正式开放运行，充值享优惠。".Equals(content) || ("真人配音流程：\n" +
      " 1、首先在左侧选择合适的配音老师或参考样音；\n" +
      " 2、然后在右侧空白处输入您要配音的文字内容；\n 可以点击上方的'粘贴'按钮，将文字复制进来，也可以点击上方的'导入'按钮，将word等文档的内容导入进来\n" +
      " 3、点击'免费试音'或'制作'按钮，提交配音作品；\n" +
      " 4、在'我的作品'中，可以查看配音作品的进度跟完成情况。").Equals(content))
            {
                richTextBox.Document.Blocks.Clear();
            }
        }

        private void richTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only line breaks are removed before the emptiness test. Text made only of spaces
            // therefore counts as content and the hint is not restored.
            string result = GetText(richTextBox);
            result = result.Replace("\r\n", "");
            if ("".Equals(result))
            {
                richTextBox.Document.Blocks.Clear();
                Paragraph p = new Paragraph();

                p.Inlines.Add("真人配音流程：\n" +
            " 1、首先在左侧选择合适的配音老师或参考样音；\n" +
            " 2、然后在右侧空白处输入您要配音的文字内容；\n 可以点击上方的'粘贴'按钮，将文字复制进来，也可以点击上方的'导入'按钮，将word等文档的内容导入进来\n" +
            " 3、点击'免费试音'或'制作'按钮，提交配音作品；\n" +
            " 4、在'我的作品'中，可以查看配音作品的进度跟完成情况。");
                p.Foreground = Brushes.Gray;
                richTextBox.Document.Blocks.Add(p);
            }
        }

        private void richTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            tishi();
        }

        /// <summary>
        /// Recomputes the character count and price after any edit, actor change or grid click.
        /// When the placeholder is selected, the actor is resolved from the selected work's dubber
        /// id. Any exception, for example the placeholder with no work selected, is swallowed and
        /// leaves dubberTb blank and the old message shown. The price is kept in hundredths and
        /// shown divided by 100, so a cost of 1500 reads as 15元.
        /// </summary>
        private void tishi()
        {
            try
            {
                dubberTb.Text = "";
                int len = WordsUtil.GetLength(GetText(richTextBox).Trim());
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                if ("----".Equals(ap.name))
                {
                    DubWork w = dataGrid.SelectedItem as DubWork;

                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (w.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }
                dubberTb.Text = ap.name;
                float t = oneCost(len, ap);
                showMsg($"已输入{len}字，根据您选中的配音老师及参考样音，价格为{t / 100}元");
            }
            catch { }

        }
        /// <summary>
        /// 鼠标右击，清除欢迎文字
        /// </summary>
        private void playBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            string content = GetText(richTextBox);
            // The comparison includes the trailing "\r\n" that GetText appends after the last
            // paragraph, so the welcome text must match exactly.
            if ("欢迎使用声悦配音专家，我们专注语音识别、语音合成软件，淘宝搜声悦科技2017。\r\n".Equals(content))
            {
                richTextBox.Document.Blocks.Clear();
            }
        }

        private void comboBoxFayinren_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, for example while showFyr resets ItemsSource to
                // null, AddedItems is empty. Indexing it then throws and the catch ignores it.
                AuditionPerson x = (e.AddedItems[0] as ComboBoxItem).DataContext as AuditionPerson;
                showTemplates(x);
                tishi();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Shows the actor's remark and fetches that actor's works by id. It rebinds the grid with
        /// a new collection, so any previous grid selection is lost.
        /// </summary>
        private void showTemplates(AuditionPerson ap)
        {
            OnlineTBox.Text = ap.remark;

            // Replacing fyrlist here leaves the combo box bound to the previous list object. The
            // next showFyr call then fills this new, empty list.
            fyrlist = new List<ComboBoxItem>();
            string url = "/dubWorks/selectByDubber";
            Dictionary<string, string> paramter = new Dictionary<string, string>();
            paramter.Add("dubber", ap.id);
            string resultR = ApiUtil.post(url, paramter);
            List<DubWork> works = JsonConvert.DeserializeObject<List<DubWork>>(resultR);
            _li = new ObservableCollection<DubWork>();
            foreach (DubWork dubWork in works)
            {
                _li.Add(dubWork);
            }

            dataGrid.ItemsSource = _li;
            dataGrid.Items.Refresh();
        }


        private void label1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Modal, so this page waits until the listen window closes.
            var win = new RealPersonListenWindow();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.ShowDialog();
        }

        #region Somefuntion

        /// <summary>
        /// The range spans the whole document, and each paragraph's text ends with "\r\n". That is
        /// why callers Trim or compare against text with a trailing break.
        /// </summary>
        private string GetText(RichTextBox richTextBox) // 获取富文本内容
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            return textRange.Text;
        }

        private void SetText(string str)    // 设定富文本内容
        {
            // Replaces all paragraphs with plain text, so any formatting in the editor is
            // discarded.
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.Text = str;
        }

        // This gets the out put file name
        private string SelectSaveFile(object name, string extension)
        {
            // The save dialog can change the process's current directory. It is restored
            // afterwards because relative paths such as the audition cache resolve against it. A
            // cancelled dialog returns null.
            var currentDirectory = Environment.CurrentDirectory;
            var sf = new SaveFileDialog();
            sf.FileName = Path.GetFileNameWithoutExtension("yixun配音");
            sf.Filter = extension;
            string file = null;
            if (sf.ShowDialog() == true)
            {
                file = sf.FileName;
            }
            Environment.CurrentDirectory = currentDirectory;
            return file;
        }

        /// <summary>
        /// Copies pitch, speed, voice, volume and text from fyrParam, but fixes Rdn to 2, the
        /// sample rate to 16000 and the text encoding to gb2312. It synthesizes the speech, then
        /// mixes the speech file with the background file at two background volumes. Windows major
        /// version 6 or later uses doMix, and older systems use doMix4XP. Any exception goes to the
        /// status label instead of propagating.
        /// </summary>
        private void doDub(KDXFText2SoundParamter fyrParam, int bgVolume, int bgVolume2, string bgFileName)
        {
            try
            {
                KDXFText2SoundParamter param = new KDXFText2SoundParamter();
                param.Pitch = fyrParam.Pitch;
                param.Rdn = 2;
                param.Speed = fyrParam.Speed;
                param.Sample_rate = 16000;
                param.Text_encoding = "gb2312";
                param.Voice_name = fyrParam.Voice_name;
                param.Volume = fyrParam.Volume;
                param.Ptext = fyrParam.Ptext;
                // A relative name, so the mixer reads it from the current directory.
                string tempLocalFile = "tts_sample.wav";

                Text2Sound _text = new Text2Sound();
                param.setAllPart(fyrParam.getAllPart());
                showMsg("开始配音...");
                _text.DoText2Sound(param);

                showMsg("正在配音...");
                //2.调用混音程序
                MixProperties soundFile = new MixProperties();
                soundFile.FileName = tempLocalFile;
                soundFile.Volume = fyrParam.Volume;
                MixProperties bgFile = new MixProperties();
                bgFile.FileName = bgFileName;
                bgFile.Volume = bgVolume;
                bgFile.Volume2 = bgVolume2;
                MixSoundAndBackground mixer = new MixSoundAndBackground(soundFile, bgFile);

                if (Environment.OSVersion.Version.Major >= 6)
                {
                    mixer.doMix(param.getAllPart(), isWbjy, isNTimes);
                }
                else
                {
                    mixer.doMix4XP(param.getAllPart(), isWbjy, isNTimes);
                }
                showMsg("配音完成。");
            }
            catch (Exception ex)
            {
                showMsg(ex.Message);
            }
        }

        private void showMsg(string msg)
        {
            // BeginInvoke makes this callable from any thread. SystemIdle priority means the label
            // changes only after pending UI work, and when several messages queue up the last one
            // stays visible.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                msgLabel.Content = msg;
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        private void Insert(string text)
        {
            if (richTextBox.Selection != null)
            {
                // Appends after the selected text rather than replacing it. With nothing selected,
                // the text lands at the caret.
                richTextBox.Selection.Text = richTextBox.Selection.Text + text;
            }
        }

        /// <summary>
        /// On Windows 6 or later, decodability is tested by opening the file with
        /// MediaFoundationReader and disposing it at once. On older systems it returns true without
        /// checking. Failures show a message box and return false.
        /// </summary>
        private bool TryOpenInputFile(string file)
        {
            bool result = false;
            try
            {
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    using (var reader = new MediaFoundationReader(file))
                    {
                        result = true;
                        return result;
                    }
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Not a supported input file ({0})", ex.Message));
            }
            return result;
        }

        #endregion

        private void CopyBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies the full document text, including the trailing paragraph breaks.
                Clipboard.SetText(GetText(richTextBox));
                MessageBox.Show("复制成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了" + ex);
            }
        }

        private void PasteBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string result = GetText(richTextBox);
                // The hint text is removed first so pasted text does not land below it. AppendText
                // always adds at the end of the document, whatever the caret position.
                if (("真人配音流程：\n" +
      " 1、首先在左侧选择合适的配音老师或参考样音；\n" +
      " 2、然后在右侧空白处输入您要配音的文字内容；\n 可以点击上方的'粘贴'按钮，将文字复制进来，也可以点击上方的'导入'按钮，将word等文档的内容导入进来\n" +
      " 3、点击'免费试音'或'制作'按钮，提交配音作品；\n" +
      " 4、在'我的作品'中，可以查看配音作品的进度跟完成情况。").Equals(result.Trim()))
                {
                    richTextBox.Document.Blocks.Clear();
                }
                richTextBox.AppendText(Clipboard.GetText());
            }
            catch (Exception ex)
            {
                showMsg(ex.Message);
            }
        }
        /// <summary>
        /// 文本模板
        /// </summary>
        private void TextTemplateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                e.Handled = true;
                TextTemplateWindow window = new TextTemplateWindow();
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Only a true dialog result replaces the editor. The content is reset to one
                // paragraph holding the template text.
                if (window.ShowDialog() == true)
                {
                    richTextBox.Document.Blocks.Clear();
                    Paragraph p = new Paragraph();
                    p.Inlines.Add(window.TemplateContent);
                    richTextBox.Document.Blocks.Add(p);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错误" + ex.Message);
            }
        }
        /// <summary>
        /// 保存到模板
        /// </summary>
        private void Save2TextTemplateBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blank content is rejected before any file access.
                string str = GetText(richTextBox);
                if (string.IsNullOrWhiteSpace(str))
                {
                    showMsg("内容为空");
                    return;
                }
                // New text goes in front of the existing file content, separated by blank lines.
                // If the file already contains this exact block, the file is rewritten unchanged.
                // For example, saving "A" to a file holding "B" gives the A block followed by B.
                str += "\r\n\r\n";
                // The path is relative to the current directory. A missing txt folder makes the
                // writer throw, and the catch below shows that.
                string filePath = Environment.CurrentDirectory + "//txt//" + "我的" + ".txt";
                if (File.Exists(filePath))
                {
                    // Reading and writing both use Encoding.Default, the system ANSI code page, so
                    // the file keeps one encoding across saves.
                    StreamReader sr = new StreamReader(filePath, Encoding.Default);
                    string t = sr.ReadToEnd();

                    if (!t.Contains(str))
                    {
                        str += t;
                    }
                    else
                    {
                        str = t;
                    }
                    sr.Close();
                }


                StreamWriter sw = new StreamWriter(filePath, false, Encoding.Default);

                sw.Write(str);
                sw.Flush();
                sw.Close();
                showMsg("保存成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show("出错了" + ex.Message);
            }
        }
        /// <summary>
        /// 美化文本
        /// </summary>
        private void BeautifyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removes the listed symbols and turns each line break into "。". For example,
            // "a#b\r\nc\r\n" becomes "ab。c。". Unlike BeautifyContent, it does not collapse
            // repeated marks or whitespace.
            string str = GetText(richTextBox);
            string[] vs = { "@", "#", "$", "^", "&", "~", "*" };
            foreach (var s in vs)
            {
                str = str.Replace(s, "");
            }
            str = str.Replace("\r\n", "。");
            SetText(str);
        }
        /// <summary>
        /// 清空内容
        /// </summary>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            richTextBox.Document.Blocks.Clear();
        }
        /// <summary>
        /// 免费试音
        /// </summary>
        private void AuditionBtn_Click(object sender, RoutedEventArgs e)
        {
            makeOrTry(true);
        }
        //制作按钮
        private void MakeBtn_Click(object sender, RoutedEventArgs e)
        {
            makeOrTry();
        }

        /// <summary>
        /// Shared path for auditions (isTry) and paid orders. It runs the local limits and the
        /// login check, then the server balance check. Next comes the user's confirmation, then the
        /// server submission, then the local record and the optional upload. Each failed check
        /// returns before anything is sent.
        /// </summary>
        private void makeOrTry(bool isTry = false)
        {
            //提交的内容
            string content = GetText(richTextBox);
            // The 5000 limit counts raw string characters after trimming, not WordsUtil's length.
            if (content.Trim().Length > 5000)
            {
                MessageBox.Show("内容过长,最多5000字");
                return;
            }

            // Unregistered users are limited by untrimmed length. Registered users must get a
            // Verification response containing "success".
            if (!Settings.Default.isRegistered)
            {
                if (content.Length > 60)
                {
                    MessageBox.Show("未注册用户转换字数不能超过40");
                    return;
                }
            }
            else
            {
                if (OperateHttpWeb.Verification().IndexOf("success") == -1)
                {
                    MessageBox.Show("您已经退出登录，请重新注册/登录");
                    return;
                }
            }

            // The cleaned text is used only for counting and pricing. content1 below, the raw
            // trimmed editor text, is what gets submitted and stored.
            content = BeautifyContent(content.Trim());

            try
            {
                //工作的名称
                string workName = string.Empty;
                DubWork dw = dataGrid.SelectedItem as DubWork;
                if (dw != null)
                {
                    workName = dw.name;
                }
                //作品分享列表的id，同时是oss的objectId
                string oid = DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + getExtension();
                this._workId = oid;

                //发音人的信息
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                // With the placeholder selected and no grid work chosen, dw is null. The lookup
                // then throws, and the outer catch shows the message.
                if ("----".Equals(ap.name))
                {
                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (dw.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }
                //发音人
                string fyr = ap.id;
                //老师的姓名
                string teacherName = ap.name;
                //提交的内容
                string content1 = GetText(richTextBox).Trim();
                //机器码
                string regCode = Settings.Default.RegisterCode;
                //签名
                string sign = EncryptUtil.HmacSHA1Encrypt(EncryptUtil.MD5(regCode + oid).ToUpper(), Config.dubAppsecretKey);
                //状态：配音新建或试音新建
                string status = "配音新建";
                
                string url2 = Settings.Default.DubServiceUrl + "/xfYun/getTime?registerCode=" + Settings.Default.RegisterCode;
                string result2 = OperateHttpWeb.GetUrltoHtml(url2, "utf-8");
                SysBill showInfo = null;
                try
                {
                    // A failed parse leaves balance and tries at 0. An audition then fails the
                    // tries check, and a paid order fails because oneCost never returns less than
                    // the actor's minimum.
                    showInfo = JsonConvert.DeserializeObject<SysBill>(result2);
                }
                catch { }

                //配音的文本内容的长度
                int contentLen = WordsUtil.GetLength(content.Trim());
                //余额
                float money2 = 0;
                int tryTimes2 = 0;
                if (showInfo != null)
                {
                    money2 = showInfo.words;
                    tryTimes2 = showInfo.tryTimes;
                }

                bool flag = true;
                string m = null;
                if (isTry)
                {
                    status = "试音新建";
                    m = string.Format("配音字数：{0}\n配音老师：{1}\n参考模板：{2}\n消耗试音次数：{3}次\n剩余试音次数：{4}次", contentLen, teacherName, workName, 1, tryTimes2);
                    // The checks are independent, so a short text with no tries left gets both
                    // notes appended before the dialog.
                    if (contentLen < 300)
                    {
                        m += "\n真人老师要求300字以上才能试音";
                        flag = false;
                    }
                    if (tryTimes2 < 1)
                    {
                        m += "\n试音次数不足";
                        flag = false;
                    }
                }
                else
                {
                    // Cost and balance are both in hundredths. For example, a cost of 1500 against
                    // a balance of 1000 adds "余额不足" and blocks the order.
                    float f =oneCost(contentLen, ap);
                    m = string.Format("配音字数：{0}\n配音老师：{1}\n参考模板：{2}\n扣费金额：{3}元\n您的余额：{4}元", contentLen, teacherName, workName, f / 100, money2 / 100);
                    if (f > money2)
                    {
                        m += "\n余额不足";
                        flag = false;
                    }
                }

                if (!flag)
                {
                    MessageBox.Show(m,"提示",MessageBoxButton.OK);
                    return;
                }
                var win = new RealPersonSubmitWindow();
                win.orderInfo = m;
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Anything other than confirmation cancels before the server is contacted.
                if (win.ShowDialog() != true)
                {
                    return;
                }

                string remark = win.remark;

                fyrlist = new List<ComboBoxItem>();
                string url = "/dubTask/addTaskDub";
                Dictionary<string, string> paramter = new Dictionary<string, string>();
                paramter.Add("id", oid);
                paramter.Add("fyr", fyr);
                paramter.Add("bgmusic", workName);
                // The raw text is sent as base64 of its UTF-8 bytes. The voice and background
                // settings are fixed strings, not read from any control.
                string base64Content = Convert.ToBase64String(Encoding.GetEncoding("utf-8").GetBytes(content1));
                paramter.Add("content", base64Content);
                paramter.Add("fyrYusu", "51");
                paramter.Add("fyrYudiao", "51");
                paramter.Add("fyrYinliang", "100");
                paramter.Add("bgYinliang1", "100");
                paramter.Add("bgYinliang2", "40");
                paramter.Add("status", status);
                paramter.Add("registerCode", regCode);
                paramter.Add("machineCode", "pc" + remark);
                paramter.Add("remark", sign);//检验提交的合法性
                string result = ApiUtil.post(url, paramter);
                // Only the exact reply "success" counts. Any other reply is shown as is and stops
                // before the local record.
                if (!"success".Equals(result))
                {
                    MessageBox.Show(result);
                    return;
                }



                string music = "";


                //在本地数据库中新增一条记录
                string content2 = content1.Length > 40 ? content1.Substring(0, 40) + "..." : content1;


                SqLiteFactory.GetInstance().InsertValues("works", new string[]{
        oid,
        teacherName,
        "50",
        "100",
        "50",
        "50",
        content1.Replace("'", "’"),
        workName,
        "真人配音",
        DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
        status,
        content2,
        music,
        "",
        "100",
        "40"
      });
                // Runs after the local insert. The confirmation appears without waiting for the
                // upload to finish.
                UploadFile();
                MessageBox.Show("配音任务已提交，可以在“我的作品”查看进度");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 获取文件后缀
        /// </summary>
        /// <returns></returns>
        private string getExtension()
        {
            try
            {
                string file = fileTb.Text.Trim();
                if (string.IsNullOrWhiteSpace(file))
                {
                    return "";
                }
                FileInfo fileInfo = new FileInfo(file);
                return fileInfo.Extension;
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Uploads only when the work id got an extension, that is when an attachment was chosen.
        /// The file at fileTb is stored under the work id as key. The delegate runs on a pool
        /// thread, and its result or exception never reaches this page.
        /// </summary>
        private void UploadFile()
        {
            try
            {
                if (!this._workId.Contains("."))
                {
                    return;
                }
                string fileFullName = fileTb.Text.Trim();
                Action a = () =>
                {
                    PutObjectSample.PutObjectFromFile("mybucket-oss", this._workId, fileFullName);
                };
                a.BeginInvoke(null, null);//异步处理，不用等结果
            }
            catch { }
        }
        
        /// <summary>
        /// 本次配音花费的金额
        /// </summary>
        /// <param name="len">文字长度</param>
        /// <returns></returns>
        private float oneCost(int len,AuditionPerson ap)
        {
            DubWork dubwork = dataGrid.SelectedItem as DubWork;
            float money2=-1;
            if (dubwork == null)
            {
                money2 = len * ap.price;
            }
            else
            {
                workTb.Text = dubwork.name;
                //按参考样音的单价计算
                money2 = len * dubwork.price;
            }
            if (money2 < ap.minPrice)
            {
                money2 = ap.minPrice;
            }

            return money2;
        }

        private void MyWorksBtn_Click(object sender, RoutedEventArgs e)
        {
            // The parameter must be set before switching tabs so the works page can read which
            // category to show.
            MainWindow window = Window.GetWindow(this) as MainWindow;
            PageLoadParameter.WorksPageParameter = "真人配音";
            window.TabControl(6);
        }

       
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            try
            {
                // The register code is passed as the page's query string.
                System.Diagnostics.Process.Start(App.getMyWebsite()+"/111.html?" + Settings.Default.RegisterCode);
            }
            catch (Exception)
            {
            }
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            try
            {
                // Handled is set first so the click does not also reach the parent element.
                System.Diagnostics.Process.Start("https://item.taobao.com/item.htm?id=626817319690");
            }
            catch (Exception)
            {
            }
        }

        private void stopHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closing releases the opened file. Setting the field to null lets the next play
                // create a fresh player.
                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
            }
            catch { }
        }

        private void playHLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, the first row is selected. An empty grid still yields
                // null and shows the message.
                DubWork dw = dataGrid.SelectedItem as DubWork;
                if (dw == null)
                {
                    dataGrid.SelectedIndex = 0;
                    dw = ((DubWork)dataGrid.SelectedItem);
                }

                if (dw == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }

                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
                mediaPlayer = new MediaPlayer();

                // The cache layout is audition/<dubber>/<work name>.mp3. Both paths are checked so
                // a dubber id or work name cannot leave the audition folder.
                string dir = CheckAuditionPath("audition//" + dw.dubber);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = CheckAuditionPath(dir + "//" + dw.name + ".mp3");

                //发音人的信息
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                // The placeholder is resolved to the work's dubber because the download URL needs
                // the actor's name, not the placeholder's.
                if ("----".Equals(ap.name))
                {

                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (dw.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }
                string teacherName = ap.name;
                if (!File.Exists(f))
                {
                    // Downloads only when the cache file is missing, so later plays reuse the
                    // local copy.
                    downLoadMediaFile(Settings.Default.DubMediaUrl + "/RealPerson/" + teacherName + "/" + dw.name, f);
                }

                mediaPlayer.Open(new Uri(f, UriKind.RelativeOrAbsolute));
                mediaPlayer.Volume = 1;
                mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }



        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row changes which price oneCost uses, so the displayed price is
            // recomputed.
            tishi();
        }

        /// <summary>
        /// Synchronous, so the UI thread waits until the whole file has been saved to the given
        /// local path.
        /// </summary>
        private static void downLoadMediaFile(string url, string name)
        {
            //下载网络媒体文件到本地


            //创建WebClient实例 

            using (WebClient client = new WebClient())
            {
                //下载远程媒体文件到本地

                client.DownloadFile(new Uri(url), name);
            }
        }

        /// <summary>
        /// Both paths are resolved against the current directory. The base gets a trailing
        /// separator so a sibling such as "auditionX" does not pass the prefix test, and the test
        /// ignores case. For example, "audition//a" passes while "audition//..//x" throws. The
        /// original relative path is returned, not the full one.
        /// </summary>
        private static string CheckAuditionPath(string path)
        {
            string baseDir = Path.GetFullPath("audition").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("无效的音频路径");
            }
            return path;
        }

        private void dataGrid_Selected(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("ddddddssd");

        }

        /// <summary>
        /// The same flow as playHLink_Click, but errors go to the status label instead of a message
        /// box.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DubWork dw = dataGrid.SelectedItem as DubWork;
                if (dw == null)
                {
                    dataGrid.SelectedIndex = 0;
                    dw = ((DubWork)dataGrid.SelectedItem);
                }

                if (dw == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }

                if (mediaPlayer != null)
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                    mediaPlayer = null;
                }
                mediaPlayer = new MediaPlayer();

                string dir = CheckAuditionPath("audition//" + dw.dubber);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = CheckAuditionPath(dir + "//" + dw.name + ".mp3");
                //发音人的信息
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                if ("----".Equals(ap.name))
                {

                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (dw.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }

                string teacherName = ap.name;

                if (!File.Exists(f))
                {
                    downLoadMediaFile(Settings.Default.DubMediaUrl + "/RealPerson/" + teacherName + "/" + dw.name, f);
                }

                mediaPlayer.Open(new Uri(f, UriKind.RelativeOrAbsolute));
                mediaPlayer.Volume = 1;
                mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                showMsg(ex.Message);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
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
            catch { }

        }

        /// <summary>
        /// Ensures the sample is cached, then copies it to a path the user picks.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                DubWork dw = dataGrid.SelectedItem as DubWork;
                if (dw == null)
                {
                    dataGrid.SelectedIndex = 0;
                    dw = ((DubWork)dataGrid.SelectedItem);
                }
                if (dw == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }

                string dir = CheckAuditionPath("audition//" + dw.dubber);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = CheckAuditionPath(dir + "//" + dw.name + ".mp3");
                //发音人的信息
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                if ("----".Equals(ap.name))
                {
                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (dw.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }

                string teacherName = ap.name;

                if (!File.Exists(f))
                {
                    downLoadMediaFile(Settings.Default.DubMediaUrl + "/RealPerson/" + teacherName + "/" + dw.name, f);
                }

                string file;
                // The save dialog can move the current directory. It is restored because the
                // relative cache path f is resolved against it.
                var currentDirectory = Environment.CurrentDirectory;
                file = FileDialogUtil.SelectSaveFile2(dw.name, "mp3文件|*.mp3");
                Environment.CurrentDirectory = currentDirectory;
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }
                // Without the overwrite flag, File.Copy throws if the target already exists. The
                // catch shows that as a message.
                File.Copy(f, file);
                MessageBox.Show("导出成功");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Button_Click does not use its arguments, so null is passed for both.
            Button_Click(null, null);
        }

        private void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            try
            {
                System.Diagnostics.Process.Start(App.getMyWebsite() + "/realDub.html");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 去除特殊字符
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string BeautifyContent(string content)
        {
            string[] vs = { "@", "#", "$", "^", "&", "~", "*","'","\""};
            foreach (var s in vs)
            {
                content = content.Replace(s, "");
            }
            content = content.Replace("\r\n", "。");

            content = Regex.Replace(content, @"\s+", " ");
            //合并“。”
            content = Regex.Replace(content, "[。]+", "。");
            return content;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filters the full list by the button's text. Male and female match "_NAN_" and
                // "_NV_" in the id, the category buttons match the scene, and "顺序" sorts by id.
                // The placeholder is left out of every filter because of its id "9999" and scene
                // "-". An actor with a null scene or id throws, and the list stays as it was.
                string c = (sender as RadioButton).Content.ToString();
                if ("默认".Equals(c))
                {
                    showFyr(this.auditionPeoples);
                }else if ("男声".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.id.Contains("_NAN_"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);

                }
                else if ("女声".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.id.Contains("_NV_"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);
                }
                else if ("专题".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.scene.Contains("专题"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);
                }
                else if ("促销".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                  {
                      if (auditionPerson.scene.Contains("促销"))
                      {
                          return true;
                      }
                      else
                      {
                          return false;
                      }
                  });
                    showFyr(aps);
                }
                else if ("广告".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.scene.Contains("广告"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);
                }
                else if ("外语".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.scene.Contains("外语"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);
                }
                else if ("短视频".Equals(c))
                {
                    var aps = this.auditionPeoples.FindAll(auditionPerson =>
                    {
                        if (auditionPerson.scene.Contains("短视频"))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    });
                    showFyr(aps);
                }else if ("顺序".Equals(c))
                {
                    // OrderBy uses the default string comparer, so ids are ordered as strings and
                    // "10" comes before "9".
                    var aps = this.auditionPeoples.OrderBy(p => p.id).ToList();
                    showFyr(aps);
                }

            }
            catch { }
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
           
            try
            {
                // A filtered or re-sorted list need not end with the placeholder, so the full list
                // is shown again first.
                showFyr(this.auditionPeoples);
                // The placeholder is the last entry, so selecting it makes pricing and playback
                // follow the searched work's dubber. That selection also reloads the grid through
                // showTemplates, which is why the search results are bound only after this.
                int n = this.comboBoxFayinren.Items.Count;
                this.comboBoxFayinren.SelectedIndex = n - 1;
                string keywords = this.searchTb.Text.Trim();
                string url = "/selectWorks";
                Dictionary<string, string> paramter = new Dictionary<string, string>();
                paramter.Add("keywords", keywords);
                paramter.Add("pageNum", "1");
                // Only the first page of results is requested. Any failure empties the grid
                // instead of keeping old rows.
                string resultR = ApiUtil.post(url, paramter);
                List<DubWork> works = JsonConvert.DeserializeObject<List<DubWork>>(resultR);
                _li = new ObservableCollection<DubWork>();
                foreach (DubWork dubWork in works)
                {
                    _li.Add(dubWork);
                }

                dataGrid.ItemsSource = _li;
                
                dataGrid.Items.Refresh();
            }
            catch
            {
                dataGrid.ItemsSource =null;
                dataGrid.Items.Refresh();
            }
        }

        private void searchTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the same search. SearchBtn_Click ignores its arguments.
                SearchBtn_Click(null, null);
            }
           
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                DubWork dw = dataGrid.SelectedItem as DubWork;
                if (dw == null)
                {
                    dataGrid.SelectedIndex = 0;
                    dw = ((DubWork)dataGrid.SelectedItem);
                }
                if (dw == null)
                {
                    MessageBox.Show("没有音频文件");
                    return;
                }

                string dir = CheckAuditionPath("audition//" + dw.dubber);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                string f = CheckAuditionPath(dir + "//" + dw.name + ".mp3");
                //发音人的信息
                var ap = (comboBoxFayinren.SelectedItem as ComboBoxItem).DataContext as AuditionPerson;
                if ("----".Equals(ap.name))
                {

                    foreach (AuditionPerson auditionPerson in auditionPeoples)
                    {
                        if (dw.dubber.Equals(auditionPerson.id))
                        {
                            ap = auditionPerson;
                            break;
                        }
                    }
                }

                string teacherName = ap.name;

                if (!File.Exists(f))
                {
                    downLoadMediaFile(Settings.Default.DubMediaUrl + "/RealPerson/" + teacherName + "/" + dw.name, f);
                }

                // f is relative, so it is joined with the current directory because a file drop
                // list needs full paths.
                var file = Path.Combine(Environment.CurrentDirectory, f);

                Clipboard.SetFileDropList(new StringCollection { file });
                showMsg("已复制到剪贴板");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void fileBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null result means the dialog was cancelled. Only the first chosen path is
                // kept, and fileTb is later read by getExtension and UploadFile.
                string[] fs = CommonTools.chooseFile("配音附件|*.mp3;*.mp4;*.doc;*.docx;*.txt;*.pdf", false);
                if (fs == null)
                {
                    return;
                }
                fileTb.Text = fs[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }

}
