/*
 * Bindable record for one digital channel's statistics: an index, a name and two values T1 and T2,
 * where each setter skips a value equal to the current one and otherwise stores it and raises
 * PropertyChanged with the property's name.
 */
using System;
using System.ComponentModel;

namespace MotionStudio.Blackbox.ViewModel
{
    public class DigitalStatisticsViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        private int m_index;

        private string m_name;

        private double m_t1;

        private double m_t2;

        #endregion

        #region Events

        /// <summary>
        /// NonSerialized on the event's backing field keeps handlers out of any serialized form of
        /// the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public int Index
        {
            get => this.m_index;
            set
            {
                if (this.m_index == value)
                {
                    return;
                }

                this.m_index = value;
                this.OnPropertyChanged(nameof(this.Index));
            }
        }

        public string Name
        {
            get => this.m_name;
            set
            {
                // Ordinal comparison: names differing only in case count as different and notify,
                // while null over null does nothing.
                if (string.Equals(this.m_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.m_name = value;
                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        public double T1
        {
            get => this.m_t1;
            set
            {
                // Exact double comparison; assigning NaN always passes this guard and notifies
                // again.
                if (this.m_t1 == value)
                {
                    return;
                }

                this.m_t1 = value;
                this.OnPropertyChanged(nameof(this.T1));
            }
        }

        public double T2
        {
            get => this.m_t2;
            set
            {
                if (this.m_t2 == value)
                {
                    return;
                }

                this.m_t2 = value;
                this.OnPropertyChanged(nameof(this.T2));
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// With no subscribers nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
