// Stands in for the legacy Tencent Cloud API v2 SDK (QCloudAPI_SDK.Center, QCloudAPI_SDK.Module):
// builds the signed v2 GET url https://<serverHost>/v2/index.php?... (HmacSHA1, or HmacSHA256 when
// SignatureMethod says so) and Call fetches it and returns the body.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using OutsideLibs;
using QCloudAPI_SDK.Module;

namespace QCloudAPI_SDK.Module
{
    public abstract class Base
    {
        protected string serverHost;

        public string ServerHost { get { return serverHost; } }
    }
}

namespace QCloudAPI_SDK.Center
{
    public class QCloudAPIModuleCenter
    {
        private readonly Base module;
        private readonly SortedDictionary<string, object> config;

        public QCloudAPIModuleCenter(Base module, SortedDictionary<string, object> config)
        {
            this.module = module;
            this.config = config;
        }

        public string GenerateUrl(string action, SortedDictionary<string, object> requestParams)
        {
            SortedDictionary<string, object> p = new SortedDictionary<string, object>(requestParams, StringComparer.Ordinal);
            p["Action"] = action;
            if (!p.ContainsKey("Region"))
            {
                p["Region"] = config["DefaultRegion"];
            }
            p["SecretId"] = config["SecretId"];
            p["Timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            p["Nonce"] = new Random().Next(1, int.MaxValue);
            if (!p.ContainsKey("SignatureMethod"))
            {
                p["SignatureMethod"] = "HmacSHA1";
            }
            string method = config.ContainsKey("RequestMethod") ? config["RequestMethod"].ToString().ToUpperInvariant() : "GET";
            string host = module.ServerHost;
            string plain = method + host + "/v2/index.php?" + string.Join("&", p.Select(kv => kv.Key + "=" + Str(kv.Value)));
            HMAC hmac = "HmacSHA256".Equals(p["SignatureMethod"]) ? (HMAC)new HMACSHA256() : new HMACSHA1();
            string signature = Convert.ToBase64String(Shared.Hmac(hmac, Encoding.UTF8.GetBytes(config["SecretKey"].ToString()), plain));
            p["Signature"] = signature;
            return "https://" + host + "/v2/index.php?" + string.Join("&", p.Select(kv => kv.Key + "=" + Uri.EscapeDataString(Str(kv.Value))));
        }

        public string Call(string action, SortedDictionary<string, object> requestParams)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(GenerateUrl(action, requestParams));
            }
        }

        private static string Str(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
