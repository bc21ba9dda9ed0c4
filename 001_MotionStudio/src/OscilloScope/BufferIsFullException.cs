using System;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// Raised when the drive reports that its fast-roll buffer has overflowed.
    /// </summary>
    public class BufferIsFullException : Exception
    {
        public BufferIsFullException(string message) : base(message)
        {
        }
    }
}
