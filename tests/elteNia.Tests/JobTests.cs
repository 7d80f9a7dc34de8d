/*
 * Replays the screens' handlers against the server collection. MachineWork runs DubJobTests.Dub,
 * copies out.wav to a uniquely named file under temp and inserts a works row keyed by that path.
 * Search reads the list back the way the works screen does, so tests that store a work and then
 * search for it rely on both using the same id string. The batch, export, delete and share tests
 * build on these two helpers, while the real-person and payment tests post straight to the
 * server's API. The constructor clears RegisterCode so every test runs unregistered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Aliyun.OSS.Samples;
using DubSoft.model.pay;
using elteNia.api;
using elteNia.business;
using elteNia.model;
using elteNia.Properties;
using elteNia.sqlLite;
using elteNia.util;
using NAudio.Lame;
using NAudio.Wave;
using Newtonsoft.Json;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The jobs behind the batch, works, real-person and membership screens, joined as their
    /// handlers join them, as the unregistered user, against the stand-in server.
    /// </summary>
    [Collection("server")]
    public class JobTests
    {
        /// <summary>
        /// The code is global, so each instance clears it in case an earlier test changed it.
        /// </summary>
        public JobTests(ServerFixture fixture)
        {
            Settings.Default.RegisterCode = "";
        }

        /// <summary>DubPage.doDub without background music: dub, mix, copy out.wav and store the works row.</summary>
        private static string MachineWork(string text)
        {
            KDXFText2SoundParamter p = DubJobTests.Dub(DubJobTests.Page("my_xiaoyan", text), new MixProperties { Volume = 100, Volume2 = 40 });
            // The id keeps a backslash, as the rows store paths; tests that open it as a file swap
            // in Path.DirectorySeparatorChar first.
            string id = "temp\\out" + Guid.NewGuid().ToString("N") + ".wav";
            File.Copy("out.wav", id);
            // InsertValues takes the values by position with no column names, so this array must
            // follow the table's column order; the row's type is 机器合成 and its status 完成.
            SqLiteFactory.GetInstance().InsertValues("works", new string[] { id, p.realName, "50", "50", "50", "2", text, null, "机器合成",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "完成", text, JsonConvert.SerializeObject(p.getAllPart()), "", "100", "40" });
            return id;
        }

        /// <summary>WorksPage.Search with its first filter (--全部--), as it fills each Works; null when the row is not listed.</summary>
        private static Works Search(string id)
        {
            // These names are read by column, so their order here does not have to match the
            // insert's order.
            string[] fileds = { "id", "title", "type", "create_time", "status", "oss_key", "voice_name", "speed", "volume", "pitch", "rdn", "ptext", "bg_music", "detail", "bg_volume1", "bg_volume2" };
            List<Works> li = new List<Works>();
            // The filter value carries its own SQL quotes. The list leaves out rows of type 'dub',
            // sorts newest first and stops at 100, so a work older than the latest hundred is not
            // found.
            using (var reader = SqLiteFactory.GetInstance().ReadTable("works", fileds, new[] { "type" }, new[] { "!=" }, new[] { "'dub'" }, "order by create_time desc limit 0,100"))
            {
                while (reader.Read())
                {
                    li.Add(new Works
                    {
                        FileName = reader.GetString(reader.GetOrdinal("id")),
                        Title = reader.GetString(reader.GetOrdinal("title")),
                        Type = reader.GetString(reader.GetOrdinal("type")),
                        Create_time = reader.GetString(reader.GetOrdinal("create_time")),
                        Status = reader.GetString(reader.GetOrdinal("status")),
                        OssKey = reader.GetString(reader.GetOrdinal("oss_key")),
                        Voice_name = reader.GetString(reader.GetOrdinal("voice_name")),
                        Volume = reader.GetInt32(reader.GetOrdinal("volume")),
                        Speed = reader.GetInt32(reader.GetOrdinal("speed")),
                        Pitch = reader.GetInt32(reader.GetOrdinal("pitch")),
                        Bg_music = reader.GetString(reader.GetOrdinal("bg_music")),
                        Ptext = reader.GetString(reader.GetOrdinal("ptext")),
                        BgVolume1 = reader.GetInt32(reader.GetOrdinal("bg_volume1")),
                        BgVolume2 = reader.GetInt32(reader.GetOrdinal("bg_volume2")),
                        Detail = reader.GetString(reader.GetOrdinal("detail")),
                    });
                }
            }
            // SingleOrDefault gives null when the row is missing or outside the 100, and throws if
            // two listed rows share the id.
            return li.SingleOrDefault(w => w.FileName == id);
        }

        /// <summary>BatchPage.doDubOne for each text file, without background music (wbjyy).</summary>
        [Fact]
        public void BatchOfTwoTextFilesGivesOneResultEach()
        {
            List<Works> li = new List<Works>();
            foreach (string text in new[] { "第一个文件。", "第二个文件的内容长一些，有两句话。这是第二句话。" })
            {
                string file = Path.Combine(Environment.CurrentDirectory, "txt", Guid.NewGuid().ToString("N") + ".txt");
                File.WriteAllText(file, text, Encoding.UTF8);
                li.Add(new Works { FileName = file, Type = Path.GetExtension(file), Status = "新添加" });
            }

            foreach (Works w in li)
            {
                // Volume is 100 here, where DubJobTests.Dub takes the page's 50, and no server key
                // and secret are set.
                KDXFText2SoundParamter kp = new KDXFText2SoundParamter { Pitch = 50, Rdn = 2, Speed = 50, Sample_rate = 16000, Text_encoding = "gb2312", Voice_name = "my_xiaoyan", ServerKeyAndSecret = null, Volume = 100 };
                kp.Ptext = TxtUtil.TxtRead(w.FileName);
                kp.setAllPart(kp.getAllPart());
                new Text2Sound().DoText2Sound(kp);
                MixProperties mix = new MixProperties { FileName = "tts_sample.wav", Volume = 100 };
                MixProperties mix2 = new MixProperties { FileName = null, Volume = 40, Volume2 = 40 };
                // true is the no-background flag, matching mix2's null FileName.
                new MixSoundAndBackground(mix, mix2).doMix4XP(kp.getAllPart(), true);
                string targetFile = w.FileName + "-合成结果.wav";
                // Any earlier result with this name is removed first, because File.Copy without
                // overwrite throws when the target exists.
                if (File.Exists(targetFile))
                {
                    File.Delete(targetFile);
                }
                File.Copy(Environment.CurrentDirectory + "\\out.wav", targetFile);
            }

            double[] seconds = li.Select(w => Audio.Seconds(w.FileName + "-合成结果.wav")).ToArray();
            // 0.3 s is a floor showing that the first result holds speech.
            Assert.True(seconds[0] > 0.3);
            // Each document has its own result: the longer text gives the longer file.
            Assert.True(seconds[1] > seconds[0] + 1);
        }

        /// <summary>
        /// WorksPage.ExportBtn_Click for a machine work to MP3 on its pre-Vista branch, the one that
        /// runs here: FFmpegUtil encodes the work's file (the other branch is the NAudio.Lame stand-in).
        /// </summary>
        [Fact]
        public void MachineWorkExportsAsMp3OfTheSameLength()
        {
            Works select = Search(MachineWork("导出的作品，有一句话。"));
            string savePath = Path.Combine(Environment.CurrentDirectory, "other", Guid.NewGuid().ToString("N") + ".mp3");
            // The arguments 16000, 16, 1 and true are passed alongside the work's file; the MP3
            // must then decode to the WAV's length within 0.1 s.
            FFmpegUtil.Convert(select.FileName.Replace('\\', Path.DirectorySeparatorChar), savePath, 16000, 16, 1, true);

            double length = Audio.Seconds(select.FileName);
            Assert.True(length > 0.5);
            Assert.InRange(Audio.Seconds(savePath), length - 0.1, length + 0.1);
        }

        /// <summary>WorksPage.DelBtn_Click on a listed work: only the selected row leaves the list.</summary>
        [Fact]
        public void DeletedWorkLeavesTheListAndTheOthersStay()
        {
            string kept = MachineWork("留下的作品。");
            Works select = Search(MachineWork("删除的作品。"));
            // The id enters the SQL as a literal in its own quotes, with single quotes doubled; a
            // null id becomes an empty string.
            SqLiteFactory.GetInstance().DeleteValuesAND("works", new string[] { "id" }, new string[] { "'" + (select.FileName ?? "").Replace("'", "''") + "'" }, new string[] { "=" });

            Assert.Null(Search(select.FileName));
            // The other work is still listed with its text.
            Assert.Equal("留下的作品。", Search(kept).Ptext);
        }

        /// <summary>WorksPage.ToPhoneBtn_Click for a machine work not shared before.</summary>
        [Fact]
        public void SharedMachineWorkIsUploadedAndItsKeyStored()
        {
            Works select = Search(MachineWork("分享的作品。"));
            Assert.True(string.IsNullOrWhiteSpace(select.OssKey));

            // Replace swaps every ".wav" in the path, not only the extension; MachineWork's ids
            // contain it only at the end.
            string path = select.FileName.Replace(".wav", ".mp3");
            using (AudioFileReader reader = new AudioFileReader(select.FileName))
            {
                // ABR 128 preset and no ID3 tag data.
                using (LameMP3FileWriter writer = new LameMP3FileWriter(path, reader.WaveFormat, LAMEPreset.ABR_128, null))
                {
                    reader.CopyTo(writer);
                }
            }
            string ossKey = PutObjectSample.PutObjectWithHeader(Config.dubBucketName, path);
            // A null key would be stored as an empty string, which the asserts below then reject.
            SqLiteFactory.GetInstance().UpdateValues("works", new string[] { "oss_key" }, new string[] { ossKey ?? "" }, "id", select.FileName, "=");

            // The MP3 lies beside the WAV in temp.
            Assert.True(File.Exists(path.Replace('\\', Path.DirectorySeparatorChar)));
            Assert.False(string.IsNullOrWhiteSpace(ossKey));
            Assert.Equal(ossKey, Search(select.FileName).OssKey);
            using (WebClient client = new WebClient())
            {
                // The object is fetched from endpoint/bucket/key and must match the uploaded bytes
                // exactly.
                Assert.Equal(File.ReadAllBytes(path), client.DownloadData(Settings.Default.OssEndpoint + "/" + Config.dubBucketName + "/" + ossKey));
            }
        }

        /// <summary>
        /// RealPersonPage.Init and makeOrTry past its balance check (inline in the page; the stand-in's
        /// balance is always 0), then WorksPage.getResult: the order reaches the server, is listed as
        /// a 真人配音 work, and its progress is read back by the listed id.
        /// </summary>
        [Fact]
        public void RealPersonOrderIsSentListedAndItsProgressRead()
        {
            // The first dubber the server lists for machine "0" is used; an empty list throws
            // here.
            AuditionPerson ap = JsonConvert.DeserializeObject<List<AuditionPerson>>(ApiUtil.post("/dubDubber/selectByMachine", new Dictionary<string, string> { { "machine", "0" } }))[0];
            string oid = Guid.NewGuid().ToString("N");
            string content = "真人配音的文案：开业大酬宾，全场八折！";
            // Content is sent as base64 of its UTF-8 bytes, and the reply must be exactly
            // "success".
            Assert.Equal("success", ApiUtil.post("/dubTask/addTaskDub", new Dictionary<string, string> { { "id", oid }, { "fyr", ap.id }, { "bgmusic", "" },
                { "content", Convert.ToBase64String(Encoding.UTF8.GetBytes(content)) }, { "status", "配音新建" }, { "registerCode", Settings.Default.RegisterCode } }));
            // The local row reuses the order id, so Search finds it and getTaskDub is asked about
            // the same id.
            SqLiteFactory.GetInstance().InsertValues("works", new string[] { oid, ap.name, "50", "100", "50", "50", content, "", "真人配音",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm"), "配音新建", content, "", "", "100", "40" });

            Works w = Search(oid);
            Works ret = JsonConvert.DeserializeObject<Works>(ApiUtil.get("/dubTask/getTaskDub", new Dictionary<string, string> { { "id", w.FileName } }));
            Assert.Equal("配音新建", ret.Status);
        }

        /// <summary>OpenVipWindow.PayBtn_Click (WeChat): the order has a code to scan (that nothing gets paid is the licence refusal in ServerTests).</summary>
        [Fact]
        public void PaymentRequestGivesACodeToScan()
        {
            Dictionary<string, string> param2 = new Dictionary<string, string>();
            // The machine code and the empty RegisterCode set by the constructor make this an
            // unregistered order.
            param2.Add("MachineCode", OperateHttpWeb.getRegisterMachineCode());
            param2.Add("softType", "elteNia");
            param2.Add("subject", "高级版1天");
            param2.Add("payType", "vxPay");
            param2.Add("remark", "remark");
            param2.Add("vipCode", Settings.Default.RegisterCode);
            param2.Add("dt", DateTime.Now.ToLongTimeString());
            PCSoftPayModel pP = JsonConvert.DeserializeObject<PCSoftPayModel>(ApiUtil.post("/pcSoftPay/prePay", param2));

            // vxPay is a JSON string inside the response, so it is deserialized a second time to
            // reach code_url.
            VXPayModel vXPay = JsonConvert.DeserializeObject<VXPayModel>(pP.vxPay);
            Assert.False(string.IsNullOrWhiteSpace(vXPay.code_url));
        }
    }
}
