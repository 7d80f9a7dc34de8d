using System;
using System.Windows;
using System.Net;
using System.IO;
using System.Windows.Media;

namespace sing_broadcast
{
    /// <summary>
    /// Holds up to three independent players, one per index, so different playback uses don't
    /// interrupt each other. Each wraps a WPF MediaPlayer, which belongs to the thread that created
    /// it, so the first caller of GetInstance for an index fixes that thread.
    /// </summary>
    public class CMediaPlayer
    {
        #region 单例
        private static object _lock = new object();
        private static CMediaPlayer _instance, _instance1, _instance2;
        /// <summary>
        /// 三个MediaPlayer共用一个指令——精彩回看、evs快放等回放、专题双机。string.empty表示停止播放。
        /// </summary>
        /// <param name="i">0是精彩回看，1是慢放之类的回放，2是专题双机</param>
        public static CMediaPlayer GetInstance(int i = 0)
        {
            // Only indices 0, 1 and 2 are valid; any other value returns null. All three lazy
            // creations share one lock, and the second null check stops two racing callers from
            // each creating an instance.
            switch (i)
            {
                case 0:
                    if (_instance == null)
                    {
                        lock (_lock)
                        {
                            if (_instance == null)
                            {
                                _instance = new CMediaPlayer();
                            }
                        }
                    }
                    return _instance;
                case 1:
                    if (_instance1 == null)
                    {
                        lock (_lock)
                        {
                            if (_instance1 == null)
                            {
                                _instance1 = new CMediaPlayer();
                            }
                        }
                    }
                    return _instance1;
                case 2:
                    if (_instance2 == null)
                    {
                        lock (_lock)
                        {
                            if (_instance2 == null)
                            {
                                _instance2 = new CMediaPlayer();
                            }
                        }
                    }
                    return _instance2;
                default:
                    return null;
            }
        }
        #endregion
        /// <summary>
        /// A single shared callback per instance. Assigning it replaces whatever the previous user
        /// set. It fires on natural end, when a play call fails and when the media fails to open.
        /// </summary>
        public Action Next;

        private CMediaPlayer()
        {
            Player = new System.Windows.Media.MediaPlayer();
            Player.MediaEnded += OnNext;
            Player.MediaFailed += OnNext;
        }

        void OnNext(object sender, EventArgs e)
        {
            if (Next != null)
            {
                Next.Invoke();
            }
        }

        public System.Windows.Media.MediaPlayer Player;
        /// <summary>
        /// 播放（在线）
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileName"></param>
        public void PlayRemote(string url, string fileName)
        {
            try
            {
                string path = string.Empty;
                path = MusicDownload(url, fileName);
                Player.Open(new System.Uri(path));
                Player.Play();
            }
            catch
            {
                // A failed download gives an empty path, so new Uri throws here and the track is
                // treated as ended, which lets the caller move on to the next one.
                OnNext(null, null);
            }
        }

        /// <summary>
        /// 播放（本地）
        /// </summary>
        /// <param name="localPath"></param>
        public void PlayLocal(string localPath)
        {
            try
            {
                Player.Pause();
                Player.Open(new Uri(localPath, UriKind.RelativeOrAbsolute));
                Player.Play();
            }
            catch
            {
                // Failure is reported through the same end-of-track callback, so a bad path
                // advances the playlist instead of stalling it.
                OnNext(null, null);
            }
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void ContinuePlay()
        {
            Player.Play();
        }

        /// <summary>  
        /// 暂停  
        /// </summary>  
        public void Pause()
        {
            Player.Pause();
        }
        /// <summary>  
        ///停止  
        /// </summary>  
        public void Stop()
        {
            Player.Stop();
        }

        /// <summary>
        /// No method in this class sets this flag; it changes only when assigned from outside.
        /// </summary>
        public bool IsPlaying { get; set; }
        /// <summary>
        /// 设置 MediaPlayer 的音量 取值范围 0---1之间
        /// </summary>
        public void SetVolume(double volume)
        {
            this.Player.Volume = volume;
        }
        /// <summary>
        /// 设置静音
        /// </summary>
        public void SetMuted(bool isMuted)
        {
            this.Player.IsMuted = isMuted;
        }
        /// <summary>  
        /// 播放速率  
        /// </summary>  
        public void SetSpeedRatio(double speedRatio)
        {
            Player.SpeedRatio = speedRatio;
        }
        /// <summary>  
        /// 时间进度条  
        /// </summary>  
        public void SetPosition(TimeSpan timeSpan)
        {
            Player.Position = timeSpan;
        }
        /// <summary>  
        /// 总时间  
        /// </summary>  
        /// <returns></returns>  
        public Duration GetNaturalDuration()
        {
            return Player.NaturalDuration;
        }

        /// <summary>  
        /// 当前时间  
        /// </summary>  
        public TimeSpan GetCurrentPosition()
        {
            return Player.Position;
        }

        /// <summary>
        /// Returns the cached or downloaded local path, or an empty string on any failure. Files
        /// are stored under OnlineMusic in the application folder, keyed only by fileName.
        /// </summary>
        public string MusicDownload(string url, string fileName)
        {
            string directoryName = AppDomain.CurrentDomain.BaseDirectory + @"OnlineMusic\";
            string localPath = directoryName + fileName;

            try
            {
                if (!Directory.Exists(directoryName)) Directory.CreateDirectory(directoryName);

                // A file over 10 bytes counts as already downloaded. A file of 10 bytes or less,
                // such as one left empty by an earlier failed attempt, is downloaded again.
                if (File.Exists(localPath) && new FileInfo(localPath).Length > 10)
                    return localPath;

                url = getRealUrl(fileName, url);
                // The download goes to a ".part" file that takes the final name only once it is
                // complete, so an interrupted download is never taken for a cached one.
                using (var fs = new System.IO.FileStream(localPath + ".part", FileMode.Create, FileAccess.ReadWrite))
                using (var ns = ((HttpWebResponse)WebRequest.Create(url).GetResponse()).GetResponseStream())
                {
                    var bytes = new byte[1024];
                    var size = ns.Read(bytes, 0, bytes.Length);
                    while (size > 0)
                    {
                        fs.Write(bytes, 0, size);
                        size = ns.Read(bytes, 0, bytes.Length);
                    }
                }
                File.Delete(localPath);
                File.Move(localPath + ".part", localPath);
                return localPath;
            }
            catch
            {
                return string.Empty;
            }
        }

        private string getRealUrl(string fileName, string url)
        {
            return url;
        }


        internal void SetOutVolume(float outVolume)
        {
            System.Collections.Generic.List<string> process = new System.Collections.Generic.List<string>() { "QQMusic", "KuGou", "KwService", "cloudmusic" };
            foreach (var item in process)
            {
                var DxTask = new System.Threading.Tasks.Task(() => { }); DxTask.Start();
            }
        }


    }
}
