/*
 * Holds one analog channel's statistics as plain settable properties that callers fill in, with
 * nothing computed or validated here.
 */
using System.ComponentModel;

namespace MotionStudio.Blackbox.ViewModel
{
    public class AnalogStatisticsViewModel : INotifyPropertyChanged
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public double T1 { get; set; }
        public double T2 { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
        public double Mean { get; set; }
        public double ValidValue { get; set; }
        public double V1 { get; set; }
        public double V2 { get; set; }
        /// <summary>
        /// Stored on its own; nothing here derives it from V1 and V2, so callers setting those must
        /// set it too.
        /// </summary>
        public double VDifference { get; set; }
        public string Unit { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
