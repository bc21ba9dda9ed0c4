using PropertyChanged;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// A quantity an analog channel can sample. Number 0 samples nothing.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class AnalogChannelFunction
    {
        public AnalogChannelFunction(ushort number, string name, string fullName, FunctionType type, int groupIndex)
        {
            this.Number = number;
            this.Name = name;
            this.FullName = fullName;
            this.Type = type;
            this.GroupIndex = groupIndex;
        }

        public ushort Number { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Name with the unit of the axis's motor type, as shown in the lists.
        /// </summary>
        public string FullName { get; set; }

        public FunctionType Type { get; set; }

        public int GroupIndex { get; set; }

        public bool IsHex { get; set; }

        /// <summary>
        /// Decimal places: the shown value is the raw value divided by 10^Scale.
        /// </summary>
        public int Scale { get; set; }

        public string RotUnit { get; set; }

        public string LinUnit { get; set; }

        /// <summary>
        /// A linear motor takes LinUnit, any other RotUnit; without a unit the bare name is used,
        /// else for example "Speed(rpm)".
        /// </summary>
        public void UpdateFullName(MotorType motorType, int axis)
        {
            var unit = motorType == MotorType.Lin ? this.LinUnit : this.RotUnit;
            this.FullName = string.IsNullOrEmpty(unit) ? this.Name : string.Format("{0}({1})", this.Name, unit);
        }

        public AnalogChannelFunction Copy()
        {
            return new AnalogChannelFunction(this.Number, this.Name, this.FullName, this.Type, this.GroupIndex)
            {
                IsHex = this.IsHex,
                Scale = this.Scale,
                RotUnit = this.RotUnit,
                LinUnit = this.LinUnit
            };
        }
    }
}
