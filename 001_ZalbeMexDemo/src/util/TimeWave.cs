using System;

namespace WpfSplit
{
    /// <summary>
    /// One point of a waveform: the sample's positive and negative extent at a time.
    /// </summary>
    class TimeWave
    {
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public TimeSpan TimeSpan { get; set; }
    }
}
