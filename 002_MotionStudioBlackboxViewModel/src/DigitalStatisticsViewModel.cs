namespace MotionStudio.Blackbox.ViewModel
{
    using System;

    public class DigitalStatisticsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private int index;

        private string name;

        private Double t1;

        private Double t2;

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				if (index == value)
				{
					return;
				}
				index = value;
				OnPropertyChanged(MemberNames.Index);
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (string.Equals(name, value, StringComparison.Ordinal))
				{
					return;
				}
				name = value;
				OnPropertyChanged(MemberNames.Name);
			}
		}

		public Double T1
		{
			get
			{
				return t1;
			}
			set
			{
				if (t1 == value)
				{
					return;
				}
				t1 = value;
				OnPropertyChanged(MemberNames.T1);
			}
		}

		public Double T2
		{
			get
			{
				return t2;
			}
			set
			{
				if (t2 == value)
				{
					return;
				}
				t2 = value;
				OnPropertyChanged(MemberNames.T2);
			}
		}
		[field: NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, eventArgs);
			}
		}
	}
}
