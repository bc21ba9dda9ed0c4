namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// An axis offered in the channel and trigger setup.
    /// </summary>
    public class AxisViewModel
    {
        public AxisViewModel(int axis, string color, bool canSelectAll)
        {
            this.Axis = axis;
            this.Color = color;
            this.CanSelectAll = canSelectAll;
        }

        /// <summary>
        /// 1-based axis number.
        /// </summary>
        public int Axis { get; }

        public string Color { get; }

        /// <summary>
        /// Whether choosing this axis on one digital channel moves the others to it too.
        /// </summary>
        public bool CanSelectAll { get; }
    }
}
