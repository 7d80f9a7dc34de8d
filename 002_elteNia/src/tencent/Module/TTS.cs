/*
 * Sets the QCloud SDK module base to send requests to the aai.tencentcloudapi.com host.
 */
using QCloudAPI_SDK.Module;

namespace elteNia.tencent.Module
{
    public class TTS : Base
    {
        public TTS()
        {
            serverHost = "aai.tencentcloudapi.com";
        }
    }


}
