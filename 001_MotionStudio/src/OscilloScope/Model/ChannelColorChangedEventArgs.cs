/*
 * Tells listeners that a channel's colour changed. It carries the new brush and the IsDigital
 * flag, because analog channel 0 and digital channel 0 share index 0 and only the flag tells them
 * apart.
 */
using System;
using System.Windows.Media;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// A channel was given another colour.
    /// </summary>
    public class ChannelColorChangedEventArgs : EventArgs
    {
        public ChannelColorChangedEventArgs(int index, Brush brush, bool isDigital)
        {
            // Index is the channel's Index, the same number the chart uses for that channel's
            // trace.
            this.Index = index;
            this.Brush = brush;
            this.IsDigital = isDigital;
        }

        public int Index { get; }

        public Brush Brush { get; }

        public bool IsDigital { get; }
    }
}
