using MotionStudio.OscilloScope.Model;
using System.Collections.Generic;

namespace MotionStudio.OscilloScope.DataBase
{
    /// <summary>
    /// Contents of a scope file: the drive, the sample configuration and one capture.
    /// </summary>
    public class DbModel
    {
        public DriverInfo DriverInfo { get; set; }

        public SampleConfig SampleConfig { get; set; }

        /// <summary>
        /// Points of each analog channel, keyed by the channel's 1-based index.
        /// </summary>
        public Dictionary<int, List<int>> AnalogDatas { get; set; } = new Dictionary<int, List<int>>();

        /// <summary>
        /// Bits of each digital channel, keyed by the channel's 1-based index.
        /// </summary>
        public Dictionary<int, List<int>> DigitalDatas { get; set; } = new Dictionary<int, List<int>>();
    }
}
