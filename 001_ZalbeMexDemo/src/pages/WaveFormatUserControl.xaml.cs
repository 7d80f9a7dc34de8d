/*
 * Plays an audio file in a WPF MediaElement and draws its waveform on a canvas as two polylines,
 * one for peaks and one for troughs. Two draggable thumbs, kept in step with start and end time
 * pickers, mark a clip that can be played alone or cut out and saved. Loading runs from
 * addBtn_Click to ShowTime, which opens the media and fills in the length, tick labels and default
 * clip, and then to InitWaveFormat, which builds peak points on a worker thread and posts each one
 * to the dispatcher. Thumbs and pickers share the mapping x = (canvas width − 10) · ms / length +
 * 5: it is applied when a picker changes and inverted when a drag ends. A 10 ms timer mirrors the
 * playback position and halts clip playback at the end time.
 */
using ZalbeMex.Demo.util;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using WpfSplit;
using elteNia.util;

namespace ZalbeMex.Demo.pages
{

    /// <summary>
    /// WaveFormatUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class WaveFormatUserControl : UserControl
    {
        /// <summary>
        /// Peak points for the loaded file, in time order. Points are appended on the UI thread as
        /// the worker produces them, and the whole list is replayed by showWave whenever the canvas
        /// is resized.
        /// </summary>
        private List<TimeWave> _frames = new List<TimeWave>();
        /// <summary>
        /// The blue line joins each point's maximum and the red bottomLine joins each minimum. Both
        /// are added to the canvas once, in the constructor, and are only ever refilled, never
        /// replaced.
        /// </summary>
        private Polyline topLine = new Polyline();
        private Polyline bottomLine = new Polyline();
        /// <summary>
        /// True while the clip between the two pickers is playing, so the timer knows to stop
        /// playback at the end time.
        /// </summary>
        private bool isPlayClip = false;

        /// <summary>
        /// The current file's path and length. The worker compares this field against its own
        /// captured copy to discard points from a file that has since been replaced.
        /// </summary>
        private VoiceFileInfo vfi;
        /// <summary>
        /// Both are set to half the canvas height, so a sample in the range −1..1 maps onto the
        /// full height around the middle line.
        /// </summary>
        private double yTranslate;
        private double yScale;
        private double width;
        /// <summary>
        /// Polls the media position every 10 ms, because MediaElement raises no position-change
        /// event.
        /// </summary>
        private DispatcherTimer timer;
        private string targetFile;
        /// <summary>
        /// Twenty tick labels along the bottom of the canvas. They are created once here and only
        /// repositioned and relabelled by showScale.
        /// </summary>
        private List<TextBlock> scales = new List<TextBlock>();

        public WaveFormatUserControl()
        {
            this.InitializeComponent();

            this.topLine.Stroke = Brushes.Blue;
            this.bottomLine.Stroke = Brushes.Red;
            this.topLine.StrokeThickness = 1;
            this.bottomLine.StrokeThickness = 1;
            this.rectangle.Width = 0;
            this.canvasMain.Children.Add(this.topLine);
            this.canvasMain.Children.Add(this.bottomLine);

            //秒表
            for (int i = 0; i < 20; i++)
            {
                TextBlock tbt = new TextBlock();
                tbt.Width = 80;
                tbt.Height = 30;
                tbt.Text = "| ";
                tbt.Margin = new Thickness(0, 0, 0, 10);
                tbt.HorizontalAlignment = HorizontalAlignment.Left;
                tbt.Foreground = Brushes.Black;
                scales.Add(tbt);
                this.canvasMain.Children.Add(scales.ElementAt(i));
            }

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Runs on the UI thread. While the user drags the slider, it leaves the slider and time
        /// text alone so the timer does not pull the thumb back under the mouse.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (vfi == null)
                    return;
                if (!isDragging)
                {
                    this.curTimeTb.Text = this.mediaElement.Position.ToString("hh\\:mm\\:ss\\.fff");
                    this.slider.Value = this.mediaElement.Position.TotalMilliseconds;

                    if (isPlayClip)
                    {
                        // Once the position passes the end picker, the flag is cleared first.
                        // play2Btn_Click then sees the label of a running clip and takes its pause
                        // branch.
                        if (this.mediaElement.Position.TotalMilliseconds >= this.EndTimePicker.Value.Value.TotalMilliseconds)
                        {
                            isPlayClip = false;
                            play2Btn_Click(null, null);
                        }

                    }
                }

            }
            catch 
            {
               
            }
        }

