/*
 * Chart refresh kinds: clear, scroll, refresh, zoom, and X or Y location changes.
 */
namespace MotionStudio.Controls.Chart
{
    public enum ChartRefreshOperation
    {
        Clear,
        Scroll,
        Refresh,
        ZoomIn,
        ZoomOut,
        LocationXChanged,
        LocationYChanged
    }
}
