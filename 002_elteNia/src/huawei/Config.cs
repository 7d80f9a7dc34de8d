namespace elteNia.huawei {
    //合成音频参数
    public class Config {
        //设置语音输出音频格式，可选格式为：“mp3”、“wav”耗时以提交请求算起
        public string audio_format { get; set; }
        //设置语音输出音频的采样率，可选采样率为：8000（仅限电话语音质量）、16000 Hz
        public string sample_rate { get; set; }
        /*
         * 若用户要使用中文英文混读的发音人，“property”格式需要如下指定（以女声为例）：
         *  if cn_en mix, “property”: “chinese_xiaoyan_common”
         *  if pure cn, “property”: “chinese_xiaoyan_common”
         *  if pure en, “property”: “english_xiaoyan_common"
        */ 
        public string property { get; set; }
        //speed设置音频播放时的语速，默认为50，支持设置为0~100
        public int speed { get; set; }
        //设置音调，取值范围为0~100，默认值为50
        public int pitch { get; set; }
        //设置音量，取值范围0~100，默认值为50
        public int volume { get; set; }
    }
}
