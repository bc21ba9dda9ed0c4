/*
 * Holds one row of analog statistics (index, axis, name, max, min, mean, unit and paired values
 * with their differences) as settable properties for data binding, plus a WPF brush for display.
 */
using System.ComponentModel;
using PropertyChanged;

namespace MotionStudio.OscilloScope.Model
{
	public class AnalogStatisticsViewModel : INotifyPropertyChanged
	{
		public int Index { get; set; }
		public int Axis { get; set; }
		public string Name { get; set; }
		public double T1 { get; set; }
		public double T2 { get; set; }
		public double TDiff { get; set; }
		public double Max { get; set; }
		public double Min { get; set; }
		public double Mean { get; set; }
		public double ValidValue { get; set; }
		public double V1 { get; set; }
		public double V2 { get; set; }
		public double VDifference { get; set; }
		public string Unit { get; set; }

		public System.Windows.Media.Brush Brush { get; set; }

		/// <summary>
		/// None of these setters raise this event themselves; change notification relies on the
		/// PropertyChanged weaving library imported above.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
