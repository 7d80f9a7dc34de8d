// Stands in for the Aliyun core SDK's Aliyun.Acs.Core.Utils.DictionaryUtil (Pop: take a key's
// value out of a dictionary); the gateway demo's stand-in does the work.
using System.Collections.Generic;

namespace Aliyun.Acs.Core.Utils
{
    public class DictionaryUtil
    {
        public static string Pop(Dictionary<string, string> dic, string key)
        {
            return aliyun_api_gateway_sdk.Util.DictionaryUtil.Pop(dic, key);
        }
    }
}
