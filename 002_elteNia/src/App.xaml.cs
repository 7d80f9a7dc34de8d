/*
 * Holds the application-wide voice and background-music tables and the lookups over them. The
 * static constructor installs KDXFText2SoundParamter.FindVoice, which chains four sources: the
 * bundled voice list that getFyr loads once and caches in fyr2, the encrypted local voice file
 * read by ReadLocalInit, the server list kept in fyrWeb, and the rows of the fixed fyr table.
 * ReadLocalInit and getFyr turn failures into an empty list or null instead of throwing, and
 * getMyWebsite falls back to the configured site address. The string tables pair an id or code
 * with a display name, and bg refers to bgType through its second column.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using elteNia.api;
using elteNia.log;
using elteNia.model;
using elteNia.util;

namespace elteNia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A script's voice header names its voice by display name: the parser finds it in the
        /// bundled list, then the user's voices, then the server's voices the chooser listed, then
        /// the built-in labels.
        /// </summary>
        static App()
        {
            // getFyr() and ReadLocalInit() are called while the chain is built, so every lookup
            // reads and decrypts auditionSet.data again. Enumeration is lazy and stops at the
            // first exact, case-sensitive name match, and returns null when nothing matches. Each
            // fyr row becomes a voice with id from column 0 and name from column 1, so the name
            // 晓燕女1 yields id my_xiaoyan unless an earlier source has that name.
            KDXFText2SoundParamter.FindVoice = name => (getFyr() ?? new List<AuditionPerson>()).Concat(ReadLocalInit()).Concat(fyrWeb)
                .Concat(Enumerable.Range(0, fyr.GetLength(0)).Select(i => new AuditionPerson(fyr[i, 1], "", null) { id = fyr[i, 0] }))
                .FirstOrDefault(p => name.Equals(p.name));
        }

        /// <summary>
        /// Chooses the file and key by type. With 0, or any other value not listed, it reads
        /// auditionSet.data with the fixed AESUtil.AESPW key. With 1 it reads moreAuditionSet.data
        /// with the key EncryptUtil.GetMd5Str_16 derives from mi. With 2 it reads shoucang.data
        /// with the fixed key. The whole file is decrypted as one string and parsed as a JSON list
        /// of AuditionPerson.
        /// </summary>
        public static List<AuditionPerson> ReadLocalInit(string mi = null,int type=0)
        {
            try
            {
                // Paths are built from the process's current directory, so they depend on the
                // folder the program was started in.
                string fileName = System.Environment.CurrentDirectory + "//auditionSet.data";
                string m1 = AESUtil.AESPW;
                if (type==1)
                {
                    fileName = System.Environment.CurrentDirectory + "//moreAuditionSet.data";
                    m1 = EncryptUtil.GetMd5Str_16(mi);
                }
                else if (type == 2)
                {
                    fileName = System.Environment.CurrentDirectory + "//shoucang.data";
                }
                StreamReader streamReader = new StreamReader(fileName, Encoding.Default);
                String str = streamReader.ReadToEnd();
                streamReader.Close();
                //使用AES来解密本地数据
                str = AESUtil.AesDecrypt(str, m1);
                return JsonConvert.DeserializeObject<List<AuditionPerson>>(str);
            }
            catch (Exception ex)
            {

            }
            // Reached only after an exception. A missing file, a wrong key and bad JSON all give
            // an empty list, so callers see the same result in each case.
            return new List<AuditionPerson>();
        }

        /// <summary>
        /// 获取网站地址
        /// </summary>
        /// <returns></returns>
        public static string getMyWebsite()
        {
            try
            {
                // Queries the version endpoint with soft=myWebsite and returns the url of the
                // parsed record. A null parse result or any exception, whether from the network or
                // from JSON, falls back to Settings.Default.SiteUrl. MainWindow.ShowVersion
                // appends a help-page path to this result.
                string url = "/sysOther/getSoftVersion";
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                keyValuePairs.Add("soft", "myWebsite");
                SysVersion version = Newtonsoft.Json.JsonConvert.DeserializeObject<SysVersion>(api.ApiUtil.get(url, keyValuePairs));
                if (version==null)
                {
                    return elteNia.Properties.Settings.Default.SiteUrl;
                }
                return version.url;
            }
            catch
            {
                return elteNia.Properties.Settings.Default.SiteUrl;
            }
        }
        /// <summary>
        /// Column 0 is the voice id and column 1 the display name FindVoice matches. Each name ends
        /// in a number that counts rows from 1; for example, row 19 is { "dalong", "粤语19" }. Lookup
        /// goes by name, and an id can appear on more than one row, as speech_anonyf does on rows
        /// 15 and 46.
        /// </summary>
        public static string[,] fyr = new string[,] {
                { "my_xiaoyan", "晓燕女1" },
                { "my_xiaofeng", "小峰男2" },
                { "baidu_5", "度小娇女3" },
                { "baidu_103", "度米朵童声4" },
                { "baidu_106", "度博文男5" },
                { "base_aisjiuxu", "许久男6" },
                { "base_aisxping", "小萍女7" },
                { "baidu_111", "度小萌女8" },
                { "base_aisbabyxu", "许小宝女童9" },
                { "base_aisjinger", "小倩女10" },
                { "baidu_110", "度小童女11" },
                { "speech_xiyaof", "小妖12" },
                { "speech_gqlanf", "小兰女13" },
                { "speech_jjingfp", "晶晶女14" },
                { "speech_anonyf", "小佚女15" },
                { "speech_yukaim_all", "俞老师男16" },
                { "xiaoxin", "蜡笔小新17" },
                { "xiaowanzi", "小丸子18" },
                { "dalong", "粤语19" },
                { "ali_Shanshan", "粤语20" },
                { "ali_Cuijie", "东北话21" },
                { "ali_Qingqing", "台湾话22" },
                { "ali_Xiaoyue", "四川话23" },
                { "WebTTSWS_x2_xiaokun", "河南话24" },
                { "ali_Xiaoze", "湖南话25" },
                { "WebTTSWS_x2_xiaoying", "陕西话26" },
                { "aiscatherine", "英语27" },
                { "ali_Abby", "英语28" },
                { "ali_Andy", "英语29" },
                { "ali_Eric", "英语30" },
                { "aisjohn", "英语31" },
                { "baidu_0", "度女声32" },
                { "baidu_1", "度男声33" },
                { "baidu_3", "度逍遥34" },
                { "baidu_4", "度YY35" },
                { "jd_1", "飞飞36" },
                { "WebTTSWS_x3_qige", "小洋37" },
                { "WebTTSWS_x2_xiaoshi_cts", "小倩38" },
                { "my_xiaoguan", "小俊39" },
                { "my_xiaoyuan", "程程40" },
                { "my_xiaobin", "斌哥41" },
                { "my_yifeng", "小光42" },
                { "my_yuanye", "老马43" },
                { "my_xiaoxue", "小薛44" },
                { "my_xiaomeng", "瑶瑶45" },
                { "speech_anonyf", "小妮46" },
                { "speech_lzyinf", "小颍47" },
                { "speech_dlaf", "多拉爱梦48" },
                { "speech_xijunm", "小军49" },
                { "speech_geyou", "葛优50" },
                { "speech_gdgm", "郭德纲51" },
                { "speech_swkm", "孙悟空52" },
                { "speech_hbrinf", "快乐智慧53" },
                { "speech_zxcm", "周星驰54" },
                { "speech_zzxiangm", "赵忠祥55" },
                { "speech_feyinf", "风吟56" },
                { "speech_xjingf_gushi", "小静57" },
                { "T_101017", "情感女58" },
                { "T_101001", "温暖女59" },
                { "T_101018", "情感男60" },
                { "baidu_5003", "亲和男61" },
                { "huoshan_zh_female_qingxin", "亲和女62" },
                { "T_101010", "成熟男63" },
                { "T_3", "活力男64" },
                { "ali_Siyue", "思悦65" },
                { "ali_Amei", "阿美66" },
                { "ali_Xiaoxue", "小雪67" },
                { "ali_Sijing", "思婧68" },
                { "ali_Siqi", "思琪69" },
                { "ali_Sicheng", "思诚70" },
                { "ali_Sitong", "思彤71" },
                { "ali_Xiaobei", "小北72" },

                { "T_101004", "智云男73" },
                { "T_1001", "智瑜女74" },
                { "T_1002", "智聆女75" },
                { "T_1003", "智美女76" },
                { "T_1050", "Jack77" },
                { "T_1051", "Rose78" },

                { "my_qianqian", "倩倩79" },
                { "WebTTSWS_x2_nannan", "楠楠80" },
                { "WebTTSWS_x3_xiaofang", "芳芳81" },
                { "my_xiaowei", "小魏82" },
                { "ali_Aiqi", "艾琪(温柔女)83" },
                { "ali_Aixia", "艾夏(亲和女)84" },
                { "ali_Aiyuan", "艾媛女85" },
                { "ali_Aida", "艾达86" },
                { "ali_Aixiang", "艾祥男87" },
                { "ali_Aiwei", "艾薇(萝莉女)88" }
        };


        /// <summary>
        /// Cache for getFyr. It stays null until the bundled list parses, so a failed load is tried
        /// again on the next call.
        /// </summary>
        public static List<AuditionPerson> fyr2 = null;

        /// <summary>
        /// The server's voices, with their emotions, as ChooseAuditionPage listed them.
        /// </summary>
        public static List<AuditionPerson> fyrWeb = new List<AuditionPerson>();
        /// <summary>
        /// Loads dubber.js once from the application's resources through a pack URI and parses it
        /// as a JSON list. When the resource is missing or does not parse, it returns null, not an
        /// empty list; the FindVoice chain covers that case with ??.
        /// </summary>
        public static List<AuditionPerson> getFyr()
        {
            try
            {
                if (fyr2 == null)
                {
                    using (var stream = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/dubber.js")).Stream)
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        fyr2 = JsonConvert.DeserializeObject<List<AuditionPerson>>(sr.ReadToEnd());

                       
                    }
                    
                }
            }
            catch
            {

            }
            return fyr2;
        }

        /// <summary>
        /// Column 0 is the label shown to the user and column 1 the category code that bg rows use.
        /// The codes wbjy, zdy and online have no rows in bg.
        /// </summary>
        public static string[,] bgType = new string[,] {
                { "广告促销", "ggcx" },
                { "专题宣传", "ztxc" },
                { "课件多媒体", "kjdmt" },
                { "童声配音", "tspy" },
                { "节日祝福", "jrzf" },
                { "彩铃配音", "clpy" },
                { "无背景音", "wbjy" },
                { "自定义", "zdy" } ,
                { "在线音乐", "online" }
        };

        /// <summary>
        /// Each row holds a label, a bgType category code and a relative file path. Filtering on
        /// ggcx, for example, gives 促销神曲1 and 促销神曲2.
        /// </summary>
        public static string[,] bg = new string[,] {
                { "促销神曲1", "ggcx", "bg/001075.mp3" },
                { "促销神曲2", "ggcx", "bg/001003.mp3" },
                { "浑厚大气音乐", "ztxc", "bg/004007.mp3" },
                { "气势磅礴音乐", "ztxc", "bg/004009.mp3" },
                { "经典大气音乐", "kjdmt", "bg/003019.mp3" },
                { "轻快音乐", "kjdmt", "bg/003009.mp3" },
                { "经典儿歌1", "tspy", "bg/007004.mp3" },
                { "经典儿歌2", "tspy", "bg/007001.mp3" },
                { "经典儿歌3", "tspy", "bg/007005.mp3" },
                { "喜庆元宵", "jrzf", "bg/001132.mp3" },
                { "圣诞歌", "jrzf", "bg/001099.mp3" },
                { "彩铃配音1", "clpy", "bg/006032.mp3" },
                { "彩铃配音2", "clpy", "bg/006028.mp3" }
        };
        
        /// <summary>
        /// 批量处理发音人
        /// </summary>
        public static string[,] fyrBatch = new string[,] {
                { "base_xiaoyan", "晓燕女1" },
                { "baidu_5", "度小娇女3" },
                { "baidu_103", "度米朵童声4" },
                { "baidu_106", "度博文男5" },
                { "base_aisjiuxu", "许久男6" },
                { "base_aisxping", "小萍女7" },
                { "baidu_111", "度小萌女8" },
                { "base_aisbabyxu", "许小宝女童9" },
                { "base_aisjinger", "小倩女10" },
                { "baidu_110", "度小童女11" },
                { "baidu_0", "度女声32" },
                { "baidu_1", "度男声33" },
                { "baidu_3", "度逍遥34" },
                { "baidu_4", "度YY35" }
        };
    }
}
