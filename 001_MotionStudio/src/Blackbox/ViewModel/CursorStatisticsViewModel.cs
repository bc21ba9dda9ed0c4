/*
 * Holds the cursor state of a chart control for data binding: two time cursors (T1, T2), two value
 * cursors (V1, V2), their brushes, the axis limits, two visibility flags, and collections of
 * per-channel analog and digital statistics. The constructor reads the cursor values and brushes
 * from the chart. The setters of positions, brushes and visibility flags write each change back to
 * that same chart, then raise PropertyChanged. Limits, the dependent interval and frequency, and
 * the two collections only raise PropertyChanged and never call the chart. Every setter ignores a
 * value equal to the current one, so reassigning it causes neither a chart call nor a
 * notification.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace MotionStudio.Blackbox.ViewModel
{
    public class CursorStatisticsViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Starts at 0, so the constructor's copy from the chart reaches the setter's callback only
        /// when the chart reports a non-zero position.
        /// </summary>
        private double m_t1Position;

        private double m_t2Position;

        private double m_tMaximum;

        private double m_tMinimum;

        private double m_v1Position;

        private double m_v2Position;

        private double m_vMaximum;

        private double m_vMinimum;

        /// <summary>
        /// Brushes start null, so the constructor's assignments are written back to the chart
        /// unless the chart itself returns null.
        /// </summary>
        private Brush m_t1Brush;

        private Brush m_t2Brush;

        private Brush m_v1Brush;

        private Brush m_v2Brush;

        /// <summary>
        /// Both flags start false, the same value the constructor assigns.
        /// </summary>
        private bool m_isVeritalEnable;

        private bool m_isHorizontalEnable;

        /// <summary>
        /// Nothing in this class sets these two; they are stored and announced for whatever assigns
        /// them.
        /// </summary>
        private double m_dependentInterval;

        private double m_dependentFrequence;

        /// <summary>
        /// Element types come from the OscilloScope.Model namespace, not from this one.
        /// </summary>
        private ObservableCollection<OscilloScope.Model.AnalogStatisticsViewModel> m_analogData;

        private ObservableCollection<OscilloScope.Model.DigitalStatisticsViewModel> m_digitalData;

        #endregion

        #region Constructor
        /// <summary>
        /// A null chart throws ArgumentNullException before any state is set.
        /// </summary>
        public CursorStatisticsViewModel(Controls.Chart.ChartControl chart)
        {
            if (chart == null)
            {
                throw new ArgumentNullException(nameof(chart));
            }
            // Chart must be assigned before the setters below run, because each setter forwards
            // through Chart?.; with Chart still null those calls would be silently skipped.
            this.Chart = chart;

            // Each assignment goes through the public setter, so a non-null brush read from the
            // chart is immediately passed back through SetT1Brush and its siblings.
            this.T1Brush = chart.GetT1Brush();
            this.T2Brush = chart.GetT2Brush();
            this.V1Brush = chart.GetV1Brush();
            this.V2Brush = chart.GetV2Brush();
            // Limits only raise PropertyChanged and are never sent back to the chart.
            this.TMaximum = chart.GetTMax();
            this.TMinimum = chart.GetTMin();
            this.VMaximum = chart.GetVMax();
            this.VMinimum = chart.GetVMin();
            // Example: if GetT1 returns 2.5, the field changes from 0, so SetT1(2.5, true) is
            // called on the chart and PropertyChanged fires; if it returns 0, the guard returns
            // early and nothing is sent.
            this.T1Position = chart.GetT1();
            this.T2Position = chart.GetT2();
            this.V1Position = chart.GetV1();
            this.V2Position = chart.GetV2();
            // The fields already hold false, so these guards return early: no visibility call
            // reaches the chart and no event is raised.
            this.IsVeritalEnable = false;
            this.IsHorizontalEnable = false;

            // Both collections start empty; callers fill them or replace them through the setters.
            this.AnalogData = new ObservableCollection<OscilloScope.Model.AnalogStatisticsViewModel>();
            this.DigitalData = new ObservableCollection<OscilloScope.Model.DigitalStatisticsViewModel>();
        }
        #endregion

        #region Events

        /// <summary>
        /// The field: target applies NonSerialized to the compiler-generated delegate field,
        /// keeping subscribers out of any serialized form of this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public double T1Position
        {
            get => this.m_t1Position;
            set
            {
                // Exact double comparison; NaN never equals itself, so assigning NaN always passes
                // this guard and repeats the chart call and the notification.
                if (this.m_t1Position == value)
                {
                    return;
                }

                this.m_t1Position = value;
                // The chart is updated before listeners are notified, so a PropertyChanged handler
                // that queries the chart already sees the new position.
                this.OnT1PositionChanged();
                this.OnPropertyChanged(nameof(this.T1Position));
            }
        }

        public double T2Position
        {
            get => this.m_t2Position;
            set
            {
                if (this.m_t2Position == value)
                {
                    return;
                }

                this.m_t2Position = value;
                this.OnT2PositionChanged();
                this.OnPropertyChanged(nameof(this.T2Position));
            }
        }

        /// <summary>
        /// Limits have no chart callback; changing them here does not move or rescale anything on
        /// the chart.
        /// </summary>
        public double TMaximum
        {
            get => this.m_tMaximum;
            set
            {
                if (this.m_tMaximum == value)
                {
                    return;
                }

                this.m_tMaximum = value;
                this.OnPropertyChanged(nameof(this.TMaximum));
            }
        }

        public double TMinimum
        {
            get => this.m_tMinimum;
            set
            {
                if (this.m_tMinimum == value)
                {
                    return;
                }

                this.m_tMinimum = value;
                this.OnPropertyChanged(nameof(this.TMinimum));
            }
        }

        public double V1Position
        {
            get => this.m_v1Position;
            set
            {
                if (this.m_v1Position == value)
                {
                    return;
                }

                this.m_v1Position = value;
                this.OnV1PositionChanged();
                this.OnPropertyChanged(nameof(this.V1Position));
            }
        }

        public double V2Position
        {
            get => this.m_v2Position;
            set
            {
                if (this.m_v2Position == value)
                {
                    return;
                }

                this.m_v2Position = value;
                this.OnV2PositoinChanged();
                this.OnPropertyChanged(nameof(this.V2Position));
            }
        }

        public double VMaximum
        {
            get => this.m_vMaximum;
            set
            {
                if (this.m_vMaximum == value)
                {
                    return;
                }

                this.m_vMaximum = value;
                this.OnPropertyChanged(nameof(this.VMaximum));
            }
        }

        public double VMinimum
        {
            get => this.m_vMinimum;
            set
            {
                if (this.m_vMinimum == value)
                {
                    return;
                }

                this.m_vMinimum = value;
                this.OnPropertyChanged(nameof(this.VMinimum));
            }
        }

        public Brush T1Brush
        {
            get => this.m_t1Brush;
            set
            {
                // Static object.Equals treats two nulls as equal, so setting null over null does
                // nothing; otherwise it uses the brush's own Equals.
                if (Equals(this.m_t1Brush, value))
                {
                    return;
                }

                this.m_t1Brush = value;
                this.OnT1BrushChanged();
                this.OnPropertyChanged(nameof(this.T1Brush));
            }
        }

        public Brush T2Brush
        {
            get => this.m_t2Brush;
            set
            {
                if (Equals(this.m_t2Brush, value))
                {
                    return;
                }

                this.m_t2Brush = value;
                this.OnT2BrushChanged();
                this.OnPropertyChanged(nameof(this.T2Brush));
            }
        }

        public Brush V1Brush
        {
            get => this.m_v1Brush;
            set
            {
                if (Equals(this.m_v1Brush, value))
                {
                    return;
                }

                this.m_v1Brush = value;
                this.OnV1BrushChanged();
                this.OnPropertyChanged(nameof(this.V1Brush));
            }
        }

        public Brush V2Brush
        {
            get => this.m_v2Brush;
            set
            {
                if (Equals(this.m_v2Brush, value))
                {
                    return;
                }

                this.m_v2Brush = value;
                this.OnV2BrushChanged();
                this.OnPropertyChanged(nameof(this.V2Brush));
            }
        }

        /// <summary>
        /// Forwarded to the chart's SetValueCursorVisiable after the field changes.
        /// </summary>
        public bool IsVeritalEnable
        {
            get => this.m_isVeritalEnable;
            set
            {
                if (this.m_isVeritalEnable == value)
                {
                    return;
                }

                this.m_isVeritalEnable = value;
                this.OnIsVerticalEnableChanged();
                this.OnPropertyChanged(nameof(this.IsVeritalEnable));
            }
        }

        /// <summary>
        /// Forwarded to the chart's SetTimeCursorVisiable after the field changes.
        /// </summary>
        public bool IsHorizontalEnable
        {
            get => this.m_isHorizontalEnable;
            set
            {
                if (this.m_isHorizontalEnable == value)
                {
                    return;
                }

                this.m_isHorizontalEnable = value;
                this.OnIsHorizontalEnableChanged();
                this.OnPropertyChanged(nameof(this.IsHorizontalEnable));
            }
        }

        /// <summary>
        /// Stored and announced only; no chart call.
        /// </summary>
        public double DependentInterval
        {
            get => this.m_dependentInterval;
            set
            {
                if (this.m_dependentInterval == value)
                {
                    return;
                }

                this.m_dependentInterval = value;
                this.OnPropertyChanged(nameof(this.DependentInterval));
            }
        }

        public double DependentFrequence
        {
            get => this.m_dependentFrequence;
            set
            {
                if (this.m_dependentFrequence == value)
                {
                    return;
                }

                this.m_dependentFrequence = value;
                this.OnPropertyChanged(nameof(this.DependentFrequence));
            }
        }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged for this property; adds and
        /// removes inside it are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<OscilloScope.Model.AnalogStatisticsViewModel> AnalogData
        {
            get => this.m_analogData;
            set
            {
                // Compares through the getter, which returns the same field, so assigning the
                // current instance again does nothing.
                if (Equals(this.AnalogData, value))
                {
                    return;
                }

                this.m_analogData = value;
                this.OnPropertyChanged(nameof(this.AnalogData));
            }
        }

        public ObservableCollection<OscilloScope.Model.DigitalStatisticsViewModel> DigitalData
        {
            get => this.m_digitalData;
            set
            {
                if (Equals(this.DigitalData, value))
                {
                    return;
                }

                this.m_digitalData = value;
                this.OnPropertyChanged(nameof(this.DigitalData));
            }
        }

        /// <summary>
        /// Assigned once in the constructor, which rejects null, and read-only afterwards.
        /// </summary>
        public Controls.Chart.ChartControl Chart { get; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// With no subscribers the null-conditional call does nothing; the delegate is read once,
        /// so an unsubscribe between the check and the call cannot cause a null dereference.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each helper runs after the field is updated, so the property it reads already holds the
        /// new value; every cursor position is sent with the second argument true.
        /// </summary>
        private void OnT1PositionChanged() => this.Chart?.SetT1(this.T1Position, true);

        private void OnT2PositionChanged() => this.Chart?.SetT2(this.T2Position, true);

        private void OnV1PositionChanged() => this.Chart?.SetV1(this.V1Position, true);

        private void OnV2PositoinChanged() => this.Chart?.SetV2(this.V2Position, true);

        /// <summary>
        /// Brush changes are sent on their own, without re-sending the cursor position.
        /// </summary>
        private void OnT1BrushChanged() => this.Chart?.SetT1Brush(this.T1Brush);

        private void OnT2BrushChanged() => this.Chart?.SetT2Brush(this.T2Brush);

        private void OnV1BrushChanged() => this.Chart?.SetV1Brush(this.V1Brush);

        private void OnV2BrushChanged() => this.Chart?.SetV2Brush(this.V2Brush);

        private void OnIsVerticalEnableChanged() => this.Chart?.SetValueCursorVisiable(this.IsVeritalEnable);

        private void OnIsHorizontalEnableChanged() => this.Chart?.SetTimeCursorVisiable(this.IsHorizontalEnable);

        #endregion
    }
}
