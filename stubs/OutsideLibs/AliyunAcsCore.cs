// Stands in for the Aliyun core SDK's Aliyun.Acs.Core.Utils.DictionaryUtil (Pop: take a key's
// value out of a dictionary).
using System.Collections.Generic;

namespace Aliyun.Acs.Core.Utils
{
    public class DictionaryUtil
    {
        public static string Pop(Dictionary<string, string> dic, string key)
        {
            string value = null;
            if (dic.TryGetValue(key, out value))
            {
                dic.Remove(key);
            }
            return value;
        }
    }
}
