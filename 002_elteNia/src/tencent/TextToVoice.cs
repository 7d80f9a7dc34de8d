/*
 * Sends text-to-voice requests to Tencent Cloud in two ways. TTSNew uses the AaiClient SDK: it
 * picks credentials, builds a GET profile for a configured endpoint, turns the caller's parameter
 * dictionary into a TextToVoiceRequest through JSON, and returns the typed response. TTS instead
 * drives QCloudAPIModuleCenter with the TTS module and a fixed parameter set, then prints the
 * signed URL and the raw reply to the console.
 */
using QCloudAPI_SDK.Center;
using System;
using System.Collections.Generic;
using System.Windows;
using TencentCloud.Aai.V20180522;
using TencentCloud.Aai.V20180522.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using elteNia.model;
using elteNia.tencent.Module;

namespace elteNia.tencent
{
    class TextToVoice
    {
        /// <summary>
        /// 新的API
        /// </summary>
        /// <param name="requestParams"></param>
        /// <returns></returns>
        public static TencentCloud.Aai.V20180522.Models.TextToVoiceResponse TTSNew(SortedDictionary<string, Object> requestParams, ServerKeyAndSecret serverKeyAndSecret)
        {
            // This fixed credential is used only when serverKeyAndSecret is null.
            Credential cred = new Credential
            {
                SecretId = "YOUR_SECRET_ID",
                SecretKey = "YOUR_SECRET_KEY"
            };

            if (serverKeyAndSecret != null)
            {
                // appId fills SecretId, and the token is passed along with the key pair.
                cred = new Credential
                 {
                     SecretId = serverKeyAndSecret.appId,
                     SecretKey = serverKeyAndSecret.secretKey,
                     Token = serverKeyAndSecret.token
                 };
            }

            ClientProfile clientProfile = new ClientProfile();



            HttpProfile httpProfile = new HttpProfile();

            httpProfile.ReqMethod = "GET";

            // The host comes from the TencentTtsHost application setting, while the client region
            // below is fixed at ap-beijing.
            httpProfile.Endpoint = Properties.Settings.Default.TencentTtsHost;


            clientProfile.HttpProfile = httpProfile;

            AaiClient client = new AaiClient(cred, "ap-beijing", clientProfile);

            // The dictionary is round-tripped through JSON, so its keys must match the request's
            // JSON property names, such as Text, SessionId or ModelType, to be picked up.
            TextToVoiceRequest req = TencentCloud.Common.AbstractModel.FromJsonString<TextToVoiceRequest>(Newtonsoft.Json.JsonConvert.SerializeObject(requestParams));


            // Nothing here catches exceptions, so any failure of this blocking call reaches the
            // caller.
            return client.TextToVoice(req);
        }


        /// <summary>
        /// Sends one fixed request through QCloudAPIModuleCenter, printing first the generated URL
        /// and then the raw result string.
        /// </summary>
        public static void TTS()
        {
            try
            {
               // Keys sort by ordinal comparison, so their order does not depend on the current
               // culture.
               SortedDictionary<string, Object> config = new SortedDictionary<string, Object>(StringComparer.Ordinal);

                    config["SecretId"] = "YOUR_SECRET_ID";
                    config["SecretKey"] = "YOUR_SECRET_KEY";
                    config["RequestMethod"] = "GET";
                    config["DefaultRegion"] = "ap-shanghai";


                    QCloudAPIModuleCenter center = new QCloudAPIModuleCenter(new TTS(), config);

                    SortedDictionary<string, Object> parameters = new SortedDictionary<string, Object>(StringComparer.Ordinal);
                    // Version and Action name the API operation, and the remaining entries are
                    // fixed values sent on every call.
                    parameters["Version"] = "2018-05-22";
                    parameters["Action"] = "TextToVoice";
                    parameters["Region"] = "ap-shanghai";
                    parameters["Text"] = "欢迎试用蓝海公司2017配音专家";
                    parameters["SessionId"] = "333assd";
                    parameters["ModelType"] = 1;
                    parameters["ProjectId"] = 10182598;



                    // HmacSHA256 selects the algorithm used to sign this parameter set.
                    parameters["SignatureMethod"] = "HmacSHA256";

                    // can also call using string
                    string url = center.GenerateUrl("TextToVoice", parameters);

                    Console.WriteLine(url);

                    // Call performs the request itself; the URL printed above is only displayed,
                    // not reused.
                    string result = center.Call("TextToVoice", parameters);

                    Console.WriteLine(result);

            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }
    }
}
