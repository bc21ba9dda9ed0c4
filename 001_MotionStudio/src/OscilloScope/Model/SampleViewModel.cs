/*
 * Holds the sampling settings of the oscilloscope view: the offered sample modes, the intervals
 * for the chosen mode, the chosen interval and the continuous flag. Choosing a mode rebuilds
 * SampleRatings in place and picks a default interval. That interval flows through
 * SelectedSampleRating to the parent's time ranges. When the scope service is ready and the parent
 * is writable, it also goes to the service. Handlers report back by setting
 * parent.IsSampleConditionChanged, and setters that have a handler run it before raising
 * PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MotionStudio.Resource;

namespace MotionStudio.OscilloScope.Model
{
    public class SampleViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every field at its default: parent and both collections stay null and no interval
        /// is chosen.
        /// </summary>
        public SampleViewModel()
        {
        }

        /// <summary>
        /// singleSampleRating scales the single-frame interval list. The continuous multi-frame
        /// mode is offered only when supportContinueSample is true.
        /// </summary>
        public SampleViewModel(MainViewModel parent, bool supportContinueSample, double singleSampleRating)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            // Assigned before any property below is set, because OnSelectedSampleModeChanged and
            // OnSelectedSampleRatingChanged both dereference parent.
            this.parent = parent;
            this.singleSampleRating = singleSampleRating;
            // Created before a mode is selected, because OnSelectedSampleModeChanged clears and
            // refills this same collection rather than replacing it.
            SampleRatings = new ObservableCollection<double>();
            SampleModes = new ObservableCollection<SampleMode>
            {
                SampleMode.SingleFrameWithHighPrecision,
                SampleMode.MultipleFrameWithLowPrecision,
            };
            // The third mode is appended only on request, so SampleModes holds two or three
            // entries.
            if (supportContinueSample)
            {
                SampleModes.Add(SampleMode.MultipleFrameWithHighPrecision);
            }
            // Single-frame is the starting mode. This matches the TriggerSetupVisiable = true and
            // IsContinuousEnable = true set here, which are the values OnSelectedSampleModeChanged
            // gives that mode.
            SelectedSampleMode = SampleMode.SingleFrameWithHighPrecision;
            parent.TriggerSetupVisiable = true;
            // i / 9 is integer division, so the power is 1 for i = 0..8 and 10 for i = 9..17. This
            // gives (1..9) and (10..90) times singleSampleRating / 1000. For example, with 1000
            // the list is 1..9, 10, 20, ..., 90.
            for (var i = 0; i < 18; i++)
            {
                SampleRatings.Add(Math.Pow(10.0f, i / 9) * ((i % 9) + 1) * singleSampleRating / 1000);
            }
            IsContinuousEnable = true;
            SampleModeText = StringResource.SampleModeText;
            SampleIntervalText = StringResource.SampleIntervalText;
            ContinousSampleText = StringResource.ContinuousSampleText;
        }

        /// <summary>
        /// ObservableCollection does not override Equals, so this compares references. Refilling
        /// the same instance raises no PropertyChanged here and relies on the collection's own
        /// change events.
        /// </summary>
        public ObservableCollection<double> SampleRatings
        {
            get
            {
                return sampleRatings;
            }
            set
            {
                if (object.Equals(SampleRatings, value))
                {
                    return;
                }
                sampleRatings = value;
                OnPropertyChanged(ObservableHelper.SampleRatings);
            }
        }

        /// <summary>
        /// Compared exactly as a double. The handler runs before PropertyChanged is raised, so the
        /// parent's time ranges and the service interval are updated before bindings see the new
        /// value.
        /// </summary>
        public double SelectedSampleRating
        {
            get
            {
                return selectedSampleRating;
            }
            set
            {
                if (selectedSampleRating == value)
                {
                    return;
                }
                selectedSampleRating = value;
                OnSelectedSampleRatingChanged();
                OnPropertyChanged(ObservableHelper.SelectedSampleRating);
            }
        }

        public ObservableCollection<SampleMode> SampleModes
        {
            get
            {
                return sampleModes;
            }
            set
            {
                if (object.Equals(SampleModes, value))
                {
                    return;
                }
                sampleModes = value;
                OnPropertyChanged(ObservableHelper.SampleModes);
            }
        }

        /// <summary>
        /// OnSelectedSampleModeChanged rebuilds the interval list and sets a new
        /// SelectedSampleRating before PropertyChanged for the mode is raised.
        /// </summary>
        public SampleMode SelectedSampleMode
        {
            get
            {
                return selectedSampleMode;
            }
            set
            {
                if (selectedSampleMode == value)
                {
                    return;
                }
                selectedSampleMode = value;
                OnSelectedSampleModeChanged();
                OnPropertyChanged(ObservableHelper.SelectedSampleMode);
            }
        }

        /// <summary>
        /// A change only marks the sample condition as changed on the parent; nothing here passes
        /// the flag to the scope service.
        /// </summary>
        public bool Continuous
        {
            get
            {
                return continuous;
            }
            set
            {
                if (continuous == value)
                {
                    return;
                }
                continuous = value;
                OnContinuousChanged();
                OnPropertyChanged(ObservableHelper.Continuous);
            }
        }

        /// <summary>
        /// OnSelectedSampleModeChanged sets this to true only for single-frame mode.
        /// </summary>
        public bool IsContinuousEnable
        {
            get
            {
                return isContinuousEnable;
            }
            set
            {
                if (isContinuousEnable == value)
                {
                    return;
                }
                isContinuousEnable = value;
                OnPropertyChanged(ObservableHelper.IsContinuousEnable);
            }
        }

        public string SampleModeText
        {
            get
            {
                return sampleModeText;
            }
            set
            {
                if (string.Equals(sampleModeText, value, StringComparison.Ordinal))
                {
                    return;
                }
                sampleModeText = value;
                OnPropertyChanged(ObservableHelper.SampleModeText);
            }
        }

        public string SampleIntervalText
        {
            get
            {
                return sampleIntervalText;
            }
            set
            {
                if (string.Equals(sampleIntervalText, value, StringComparison.Ordinal))
                {
                    return;
                }
                sampleIntervalText = value;
                OnPropertyChanged(ObservableHelper.SampleIntervalText);
            }
        }

        public string ContinousSampleText
        {
            get
            {
                return continousSampleText;
            }
            set
            {
                if (string.Equals(continousSampleText, value, StringComparison.Ordinal))
                {
                    return;
                }
                continousSampleText = value;
                OnPropertyChanged(ObservableHelper.ContinousSampleText);
            }
        }

        /// <summary>
        /// Returns the interval list a mode would produce without touching any instance. The values
        /// match what OnSelectedSampleModeChanged puts into SampleRatings, with interval in place
        /// of singleSampleRating. A mode with no case here yields an empty list, whereas
        /// OnSelectedSampleModeChanged sends such a mode to its default branch.
        /// </summary>
        public static IEnumerable<double> GetSampleRatings(SampleMode mode, double interval)
        {
            List<double> list = new List<double>();
            switch (mode)
            {
                case SampleMode.SingleFrameWithHighPrecision:
                    for (var i = 0; i < 18; i++)
                    {
                        list.Add(Math.Pow(10.0f, i / 9) * ((i % 9) + 1) * interval / 1000);
                    }
                    break;
                case SampleMode.MultipleFrameWithLowPrecision:
                    // Thirteen values, from 300 to 1500 in steps of 100.
                    for (var i = 3; i <= 15; i++)
                    {
                        list.Add(i * 100.0f);
                    }
                    break;
                case SampleMode.MultipleFrameWithHighPrecision:
                    // Twenty-three values: 1..9, then 10..90 by tens, then 100..500 by hundreds.
                    for (var i = 1; i < 10; i++)
                    {
                        list.Add(i);
                    }
                    for (var i = 1; i < 10; i++)
                    {
                        list.Add(i * 10.0f);
                    }
                    for (var i = 1; i < 6; i++)
                    {
                        list.Add(i * 100.0f);
                    }
                    break;
            }
            return list;
        }

        /// <summary>
        /// Runs after SelectedSampleMode changes. It swaps the interval list for the new mode and
        /// picks that mode's default interval. It shows the trigger setup and allows continuous
        /// sampling only in single-frame mode, then flags the sample condition as changed.
        /// </summary>
        private void OnSelectedSampleModeChanged()
        {
            // Resetting to 0 first makes the later assignment of the mode's default a real change.
            // OnSelectedSampleRatingChanged therefore runs even when that default equals the old
            // selection, and it also runs once for the 0 itself.
            SelectedSampleRating = 0;
            switch (SelectedSampleMode)
            {
                case SampleMode.SingleFrameWithHighPrecision:
                    SampleRatings.Clear();
                    for (int i = 0; i < 18; i++)
                    {
                        SampleRatings.Add(Math.Pow(10.0f, i / 9) * ((i % 9) + 1) * singleSampleRating / 1000);
                    }
                    // Index 7 is the eighth entry: 8 * singleSampleRating / 1000.
                    SelectedSampleRating = SampleRatings[7];
                    parent.TriggerSetupVisiable = true;
                    break;
                case SampleMode.MultipleFrameWithLowPrecision:
                    SampleRatings.Clear();
                    for (int i = 3; i <= 15; i++)
                    {
                        SampleRatings.Add(i * 100.0f);
                    }
                    // 300 is the first entry of this list.
                    SelectedSampleRating = 300.0f;
                    parent.TriggerSetupVisiable = false;
                    break;
                // Every other mode, including MultipleFrameWithHighPrecision, gets the 23-value
                // list 1..9, 10..90, 100..500, with 1 as its first entry.
                default:
                    SampleRatings.Clear();
                    for (int i = 1; i < 10; i++)
                    {
                        SampleRatings.Add(i);
                    }
                    for (int i = 1; i < 10; i++)
                    {
                        SampleRatings.Add(i * 10.0f);
                    }
                    for (int i = 1; i < 6; i++)
                    {
                        SampleRatings.Add(i * 100.0f);
                    }
                    SelectedSampleRating = 1.0f;
                    parent.TriggerSetupVisiable = false;
                    break;
            }
            // Leaving single-frame disables the continuous option; the Continuous value itself is
            // not touched here.
            IsContinuousEnable = (SelectedSampleMode == SampleMode.SingleFrameWithHighPrecision);
            parent.IsSampleConditionChanged = true;
        }

        /// <summary>
        /// Time ranges are rebuilt for every new interval, even when read-only or when the service
        /// is not ready. The interval is sent to the scope service, and the condition flagged, only
        /// when the service is ready and the parent is writable.
        /// </summary>
        private void OnSelectedSampleRatingChanged()
        {
            parent.InitTimeRanges(SelectedSampleRating);
            if (!parent.ScopeService.IsReady || parent.IsReadOnly)
            {
                return;
            }
            parent.ScopeService.SetSampleInterval(SelectedSampleRating);
            parent.IsSampleConditionChanged = true;
        }

        private void OnContinuousChanged()
        {
            parent.IsSampleConditionChanged = true;
        }

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// The field: target applies NonSerialized to the compiler-generated delegate field, so
        /// subscribers are left out if the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Non-null after the checked constructor; the parameterless constructor leaves it null.
        /// </summary>
        private readonly MainViewModel parent;

        /// <summary>
        /// Scale for the single-frame list, fixed at construction. For example, 500 gives 0.5, 1,
        /// ..., 4.5, then 5, 10, ..., 45.
        /// </summary>
        private readonly double singleSampleRating;

        private ObservableCollection<double> sampleRatings;

        private double selectedSampleRating;

        private ObservableCollection<SampleMode> sampleModes;

        private SampleMode selectedSampleMode;

        private bool continuous;

        private bool isContinuousEnable;

        private string sampleModeText;

        private string sampleIntervalText;

        private string continousSampleText;
    }
}
