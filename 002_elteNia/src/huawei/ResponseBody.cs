/*
 * The parsed reply of the speech service; HuaWeiTTS treats a null error_code as success and
 * decodes result.data as Base64 audio.
 */
namespace elteNia.huawei {
    class ResponseBody {
        public string trace_id { get; set; }

        public Result result { get; set; }

        public string error_msg { get; set; }

        public string error_code { get; set; }
    }
    public class Result {
        public string data { get; set; }
    }
}
