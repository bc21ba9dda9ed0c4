/*
 * Sampling modes pairing single or multiple frames with high or low precision.
 */
namespace MotionStudio.OscilloScope.Model
{
    public enum SampleMode
    {
        SingleFrameWithHighPrecision,
        MultipleFrameWithLowPrecision,
        MultipleFrameWithHighPrecision
    }
}
