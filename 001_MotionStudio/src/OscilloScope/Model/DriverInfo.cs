using System;
using System.Collections.Generic;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// Description of the connected drive, filled by the host program or read from a scope file.
    /// </summary>
    public class DriverInfo
    {
        public string DriverName { get; set; }

        public DateTime Time { get; set; }

        public string MainVersion { get; set; }

        public int FirmwareVersion { get; set; }

        public int HardwareVersion { get; set; }

        public int CoprocessorVersion { get; set; }

        public int CpldFpgaVersion { get; set; }

        public string SerialPort { get; set; }

        public int DriverSeries { get; set; }

        public int BusType { get; set; }

        public int DriverCode { get; set; }

        public int AxisCount { get; set; }

        public int SupportAnalogChannelCount { get; set; }

        public int SupportDigitalChannelCount { get; set; }

        /// <summary>
        /// Base sampling period in µs; sample intervals are sent as multiples of it.
        /// </summary>
        public double SingleSamplingRate { get; set; }

        public int MaxFrameLength { get; set; }

        public bool SupportContinueSample { get; set; }

        public bool SupportChannelTrigger { get; set; }

        public bool SupportPositionTrigger { get; set; }

        public List<TriggerSource> TriggerSources { get; set; } = new List<TriggerSource>();

        public List<TriggerMode> TriggerModes { get; set; } = new List<TriggerMode>();

        public List<AnalogChannelFunction> AnalogChannelFuntions { get; set; } = new List<AnalogChannelFunction>();

        public List<DigitalChannelFunction> DigitalChannelFuntions { get; set; } = new List<DigitalChannelFunction>();

        /// <summary>
        /// Pairs of group index and 0-based axis.
        /// </summary>
        public List<Tuple<int, int>> AxisGroups { get; set; } = new List<Tuple<int, int>>();

        /// <summary>
        /// Whether the 0-based axis exists on this drive.
        /// </summary>
        public bool IsAxisEnable(int axis)
        {
            return axis < this.AxisCount;
        }
    }
}
