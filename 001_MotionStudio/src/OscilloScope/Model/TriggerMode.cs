/*
 * Pairs an integer trigger mode value with its display name; the parameterless constructor leaves
 * Value at 0 and Name null.
 */
using System;

namespace MotionStudio.OscilloScope.Model
{
    [Serializable]
    public class TriggerMode
    {
        public TriggerMode()
        {
        }

        public TriggerMode(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public int Value { get; set; }

        public string Name { get; set; }
    }
}