        private void fastBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mediaElement.Position += TimeSpan.FromSeconds(10);

        }

        private void backBtn_Click(object sender, RoutedEventArgs e)
        {
            this.mediaElement.Position -= TimeSpan.FromSeconds(10);

        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            // The labels are written with a leading space, hence the Trim. The replay label is set
            // exactly by mediaElement_MediaEnded, so it is compared as is. Any other label counts
            // as "playing" and leads to a pause.
            if (playTextBlock.Text.Trim() == "播 放")
            {
                // Whole-file playback cancels clip mode so the timer will not stop it at the end
                // picker.
                isPlayClip = false;
                this.mediaElement.Play();
                this.playTextBlock.Text = " 暂 停";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/suspend.png", UriKind.Relative));
                this.playImage.Source = bitmap;

            }
            else if (playTextBlock.Text == "重播")
            {
                isPlayClip = false;
                this.mediaElement.Position = new TimeSpan(0, 0, 0);
                this.mediaElement.Play();
                this.playTextBlock.Text = " 暂 停";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/suspend.png", UriKind.Relative));
                this.playImage.Source = bitmap;

            }
            else
            {
                this.mediaElement.Pause();
                this.playTextBlock.Text = " 播 放";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/play.png", UriKind.Relative));
                this.playImage.Source = bitmap;
            }
        }

        /// <summary>
        /// Clears the old points on the UI thread, then starts DoInitWaveFormat on a thread-pool
        /// thread through the delegate's BeginInvoke, so the conversion and reading do not block
        /// the window.
        /// </summary>
        internal void InitWaveFormat()
        {
            if (vfi == null)
                return;

            _frames.Clear();

            new Action(() =>
           {
               DoInitWaveFormat();
           }).BeginInvoke(null, null);

        }

        internal void fast()
        {
            fastBtn_Click(null, null);
        }

        internal void fastback()
        {
            backBtn_Click(null, null);
        }

        /// <summary>
        /// Copies the field into a local so the whole pass works on one file. Every UI update is
        /// posted through the dispatcher because this method runs off the UI thread.
        /// </summary>
        private void DoInitWaveFormat()
        {
            var vfi = this.vfi;
            try
            {
                // Converts the source to a WAV in the relative temp folder once and reuses it
                // afterwards. The name is the source's base name plus its path hash in hex, e.g.
                // C:\a\song.mp3 becomes temp\song<hex>temp.wav.
                var fileName = vfi.Path.Substring(vfi.Path.LastIndexOf("\\") + 1);
                string tempWavePath = string.Format("temp\\{0}{1:x}temp.wav", fileName.Substring(0, fileName.LastIndexOf('.')), vfi.Path.GetHashCode());

                if (!System.IO.File.Exists(tempWavePath))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                             {
                                 msgTb.Text = "正在分析音频文件，大约需要1分钟时间，请稍后...";

                             }), DispatcherPriority.SystemIdle);

                    elteNia.util.FFmpegUtil.Convert(vfi.Path, tempWavePath, 16000, 16, 1, false);
                }

                using (var waveFileReader = new WaveFileReader(tempWavePath))
                {
                    // Overwrites the length with the decoded WAV's duration.
                    // MediaElement_MediaOpened also sets this value, and whichever runs last wins.
                    vfi.Len = waveFileReader.TotalTime;

                    var totalSamples = waveFileReader.SampleCount;
                    float max = 0;
                    float min = 0;
                    long n = 1;
                    // Groups samples so that about 1000 points are drawn. For example, 60 s at
                    // 16000 samples per second gives 960000 samples, so n = 960 and about 1000
                    // points. Files of 1000 samples or fewer get one point per sample.
                    if (totalSamples > 1000)
                        n = totalSamples / 1000;
                    var frame = waveFileReader.ReadNextSampleFrame();
                    int i = 0;
                    // Each pass emits one point from the max and min gathered since the previous
                    // point, then reads the next n frames into fresh accumulators. Since both
                    // start at 0, max is never below 0 and min never above 0. Only channel 0 of
                    // each frame is used.
                    while (frame != null && frame.Length > 0)
                    {
                        max = Math.Max(max, frame[0]);
                        min = Math.Min(min, frame[0]);
                        TimeWave tw = new TimeWave();
                        tw.MaxValue = max;
                        tw.MinValue = min;
                        // CurrentTime is the reader position after the samples just consumed,
                        // which becomes the point's x coordinate.
                        tw.TimeSpan = waveFileReader.CurrentTime;
                        max = 0;
                        min = 0;

                        // tw and vfi are captured per point. The check inside drops the point if
                        // another file was loaded meanwhile, so stale points never mix into
                        // _frames.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (vfi != this.vfi)
                                    return;
                                _frames.Add(tw);
                                showValue(tw);

                            }), DispatcherPriority.SystemIdle);
                        // i counts frames read across the whole file, so this inner loop also
                        // stops at the file's sample count. A null frame ends the outer loop.
                        for (int j = 0; j < n && i < totalSamples; i++, j++)
                        {
                            frame = waveFileReader.ReadNextSampleFrame();
                            if (frame != null)
                            {
                                max = Math.Max(max, frame[0]);
                                min = Math.Min(min, frame[0]);
                            }
                        }
                    }

                }

                // Posted at the same SystemIdle priority as the points, so this message normally
                // lands after the points already queued.
                this.Dispatcher.BeginInvoke(new Action(() =>
                       {
                           msgTb.Text = "音频文件加载成功。";

                       }), DispatcherPriority.SystemIdle);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                       {
                           msgTb.Text = ex.Message;

                       }), DispatcherPriority.SystemIdle);
            }
        }

        private void muteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.mediaElement.IsMuted)
            {
                this.mediaElement.IsMuted = false;
            }
            else
            {
                this.mediaElement.IsMuted = true;

            }
        }

        /// <summary>
        /// Recomputes every size-dependent element in order: scale, thumb heights, thumb positions
        /// from the pickers, waveform, ticks and clip rectangle.
        /// </summary>
        private void canvasMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // These are assigned before the first line that can throw. Before any file is
                // loaded, vfi is null and the rest fails into the empty catch, but the y mapping
                // is still set for later points.
                this.yTranslate = this.canvasMain.ActualHeight / 2;
                this.yScale = this.canvasMain.ActualHeight / 2;
                this.width = this.canvasMain.ActualWidth;
                this.thumb1.Height = this.canvasMain.ActualHeight;
                this.thumb2.Height = this.canvasMain.ActualHeight;

                double cWidth = this.canvasMain.ActualWidth;
                double totalMilliseconds = vfi.Len.TotalMilliseconds;

                var st = this.StartTimePicker.Value.Value;
                var et = this.EndTimePicker.Value.Value;

                // Same mapping as the picker handlers. For example, with width 810 and length
                // 60000 ms, a start of 15000 ms gives x = 800 · 0.25 + 5 = 205.
                double x = (cWidth - 10) * st.TotalMilliseconds / totalMilliseconds + 5;
                double x2 = (cWidth - 10) * et.TotalMilliseconds / totalMilliseconds + 5;

                Canvas.SetLeft(this.thumb1, x);
                Canvas.SetLeft(this.thumb2, x2);
                showWave();

                showScale();
                ShowCurClip();
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Redraws from scratch, because polyline points are absolute pixels that go stale after a
        /// resize.
        /// </summary>
        private void showWave()
        {
            ClearAllPoints();

            if (_frames == null)
                return;
            foreach (var tw in _frames)
            {
                showValue(tw);
            }
        }

        private void ClearAllPoints()
        {
            this.topLine.Points.Clear();
            this.bottomLine.Points.Clear();
        }

        /// <summary>
        /// x is the time fraction of the full canvas width, without the 5 px margins used by the
        /// thumbs. For example, 30 s of 60 s on an 800 px canvas gives x = 400.
        /// </summary>
        private void showValue(TimeWave tw)
        {
            double x = tw.TimeSpan.TotalSeconds / vfi.Len.TotalSeconds * this.canvasMain.ActualWidth;
            double y1 = SampleToYPosition(tw.MaxValue);
            double y2 = SampleToYPosition(tw.MinValue);
            this.topLine.Points.Add(new Point(x, y1));
            this.bottomLine.Points.Add(new Point(x, y2));
        }

        private double SampleToYPosition(float value)
        {
            // WPF y grows downward, so positive samples land below the middle. With a height of
            // 200, a value of 0.5 gives 100 + 0.5 · 100 = 150.
            return yTranslate + value * yScale;
        }

        private void showScale()
        {
            if (vfi == null)
                return;
            // Splits both width and duration into 20 equal parts. For example, a 100 s file gets
            // one tick every 5 s, and the ticks at i = 3 and 15 read "|0:15" and "|1:15".
            var itemWidth = this.canvasMain.ActualWidth / 20;
            var itemWav = vfi.Len.TotalSeconds / 20;

            for (var i = 0; i < 20; i++)
            {
                this.scales.ElementAt(i).Margin = new Thickness(i * itemWidth, this.canvasMain.ActualHeight - 15, 0, 0);
                // Only ticks 0, 3, 6 … 18 get a time, so labels 80 px wide do not overlap. The
                // later formats override the earlier ones once the time passes 60 s or 3600 s.
                if (i % 3 == 0)
                {
                    var timeWave = itemWav * i;
                    var ts = TimeSpan.FromSeconds(timeWave);
                    this.scales.ElementAt(i).Text = "|" + ts.ToString("'0:'s");
                    if (timeWave > 60)
                        this.scales.ElementAt(i).Text = "|" + ts.ToString("m':'s");

                    if (timeWave > 3600)
                        this.scales.ElementAt(i).Text = "|" + ts.ToString("h':'m':'s");
                }
            }
        }

        internal void playOrPause()
        {
            playBtn_Click(null, null);
        }

        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Written without the leading space, which is why playBtn_Click compares this label
            // untrimmed.
            this.playTextBlock.Text = "重播";
        }

        /// <summary>
        /// Ignores any step that would take the thumb's left edge outside 0..canvas width. The
        /// tighter 5 px clamp is applied only when the drag completes.
        /// </summary>
        private void DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Canvas.GetLeft(this.thumb1) + e.HorizontalChange < 0)
            {
                return;
            }
            if (Canvas.GetLeft(this.thumb1) + e.HorizontalChange > this.canvasMain.ActualWidth)
            {
                return;
            }

            Canvas.SetLeft(this.thumb1, Canvas.GetLeft(this.thumb1) + e.HorizontalChange);
            ShowCurClip();
        }

        private void DragStarted(object sender, DragStartedEventArgs e)
        {
            this.thumb1.Background = Brushes.Black;
        }

        private void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // Clamps to the 5 px margins, then inverts the thumb mapping. For example, with
                // width 810 and a duration of 60000 ms, x = 205 gives (200 / 800) · 60000 = 15000
                // ms. Setting the picker raises StartTimePicker_ValueChanged, which places the
                // thumb again from that time.
                double x = Canvas.GetLeft(this.thumb1);
                if (x > this.canvasMain.ActualWidth - 5)
                {
                    x = this.canvasMain.ActualWidth - 5;
                    Canvas.SetLeft(this.thumb1, x);
                }
                if (x < 5)
                {
                    x = 5;
                    Canvas.SetLeft(this.thumb1, x);
                }
                TimeSpan ts = TimeSpan.FromMilliseconds(((x - 5) / (this.canvasMain.ActualWidth - 10)) * this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds);

                this.StartTimePicker.Value = ts;
            }
            catch { }
        }

        /// <summary>
        /// Mirror of DragDelta for the end thumb.
        /// </summary>
        private void DragDelta2(object sender, DragDeltaEventArgs e)
        {
            if (Canvas.GetLeft(this.thumb2) + e.HorizontalChange < 0)
            {
                return;
            }
            if (Canvas.GetLeft(this.thumb2) + e.HorizontalChange > this.canvasMain.ActualWidth)
            {
                return;
            }


            Canvas.SetLeft(this.thumb2, Canvas.GetLeft(this.thumb2) + e.HorizontalChange);
            ShowCurClip();
        }

        private void DragStarted2(object sender, DragStartedEventArgs e)
        {
            this.thumb2.Background = Brushes.Black;
        }

        private void DragCompleted2(object sender, DragCompletedEventArgs e)
        {
            try
            {
                thumb2.Background = Brushes.Black;
                // Same clamp and inversion as DragCompleted, but the result goes to the end
                // picker.
                double x = Canvas.GetLeft(this.thumb2);
                if (x > this.canvasMain.ActualWidth - 5)
                {
                    x = this.canvasMain.ActualWidth - 5;
                    Canvas.SetLeft(this.thumb2, x);
                }
                if (x < 5)
                {
                    x = 5;
                    Canvas.SetLeft(this.thumb2, x);
                }
                TimeSpan ts = TimeSpan.FromMilliseconds(((x - 5) / (this.canvasMain.ActualWidth - 10)) * this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds);

                this.EndTimePicker.Value = ts;
            }
            catch { }
        }

        private void addBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The old polylines are cleared even if the dialog returns nothing. Only the first
                // chosen path is used.
                var fileNames = CommonTools.chooseFile(null, false);
                ClearWaveFormat();
                if (fileNames != null)
                {
                    vfi = new VoiceFileInfo();
                    vfi.Path = fileNames[0];

                    // ShowTime must come first so that the media starts opening before the slower
                    // waveform pass begins.
                    ShowTime();
                    InitWaveFormat();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }

        /// <summary>
        /// Places the default clip: the start thumb at the left margin and the end thumb at a fifth
        /// of the usable width. For example, width 810 gives x2 = 800 and unit = 160, so the end
        /// time is 155/800 ≈ 19.4 % of the length. The picker values then drive the thumbs through
        /// their ValueChanged handlers.
        /// </summary>
        private void ShowCanvas()
        {
            double cWidth = this.canvasMain.ActualWidth;
            double totalMilliseconds = vfi.Len.TotalMilliseconds;

            double x = 5;

            double x2 = cWidth - 10;
            double unit = x2 / 5;

            Canvas.SetLeft(this.thumb1, x);
            Canvas.SetLeft(this.thumb2, unit);

            double st = (x - 5) / x2 * totalMilliseconds;
            double et = (unit - 5) / x2 * totalMilliseconds;
            TimeSpan tst = TimeSpan.FromMilliseconds(st);
            TimeSpan tet = TimeSpan.FromMilliseconds(et);

            this.StartTimePicker.Value = tst;
            this.EndTimePicker.Value = tet;
        }

        private void ShowTime()
        {
            this.mediaElement.Source = new Uri(vfi.Path);
            // The duration is usually unknown right after Source is set. In that case playback
            // starts to force the media to open, and MediaElement_MediaOpened finishes the setup.
            if (this.mediaElement.NaturalDuration.HasTimeSpan)
            {
                // 这里获取界面的传过来的值   然后根据传过来的值 得到对应的时间显示在界面上
                this.slider.Maximum = this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                this.totalTimeTb.Text = this.mediaElement.NaturalDuration.TimeSpan.ToString("hh\\:mm\\:ss\\.fff");
                vfi.Len = this.mediaElement.NaturalDuration.TimeSpan;
                showScale();
                ShowCanvas();
                ShowCurClip();
            }
            else
            {
                isPlayClip = false;
                this.mediaElement.Play();

                // Removing the handler before adding it keeps only one subscription when several
                // files are loaded in a row.
                this.mediaElement.MediaOpened -= MediaElement_MediaOpened;
                this.mediaElement.MediaOpened += MediaElement_MediaOpened;


                this.playTextBlock.Text = " 暂 停";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/suspend.png", UriKind.Relative));
                this.playImage.Source = bitmap;

            }
            curTimeTb.Text = "00:00:00.000";
        }

        /// <summary>
        /// Does the same setup as the known-duration branch of ShowTime, then stops the playback
        /// that ShowTime started only to open the media and restores the play label.
        /// </summary>
        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (this.mediaElement.NaturalDuration.HasTimeSpan)
            {
                // 这里获取界面的传过来的值   然后根据传过来的值 得到对应的时间显示在界面上
                this.slider.Maximum = this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                this.totalTimeTb.Text = this.mediaElement.NaturalDuration.TimeSpan.ToString("hh\\:mm\\:ss\\.fff");
                vfi.Len = this.mediaElement.NaturalDuration.TimeSpan;
                showScale();
                ShowCanvas();
                ShowCurClip();
                this.mediaElement.Stop();
                this.playTextBlock.Text = " 播 放";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/play.png", UriKind.Relative));
                this.playImage.Source = bitmap;
            }
        }

        private void ClearWaveFormat()
        {
            ClearAllPoints();
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stop followed by an explicit zero position resets both buttons' state. Clip mode
                // is left unchanged.
                this.mediaElement.Stop();
                this.mediaElement.Position = TimeSpan.Zero;

                this.playTextBlock.Text = " 播 放";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/play.png", UriKind.Relative));
                this.playImage.Source = bitmap;

                this.play2TextBlock.Text = " 播 放";
                BitmapImage bitmap2 = new BitmapImage(new Uri("/Image/start.png", UriKind.Relative));
                this.play2Image.Source = bitmap2;
            }
            catch { }
        }
        /// <summary>
        /// Set while the user holds the slider thumb, so timer_Tick stops writing the slider value.
        /// </summary>
        bool isDragging = false;
        private void slider_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                isDragging = false;
                // Seeks only when the drag ends, not on every move.
                TimeSpan ts = TimeSpan.FromMilliseconds(this.slider.Value);
                this.mediaElement.Position = ts;
            }
            catch { }
        }

        /// <summary>
        /// Draws the selection as a rectangle offset by Margin from left1 to left2. If the thumbs
        /// cross, it writes an error message and leaves the rectangle as it was.
        /// </summary>
        private void ShowCurClip()
        {
            try
            {
                double left1 = Canvas.GetLeft(this.thumb1);
                double left2 = Canvas.GetLeft(this.thumb2);
                if (left1 >= left2)
                {
                    msgTb.Text = "出错了,开始时间不能大于结束时间";
                    return;
                }
                msgTb.Text = "...";

                this.rectangle.Width = left2 - left1;
                this.rectangle.Height = this.canvasMain.ActualHeight;
                this.rectangle.Margin = new Thickness(left1, 0, 0, 0);
            }
            catch (Exception ex)
            {
                msgTb.Text = ex.Message;
            }
        }

        /// <summary>
        /// Maps the new start time to a thumb position, e.g. 15000 ms of 60000 ms on an 810 px
        /// canvas gives 205. Before a file is loaded, vfi is null and the empty catch absorbs the
        /// exception.
        /// </summary>
        private void StartTimePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                double cWidth = this.canvasMain.ActualWidth;
                double totalMilliseconds = vfi.Len.TotalMilliseconds;

                TimeSpan ts = (TimeSpan)e.NewValue;

                double x = (cWidth - 10) * ts.TotalMilliseconds / totalMilliseconds + 5;

                Canvas.SetLeft(this.thumb1, x);

                ShowCurClip();
            }
            catch
            {
               
            }

        }

        private void EndTimePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                double cWidth = this.canvasMain.ActualWidth;
                double totalMilliseconds = vfi.Len.TotalMilliseconds;

                // The end picker's counterpart of StartTimePicker_ValueChanged, moving thumb2.
                TimeSpan ts = (TimeSpan)e.NewValue;

                double x = (cWidth - 10) * ts.TotalMilliseconds / totalMilliseconds + 5;

                Canvas.SetLeft(this.thumb2, x);

                ShowCurClip();
            }
            catch
            {
               
            }

        }

        private void play2Btn_Click(object sender, RoutedEventArgs e)
        {
            if (play2TextBlock.Text.Trim() == "播 放")
            {
                // Clip mode seeks to the start picker and lets timer_Tick pause at the end picker.
                isPlayClip = true;
                this.mediaElement.Position = this.StartTimePicker.Value.Value;
                this.mediaElement.Play();

                this.play2TextBlock.Text = " 暂 停";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/suspend.png", UriKind.Relative));
                this.play2Image.Source = bitmap;

            }
            else if (play2TextBlock.Text == "再次播放")
            {
                isPlayClip = true;
                this.mediaElement.Position = new TimeSpan(0, 0, 0);
                this.mediaElement.Play();
                this.play2TextBlock.Text = " 暂 停";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/suspend.png", UriKind.Relative));
                this.play2Image.Source = bitmap;

            }
            else
            {
                this.mediaElement.Pause();
                this.play2TextBlock.Text = " 播 放";
                BitmapImage bitmap = new BitmapImage(new Uri("/Image/start.png", UriKind.Relative));
                this.play2Image.Source = bitmap;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string dir = CommonTools.chooseDirectory();
            if (dir != null)
            {
                this.outPathTb.Text = dir;
            }
        }

        /// <summary>
        /// Saves the clip to the folder chosen in outPathTb, or to the source's folder if that box
        /// is blank. The suggested name embeds the start and the length, e.g. talk.mp3 with start
        /// 00:01:05.250 and 30 s gives talk000105.250-000030.000.mp3.
        /// </summary>
        private void expBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string inputFile = vfi.Path;
                FileInfo file = new FileInfo(inputFile);
                string dirPath = file.DirectoryName;

                if (!string.IsNullOrWhiteSpace(this.outPathTb.Text.Trim()))
                {
                    dirPath = this.outPathTb.Text.Trim();
                }

                TimeSpan startTime = this.StartTimePicker.Value.Value;

                TimeSpan endTime = this.EndTimePicker.Value.Value;
                TimeSpan duration = endTime.Subtract(this.StartTimePicker.Value.Value);
                var fileName = file.Name.Replace(file.Extension, startTime.ToString("hhmmss\\.fff") + "-" + duration.ToString("hhmmss\\.fff")) + file.Extension;
                // targetFile is kept after the dialog so Button_Click_1 can show the saved file.
                targetFile = FileDialogUtil.SelectSaveFile2(dirPath, fileName, file.Extension);
                if (!string.IsNullOrWhiteSpace(targetFile))
                {
                    elteNia.util.FFmpegUtil.GetSegment(inputFile, targetFile, startTime, duration, false);

                    MessageBox.Show("导出成功");
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens Explorer with the last saved file selected. The quotes around the path keep spaces
        /// in it from splitting the argument.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(targetFile))
            {
                MessageBox.Show("文件不存在");
                return;
            }
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = @"explorer.exe";//设置文件名
            proc.StartInfo.Arguments = @"/select," + "\"" + targetFile + "\"";//设置命令参数
            proc.Start();//启动程序
        }
    }
}
