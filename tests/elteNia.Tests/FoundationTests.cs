using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using elteNia.model;
using elteNia.sqlLite;
using elteNia.util;
using Newtonsoft.Json;
using Xunit;

namespace elteNia.Tests
{
    public class FoundationTests
    {
        private static string TempPath(string ext)
        {
            return Path.Combine(Path.GetTempPath(), "foundation-" + Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>A copy of the shipped template, as MainWindow.InitDb makes db\mydb.db.</summary>
        private static SqLiteHelper NewDb()
        {
            string db = TempPath(".db");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "base.db"), db);
            return new SqLiteHelper(db);
        }

        [Fact]
        public void AWordAndATextScriptReadForImport()
        {
            string docx = TempPath(".docx");
            WordUtil.WordWrite(docx, "第一段，It's a test.\r\n\r\n第二段");
            string word = WordUtil.WordRead(docx);
            Assert.Equal("1、转写结果" + Environment.NewLine + "第一段，It's a test." + Environment.NewLine + "第二段" + Environment.NewLine, word);

            string script = "你好，世界\r\n第二行 it's";
            foreach (Encoding encoding in new[] { Encoding.Default, new UTF8Encoding(false), Encoding.UTF8, Encoding.Unicode })
            {
                string txt = TempPath(".txt");
                File.WriteAllText(txt, script, encoding);
                Assert.Equal(script, TxtUtil.TxtRead(txt));
            }
        }

        [Fact]
        public void DubPageStateRowIsSavedAndRestored()
        {
            SqLiteHelper db = NewDb();
            var person = new AuditionPerson("O'Neil 晓燕", "remark", null) { id = "7" };
            // CameraBtn_Click: first save inserts the row, the next one updates it.
            for (int n = 0; n < 2; n++)
            {
                var record = db.ReadTable("works", new string[] { "id" }, new string[] { "id" }, new string[] { "=" }, new string[] { "'dub001'" }, null);
                if (record.Read())
                {
                    db.UpdateValues("works",
                        new string[] { "voice_name", "speed", "volume", "pitch", "rdn", "ptext", "bg_music", "type", "create_time", "status", "title", "detail", "oss_key", "bg_volume1", "bg_volume2" },
                        new string[] { JsonConvert.SerializeObject(person), "60", "90", "40", "2", "", null, "dub", "2024年1月1日10:00", "完成", "True", null, "50", "80", "30" },
                        "id", "dub001", "=");
                }
                else
                {
                    db.InsertValues("works", new string[] { "dub001", JsonConvert.SerializeObject(new AuditionPerson("x", "r", null)), "50", "100", "50", "2", "", "bg/a.mp3", "dub", "2024年1月1日9:00", "完成", "False", "ggcx", "", "100", "40" });
                }
            }

            // Snapshot
            string[] colnames = { "id", "title", "type", "create_time", "status", "oss_key", "voice_name", "speed", "volume", "pitch", "rdn", "ptext", "bg_music", "detail", "bg_volume1", "bg_volume2" };
            using (var rd = db.ReadTable("works", colnames, new string[] { "id" }, new string[] { "=" }, new string[] { "'dub001'" }, null))
            {
                Assert.True(rd.Read());
                Assert.Equal("True", rd.GetString(rd.GetOrdinal("title")));
                Assert.Equal("", rd.GetString(rd.GetOrdinal("bg_music")));
                Assert.Equal("", rd.GetString(rd.GetOrdinal("detail")));
                Assert.Equal("50", rd.GetString(rd.GetOrdinal("oss_key")));
                Assert.Equal("O'Neil 晓燕", JsonConvert.DeserializeObject<AuditionPerson>(rd.GetString(rd.GetOrdinal("voice_name"))).name);
                Assert.Equal(90, rd.GetInt32(rd.GetOrdinal("volume")));
                Assert.Equal(60, rd.GetInt32(rd.GetOrdinal("speed")));
                Assert.Equal(40, rd.GetInt32(rd.GetOrdinal("pitch")));
                Assert.Equal(80, rd.GetInt32(rd.GetOrdinal("bg_volume1")));
                Assert.Equal(30, rd.GetInt32(rd.GetOrdinal("bg_volume2")));
                Assert.False(rd.Read());
            }
        }

