/*
 * Sends one text part, together with its speaker settings and the stored registration code, as a
 * form to the relative /xfDub/ttsMy endpoint. ApiUtil.postAndDownload saves the reply under
 * fileName.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using elteNia.api;
using elteNia.model;
using elteNia.util;
using elteNia.Properties;

namespace elteNia.huawei {
    class HuaWeiTTSWeb {
        internal static void T2S(KDXFText2SoundParamter paramter,Part part,string fileName) {
            // Every CR and every LF becomes 。 before Trim runs, so "a\r\nb" turns into "a。。b", and
            // trailing line breaks survive as 。 marks.
            string str = Regex.Replace(part.Text,"[\\r\\n]","。");
            string url = "/xfDub/ttsMy";
            Dictionary<string,string> postBodyDic = new Dictionary<string,string>();
            //post的编码是自动的，怀疑传到后台时文本已经变了
            postBodyDic.Add("text",str.Trim());
            postBodyDic.Add("speed",paramter.Speed.ToString());
            postBodyDic.Add("volume",paramter.Volume.ToString());
            postBodyDic.Add("pitch",paramter.Pitch.ToString());
            postBodyDic.Add("voiceName",paramter.Voice_name);
            postBodyDic.Add("registerCode", Settings.Default.RegisterCode);
            ApiUtil.postAndDownload(url,postBodyDic,fileName);
        }
    }
}
