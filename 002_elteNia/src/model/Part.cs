using System;

namespace elteNia.model
{
    /// <summary>
    /// One piece of a script. Text to speak (param null = the root's voice), a pause (Text and
    /// FileName null, Time = its length) or a sound file to play (Text null, FileName set).
    /// Synthesis writes the audio file into FileName.
    /// </summary>
    public class Part
    {
        public string Text { get; set; }
        public string FileName { get; set; }
        public TimeSpan Time { get; set; }
        public KDXFText2SoundParamter param { get; set; }
    }
}
