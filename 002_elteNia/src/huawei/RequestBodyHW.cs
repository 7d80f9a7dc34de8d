using System;

namespace elteNia.huawei {
    /// <summary>
    /// HuaWeiTTS serialises this whole as the JSON request body, so the property names must match
    /// the wire fields.
    /// </summary>
    class RequestBodyHW {
        /// <summary>
        /// 待合成文本，元素类型：String，取值长度不能大于1000，需进行Unicode UTF-8编码
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 合成音频参数
        /// </summary>
        public Config config { get; set; }
    }
}
