/*
 * Two motor type values, Rot and Lin.
 */
namespace MotionStudio.OscilloScope.Model
{
    public enum MotorType
    {
        Rot, 
        Lin
    }
}
