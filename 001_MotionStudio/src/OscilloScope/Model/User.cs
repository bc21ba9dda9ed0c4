/*
 * Two user levels: common users and administrators.
 */
namespace MotionStudio.OscilloScope.Model
{
    public enum User
    {
        Common,
        Admin
    }
}
