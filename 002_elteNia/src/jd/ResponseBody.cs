/*
 * The parsed synthesis reply. JdTTS and JdTTSWeb write a file only when code is "10000", decoding
 * result.audio from Base64, and otherwise throw msg.
 */
namespace elteNia.jd {
    class ResponseBody {
        //调用url是否成功标志，code为10000表示url调用成功
        public string code { get; set; }
        //url调用是否产生计费标志，只有charge字段为false时才表示本次url请求产生了计费
        public bool charge { get; set; }
        //url本次请求剩余请求次数
        public long remainTimes { get; set; }
        //url本次请求剩余的免费合成时长，单位秒
        public long remainSeconds { get; set; }
        //url调用是否成功的标志说明，如code为10000则msg为success
        public string msg { get; set; }
        //这个url调用返回结果数据，如code不是10000则不存在这个字段
        public BodyResult result { get; set; }
    }
}
