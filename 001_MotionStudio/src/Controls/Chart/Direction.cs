/*
 * Two-valued direction, In or Out, within the chart namespace.
 */
namespace MotionStudio.Controls.Chart
{
    public enum Direction
    {
        In,
        Out
    }
}
