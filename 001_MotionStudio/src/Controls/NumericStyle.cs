/*
 * Chooses how a numeric value is styled: float, hexadecimal or integer.
 */
namespace MotionStudio.Controls
{
    public enum NumericStyle
    {
        Float,
        HexNumber,
        Integer,
    }
}
