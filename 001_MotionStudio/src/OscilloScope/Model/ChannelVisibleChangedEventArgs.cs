/*
 * Tells listeners that a channel was shown or hidden. IsDigital separates analog and digital
 * channels that have the same index.
 */
using System;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// A channel was shown or hidden.
    /// </summary>
    public class ChannelVisibleChangedEventArgs : EventArgs
    {
        public ChannelVisibleChangedEventArgs(int index, bool isDigital, bool visible)
        {
            // Visible is the channel's new IsSelected value.
            this.Index = index;
            this.IsDigital = isDigital;
            this.Visible = visible;
        }

        public int Index { get; }

        public bool IsDigital { get; }

        public bool Visible { get; }
    }
}
