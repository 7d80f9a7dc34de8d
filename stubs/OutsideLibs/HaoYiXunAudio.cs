// Stands in for HaoYiXunAudioDLL, the maker's own audio tool pages. QualityChange (音频转换) and
// VoiceChangePage (变声) are small pages built in code: choose an audio file, set the target format
// or the pitch change, and ffmpeg writes the result beside the file (the work is in AudioTool).
// The other pages are plain Pages whose content says that the tool is not part of this build.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using OutsideLibs;

namespace HaoYiXunAudioDLL
{
    /// <summary>A tool page: a title, the file chooser, the tool's own options, a start button and a status line.</summary>
    public abstract class AudioToolPage : Page
    {
        protected readonly StackPanel Options = new StackPanel { Margin = new Thickness(0, 0, 0, 10) };
        private readonly TextBlock fileText = new TextBlock { Text = "未选择文件", Margin = new Thickness(0, 5, 0, 10) };
        private readonly TextBlock status = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 0) };
        private readonly Button start;
        private string input;

        protected AudioToolPage(string title, string action)
        {
            Button choose = new Button { Content = "选择音频文件", HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(10, 3, 10, 3) };
            choose.Click += Choose_Click;
            start = new Button { Content = action, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(10, 3, 10, 3) };
            start.Click += Start_Click;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = title, FontSize = 16, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(choose);
            panel.Children.Add(fileText);
            panel.Children.Add(Options);
            panel.Children.Add(start);
            panel.Children.Add(status);
            Content = panel;
        }

        /// <summary>Reads the options on the UI thread; the returned work turns the input file into the written file.</summary>
        protected abstract Func<string, string> Work();

        private void Choose_Click(object sender, RoutedEventArgs e)
        {
            // RestoreDirectory keeps the program's working folder (bin/ffmpeg.exe, db, ...) as it is.
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = "音频文件|*.mp3;*.wav;*.m4a;*.aac;*.flac;*.ogg;*.wma|所有文件|*.*",
                RestoreDirectory = true
            };
            if (dialog.ShowDialog() == true)
            {
                input = dialog.FileName;
                fileText.Text = input;
                status.Text = "";
            }
        }

        private async void Start_Click(object sender, RoutedEventArgs e)
        {
            if (input == null)
            {
                status.Text = "请先选择音频文件。";
                return;
            }
            Func<string, string> work = Work();
            string file = input;
            start.IsEnabled = false;
            status.Text = "正在处理……";
            try
            {
                string output = await Task.Run(() => work(file));
                status.Text = "已完成，文件保存在：" + output;
            }
            catch (Exception ex)
            {
                status.Text = "处理失败：" + ex.Message;
            }
            finally
            {
                start.IsEnabled = true;
            }
        }
    }

    public class QualityChange : AudioToolPage
    {
        private readonly ComboBox format = new ComboBox
        {
            ItemsSource = new[] { "mp3", "wav", "flac", "m4a" },
            SelectedIndex = 0,
            Width = 100,
            HorizontalAlignment = HorizontalAlignment.Left
        };

        public QualityChange(Frame frame) : base("音频转换", "转换")
        {
            Options.Children.Add(new TextBlock { Text = "目标格式：" });
            Options.Children.Add(format);
        }

        protected override Func<string, string> Work()
        {
            string extension = (string)format.SelectedItem;
            return file => AudioTool.Convert(file, extension);
        }
    }

    public class VoiceChangePage : AudioToolPage
    {
        private readonly Slider semitones = new Slider
        {
            Minimum = -12,
            Maximum = 12,
            Value = 4,
            TickFrequency = 1,
            IsSnapToTickEnabled = true,
            TickPlacement = System.Windows.Controls.Primitives.TickPlacement.BottomRight,
            Width = 300,
            HorizontalAlignment = HorizontalAlignment.Left
        };

        public VoiceChangePage() : base("变声", "变声")
        {
            TextBlock label = new TextBlock();
            Action show = () => label.Text = "音调：" + semitones.Value.ToString("+0;-0;0") + " 个半音";
            semitones.ValueChanged += (s, e) => show();
            show();
            Options.Children.Add(label);
            Options.Children.Add(semitones);
        }

        protected override Func<string, string> Work()
        {
            double factor = Math.Pow(2, semitones.Value / 12);
            return file => AudioTool.ChangePitch(file, factor);
        }
    }

    /// <summary>The work behind the two working pages, kept apart from WPF.</summary>
    public static class AudioTool
    {
        /// <summary>Converts the file with ffmpeg into its folder under the new extension (name_转换 when that is the input itself); returns the written file.</summary>
        public static string Convert(string input, string extension)
        {
            extension = "." + extension.TrimStart('.');
            string output = Beside(input, "", extension);
            if (string.Equals(Path.GetFullPath(output), Path.GetFullPath(input), StringComparison.OrdinalIgnoreCase))
            {
                output = Beside(input, "_转换", extension);
            }
            Shared.Ffmpeg("-i \"" + input + "\" -vn \"" + output + "\"");
            return output;
        }

        /// <summary>Writes the voice with its pitch times factor (0.5 to 2) and the same length beside the input as name_变声.ext; returns the written file.</summary>
        public static string ChangePitch(string input, double factor)
        {
            if (factor < 0.5 || factor > 2)
            {
                throw new ArgumentOutOfRangeException("factor");
            }
            // At a known rate, asetrate changes pitch and speed by factor, aresample returns to the rate and
            // atempo brings back the length.
            int rate = (int)Math.Round(44100 * factor);
            string tempo = (44100.0 / rate).ToString("0.######", CultureInfo.InvariantCulture);
            string output = Beside(input, "_变声", Path.GetExtension(input));
            Shared.Ffmpeg("-i \"" + input + "\" -vn -af aresample=44100,asetrate=" + rate + ",aresample=44100,atempo=" + tempo + " \"" + output + "\"");
            return output;
        }

        /// <summary>The file name + suffix + extension in the input's folder.</summary>
        private static string Beside(string input, string suffix, string extension)
        {
            return Path.Combine(Path.GetDirectoryName(input), Path.GetFileNameWithoutExtension(input) + suffix + extension);
        }
    }

    public abstract class MissingToolPage : Page
    {
        protected MissingToolPage(string tool)
        {
            Content = new TextBlock
            {
                Text = "“" + tool + "”工具不在本版本中。",
                Margin = new Thickness(20)
            };
        }
    }

    public class AccompanimentSeparate : MissingToolPage
    {
        public AccompanimentSeparate() : base("伴奏分离") { }
    }

    public class CropPage : MissingToolPage
    {
        public CropPage() : base("音频裁剪") { }
    }

    public class MergePage : MissingToolPage
    {
        public MergePage() : base("音频合并") { }
    }

    public class NoiseReductionPage : MissingToolPage
    {
        public NoiseReductionPage() : base("降噪") { }
    }

    public class ToVideoPage : MissingToolPage
    {
        public ToVideoPage() : base("转视频") { }
    }

    public class VolumeChangePage : MissingToolPage
    {
        public VolumeChangePage() : base("音量调节") { }
    }
}
