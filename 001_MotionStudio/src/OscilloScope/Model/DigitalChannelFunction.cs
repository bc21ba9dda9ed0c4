namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// A bit a digital channel can sample. Number 0 samples nothing.
    /// </summary>
    public class DigitalChannelFunction
    {
        public DigitalChannelFunction(ushort number, string name)
        {
            this.Number = number;
            this.Name = name;
        }

        public ushort Number { get; set; }

        public string Name { get; set; }
    }
}