        [Fact]
        public void SynthesisCacheIsHitAndStaleRowDeleted()
        {
            SqLiteHelper db = NewDb();
            string audio = TempPath(".wav");
            File.WriteAllBytes(audio, new byte[200]);
            string voice = "x_xiaoyan_happy_50";
            string text = "It's 晴天";
            // SaveCacheInfo
            db.InsertValues("cache_table", new string[] { audio, voice, "50", "100", "50", "2", text });

            // GetFromCache
            string[] fields = { "voice_name", "speed", "volume", "pitch", "rdn", "ptext" };
            string[] operators = { "=", "=", "=", "=", "=", "=" };
            string[] values = { "'" + voice.Replace("'", "''") + "'", "50", "100", "50", "2", "'" + text.Replace("'", "''") + "'" };
            var reader = db.ReadTable("cache_table", new string[] { "id" }, fields, operators, values, null);
            Assert.True(reader.Read());
            Assert.Equal(audio, reader.GetString(reader.GetOrdinal("id")));
            reader.Dispose();

            File.Delete(audio);
            reader = db.ReadTable("cache_table", new string[] { "id" }, fields, operators, values, null);
            Assert.True(reader.Read());
            Assert.False(File.Exists(reader.GetString(reader.GetOrdinal("id"))));
            db.DeleteValuesAND("cache_table", fields, values, operators);
            reader.Dispose();

            Assert.False(db.ReadTable("cache_table", new string[] { "id" }, fields, operators, values, null).Read());
        }

        /// <summary>What App.ReadLocalInit does with a settings file and its key.</summary>
        private static List<AuditionPerson> ReadLocalInit(string fileName, string key)
        {
            try
            {
                StreamReader streamReader = new StreamReader(fileName, Encoding.Default);
                String str = streamReader.ReadToEnd();
                streamReader.Close();
                return JsonConvert.DeserializeObject<List<AuditionPerson>>(AESUtil.AesDecrypt(str, key));
            }
            catch (Exception)
            {
            }
            return new List<AuditionPerson>();
        }

        [Fact]
        public void OwnVoiceFilesAreWrittenAndReadBack()
        {
            var li = new ObservableCollection<AuditionPerson> { new AuditionPerson("我的声音", "自有", null) { id = "my_1", appId = "app", secretKey = "s'k", appKey = "k" } };

            // auditionSet.data: AuditionSetWindow.OkBtn_Click, read by App.ReadLocalInit(type 0)
            string file = TempPath(".data");
            using (StreamWriter sw = new StreamWriter(file, false, Encoding.Default))
            {
                sw.Write(AESUtil.AesEncrypt(JsonConvert.SerializeObject(li), AESUtil.AESPW));
            }
            List<AuditionPerson> read = ReadLocalInit(file, AESUtil.AESPW);
            Assert.Single(read);
            Assert.Equal("我的声音", read[0].name);
            Assert.Equal("s'k", read[0].secretKey);

            // moreAuditionSet.data: MoreAuditionWindow.OkBtn_Click keys it by the register code,
            // App.ReadLocalInit(mi, 1) reads it with the same code; another code (or none) reads nothing.
            string more = TempPath(".data");
            using (StreamWriter sw = new StreamWriter(more, false, Encoding.Default))
            {
                sw.Write(AESUtil.AesEncrypt(JsonConvert.SerializeObject(li), EncryptUtil.GetMd5Str_16("REG-CODE-1")));
            }
            Assert.Equal("my_1", ReadLocalInit(more, EncryptUtil.GetMd5Str_16("REG-CODE-1"))[0].id);
            Assert.Empty(ReadLocalInit(more, EncryptUtil.GetMd5Str_16("REG-CODE-2")));
            Assert.Empty(ReadLocalInit(more, EncryptUtil.GetMd5Str_16(null)));
        }
    }
}
