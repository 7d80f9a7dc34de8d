using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using elteNia.Properties;

namespace elteNia.util
{
    /// <summary>
    /// Licence check and registration with the site, the machine code, and plain GET/download.
    /// </summary>
    static class OperateHttpWeb
    {
        /// <summary>
        /// The site's reply to the register code check; "" when there is no reply. Never null.
        /// </summary>
        public static string Verification()
        {
            return AskSite("/Verification");
        }

        /// <summary>
        /// The site's reply to registering the register code on this machine; "" when there is no
        /// reply (the callers then report "no data"). Never null.
        /// </summary>
        public static string Register()
        {
            return AskSite("/Register");
        }

        private static string AskSite(string path)
        {
            try
            {
                return GetUrltoHtml(Settings.Default.SiteUrl + path + "?RegisterCode=" + HttpUtility.UrlEncode(Settings.Default.RegisterCode) + "&MachineCode=" + getRegisterMachineCode(), "utf-8");
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Stable for a machine and user: upper-case MD5 of the machine name and user name.
        /// </summary>
        public static string getRegisterMachineCode()
        {
            return EncryptUtil.MD5(Environment.MachineName + Environment.UserName).ToUpper();
        }

        public static string GetUrltoHtml(string url, string encoding)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.GetEncoding(encoding);
                return client.DownloadString(url);
            }
        }

        public static bool HttpDownload(string url, string localPath)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localPath)));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, localPath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
