// Stands in for HaoYiXunAudioDLL, the maker's own audio tool pages: each is a plain Page whose
// content says that the tool is not part of this build.
using System.Windows.Controls;

namespace HaoYiXunAudioDLL
{
    public abstract class MissingToolPage : Page
    {
        protected MissingToolPage(string tool)
        {
            Content = new TextBlock
            {
                Text = "“" + tool + "”工具页是原作者自带的组件，不在本版本中。",
                Margin = new System.Windows.Thickness(20)
            };
        }
    }

    public class QualityChange : MissingToolPage
    {
        public QualityChange(Frame frame) : base("音频转换") { }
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

    public class VoiceChangePage : MissingToolPage
    {
        public VoiceChangePage() : base("变声") { }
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
