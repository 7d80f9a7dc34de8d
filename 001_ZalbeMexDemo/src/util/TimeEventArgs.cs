/*
 * Event data carrying one TimeSpan, set at construction and also writable through its property.
 */
using System;

namespace ZalbeMex.Demo.util
{
    public class TimeEventArgs : EventArgs
    {
        private TimeSpan timeSpan;

        public TimeEventArgs(TimeSpan ts)
        {
            timeSpan = ts;
        }

        public TimeSpan TimeSpan { get => timeSpan; set => timeSpan = value; }
        
    }
}
