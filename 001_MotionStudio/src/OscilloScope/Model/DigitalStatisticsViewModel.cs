using System;
using System.ComponentModel;
using System.Windows.Media;
namespace MotionStudio.OscilloScope.Model
{
    public class DigitalStatisticsViewModel : INotifyPropertyChanged
    {
        int _index;
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Index"));
            }
        }
        int _axis;
        public int Axis
        {
            get
            {
                return _axis;
            }
            set
            {
                if (_axis == value) return;
                _axis = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Axis"));
            }
        }
        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }
        double _t1;
        public double T1
        {
            get
            {
                return _t1;
            }
            set
            {
                if (_t1 == value) return;
                _t1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("T1"));
            }
        }
        double _t2;
        public double T2
        {
            get
            {
                return _t2;
            }
            set
            {
                if (_t2 == value) return;
                _t2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("T2"));
            }
        }
        Brush _brush;
        public Brush Brush
        {
            get
            {
                return _brush;
            }
            set
            {
                if (Equals(_brush, value)) return;
                _brush = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Brush"));
            }
        }
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
