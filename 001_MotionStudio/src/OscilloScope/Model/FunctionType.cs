/*
 * Four function categories: standard, bus, custom and digital.
 */
namespace MotionStudio.OscilloScope.Model
{
    public enum FunctionType
    {
        Standard,
        Bus,
        Custom,
        Digital
    }
}
