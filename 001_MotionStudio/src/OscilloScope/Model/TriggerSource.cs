/*
 * Pairs an integer trigger source value with its display name; TriggerViewModel matches these
 * either by Value or by reference.
 */
using System;

namespace MotionStudio.OscilloScope.Model
{
    [Serializable]
    public class TriggerSource
    {
        public TriggerSource()
        {
        }

        public TriggerSource(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public int Value { get; set; }

        public string Name { get; set; }
    }
}
