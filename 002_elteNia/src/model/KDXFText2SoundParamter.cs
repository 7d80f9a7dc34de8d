using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace elteNia.model
{
    /// <summary>
    /// One synthesis request: the voice, its settings and the script. getAllPart splits the script
    /// into parts (text, pauses, inserted sounds); a voice header gives the text after it its own
    /// parameters.
    /// </summary>
    public class KDXFText2SoundParamter
    {
        public string Voice_name { get; set; }
        public int Speed { get; set; }
        public int Volume { get; set; }
        public int Pitch { get; set; }
        public int Rdn { get; set; }
        public int Sample_rate { get; set; }
        public string Text_encoding { get; set; }
        public string Ptext { get; set; }
        public string realName { get; set; }
        public AuditionPersonEmotion emotion { get; set; }
        public string emotionRate { get; set; }
        public ServerKeyAndSecret ServerKeyAndSecret { get; set; }

        /// <summary>
        /// Finds a voice by the display name a header carries. App fills it; while it is null the
        /// name itself is used as the voice id.
        /// </summary>
        public static Func<string, AuditionPerson> FindVoice;

        /// <summary>
        /// A voice header {语速N，音量N，语调N，name}： (full-width punctuation), a pause [N秒], one of
        /// the two named tones, or an inserted sound file [path.mp3].
        /// </summary>
        private static readonly Regex Marker = new Regex(@"\{语速(-?\d+)，音量(-?\d+)，语调(-?\d+)，([^{}]*)\}：|\[(0\.5|1|2|30|60)秒\]|\[(经典提示音|机场提示音)\]|\[([^\[\]]+\.(?:mp3|wav))\]", RegexOptions.IgnoreCase);

        /// <summary>
        /// The last field of a header with an emotion: name_emotionName_intensity.
        /// </summary>
        private static readonly Regex EmotionName = new Regex(@"^(.*)_([^_]*)_(-?\d+)$");

        // Not serialised (private), so works.detail and the log hold only the public fields.
        private List<Part> allPart;

        /// <summary>
        /// The parts set by setAllPart, else Ptext parsed once; every call returns the same list.
        /// </summary>
        public List<Part> getAllPart()
        {
            if (allPart == null)
            {
                allPart = Parse(Ptext);
            }
            return allPart;
        }

        public void setAllPart(List<Part> parts)
        {
            allPart = parts;
        }

        /// <summary>
        /// Session parameters of the native iFlytek engine.
        /// </summary>
        public string paramterStr()
        {
            return string.Format("voice_name = {0}, text_encoding = {1}, sample_rate = {2}, speed = {3}, volume = {4}, pitch = {5}, rdn = {6}",
                Voice_name, Text_encoding, Sample_rate, Speed, Volume, Pitch, Rdn);
        }

        /// <summary>
        /// Text before the first header has no param (the root's voice is used). Blank text between
        /// markers gives no part; pinyin tags [=..] and (p500) pauses stay in the text.
        /// </summary>
        private List<Part> Parse(string text)
        {
            List<Part> parts = new List<Part>();
            KDXFText2SoundParamter current = null;
            int start = 0;
            foreach (Match m in Marker.Matches(text))
            {
                AddText(parts, text.Substring(start, m.Index - start), current);
                start = m.Index + m.Length;
                if (m.Groups[1].Success)
                {
                    current = Header(m);
                }
                else if (m.Groups[5].Success)
                {
                    Part pause = new Part();
                    pause.Time = TimeSpan.FromSeconds(double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture));
                    parts.Add(pause);
                }
                else
                {
                    Part sound = new Part();
                    sound.FileName = m.Groups[6].Success ? ("经典提示音".Equals(m.Groups[6].Value) ? "bg/tip1.mp3" : "bg/tip2.mp3") : m.Groups[7].Value;
                    parts.Add(sound);
                }
            }
            AddText(parts, text.Substring(start), current);
            return parts;
        }

        private static void AddText(List<Part> parts, string text, KDXFText2SoundParamter param)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            Part part = new Part();
            part.Text = text;
            part.param = param;
            parts.Add(part);
        }

        private KDXFText2SoundParamter Header(Match m)
        {
            KDXFText2SoundParamter p = new KDXFText2SoundParamter();
            p.Speed = int.Parse(m.Groups[1].Value);
            p.Volume = int.Parse(m.Groups[2].Value);
            p.Pitch = int.Parse(m.Groups[3].Value);

            string name = m.Groups[4].Value;
            Match emo = EmotionName.Match(name);
            if (emo.Success)
            {
                name = emo.Groups[1].Value;
            }
            AuditionPerson voice = FindVoice == null ? null : FindVoice(name);
            p.realName = name;
            p.Voice_name = voice == null ? name : voice.id;
            if (emo.Success)
            {
                // Like the page: the voice id takes the emotion's category as a suffix.
                AuditionPersonEmotion known = voice == null || voice.emotions == null ? null : voice.emotions.FirstOrDefault(e => emo.Groups[2].Value.Equals(e.name));
                p.emotion = new AuditionPersonEmotion();
                p.emotion.name = emo.Groups[2].Value;
                p.emotion.intensity = emo.Groups[3].Value;
                if (known != null)
                {
                    p.emotion.category = known.category;
                    p.Voice_name += "_" + known.category;
                }
            }
            // A user's voice brings its own keys; the root's keys serve only the root's voice.
            // Otherwise the keys stay null and synthesis fetches them for this voice.
            if (voice != null && !string.IsNullOrWhiteSpace(voice.appId))
            {
                p.ServerKeyAndSecret = new ServerKeyAndSecret();
                p.ServerKeyAndSecret.voiceName = voice.id;
                p.ServerKeyAndSecret.appId = voice.appId;
                p.ServerKeyAndSecret.appKey = voice.appKey;
                p.ServerKeyAndSecret.secretKey = voice.secretKey;
            }
            else if (p.Voice_name.Equals(Voice_name))
            {
                p.ServerKeyAndSecret = ServerKeyAndSecret;
            }
            return p;
        }
    }
}
