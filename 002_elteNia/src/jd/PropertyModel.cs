/*
 * Shapes the JSON that JdTTS serialises into the Property request header: platform and version
 * strings, plus a ParametersModel of voice, encoding, timestamp, volume, speed and sample-rate
 * settings.
 */
namespace elteNia.jd {
    class PropertyModel {
        //平台相关信息
        public string platform { get; set; }
        //文档版本号
        public string version { get; set; }
        //音频属性相关参数
        public ParametersModel parameters { get; set; }
    }
    /// <summary>
    /// The int fields serialise as JSON numbers, while vol and sp serialise as strings, matching
    /// the types that each field's comment requires.
    /// </summary>
    public class ParametersModel {
        //发音人，取值范围[1~13],必须为int。1: 颜值女声（暂未开放）2：萌娃小正太 3：萌娃小萝莉 4：公报男声 5：报纸女声623：聪慧女童声（暂未开放）70：阳光女声（暂未开放）711：软萌小萝莉（暂未开放）712：温柔大姐姐（暂未开发）713：豪爽大叔（暂未开发）7085：深沉大叔（暂未开发）708：干练女声（暂未开发)
        public int tt { get; set; }
        //音频编码，取值范围[0,1,2],必须为int。  0：raw 1：mp3  2：wav
        public int aue { get; set; }
        //音频时间戳：取值：0或1
        public int tim { get; set; }
        //音量，string类型，2代表所有binary_input默认值中音量为此数值，binary_input输入中的音量值设置优先级更高
        public string vol { get; set; }
        //语速，string类型，取值[0.5,2.0]。0.5代表所有binary_input默认值中音速为此数值，binary_input输入中的音速值设置优先级更高
        public string sp { get; set; }
        //采样率，8000、16000、24000   必须为int
        public int sr { get; set; }
    }
}
