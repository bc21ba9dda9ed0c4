/*
 * Holds the trigger settings of the oscilloscope view: the primary and secondary source lists, the
 * trigger modes, the threshold and the position. The primary list holds enabled axes plus an
 * optional channel-trigger entry. The secondary list switches between the supplied default
 * conditions and one entry per analog and digital channel of the parent. Which one shows depends
 * on whether the primary selection is the shared ChannelTriggerSource. Each change that gets past
 * its guards sets parent.IsSampleConditionChanged, and setters with a handler run it before
 * raising PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MotionStudio.OscilloScope;
using MotionStudio.Resource;

namespace MotionStudio.OscilloScope.Model
{
    public class TriggerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves parent and all collections and selections null.
        /// </summary>
        public TriggerViewModel()
        {
        }

        /// <summary>
        /// axisCount is not checked, so zero or less adds no axis entries. Selections are made
        /// last, after every list exists, because the primary-source handler reads TriggerSources1
        /// and the channel lists.
        /// </summary>
        public TriggerViewModel(MainViewModel parent, int axisCount, IEnumerable<TriggerSource> triggerSources, IEnumerable<TriggerMode> triggerModes, bool supportChannelTrigger, bool supportPositionTrigger)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
            if (triggerSources == null)
            {
                throw new ArgumentNullException("triggerSources");
            }
            if (triggerModes == null)
            {
                throw new ArgumentNullException("triggerModes");
            }

            this.parent = parent;
            this.triggerSources = triggerSources;
            IsPositionValid = supportPositionTrigger;
            TriggerSources0 = new ObservableCollection<TriggerSource>();
            // The supplied sources are copied into a new collection once; later changes to the
            // enumerable do not show here.
            DefaultTriggerConditions = new ObservableCollection<TriggerSource>(triggerSources);
            ChannelTriggerConditions = new ObservableCollection<TriggerSource>();
            // Analog channels keep their index as Value, and the name is the resource text
            // directly followed by the index.
            foreach (var ch in parent.AnalogChannels)
            {
                ChannelTriggerConditions.Add(new TriggerSource(ch.Index, string.Format("{0}{1}", StringResource.AnalogChannelText, ch.Index)));
            }
            foreach (var ch in parent.DigitalChannels)
            {
                // Digital channels get index plus 512 as Value, so digital channel 3 becomes 515
                // while its name still shows 3.
                ChannelTriggerConditions.Add(new TriggerSource(ch.Index + 512, string.Format("{0}{1}", StringResource.DigitalChannelText, ch.Index)));
            }
            // The default list is shown first; the primary-source handler replaces it only if the
            // first primary entry is the channel trigger.
            TriggerSources1 = DefaultTriggerConditions;
            TriggerModes = new ObservableCollection<TriggerMode>(triggerModes);
            // TriggerThreshold's field is already 0, so this setter returns without running its
            // handler. Position's field starts at 0, so setting 20 runs OnPositionChanged and
            // flags the parent during construction.
            TriggerThreshold = 0;
            Position = 20;
            // Axis entries are numbered from 1. With axisCount 4 and axis index 1 disabled, the
            // values are 1, 3 and 4.
            for (var i = 0; i < axisCount; i++)
            {
                if (parent.Info.IsAxisEnable(i))
                {
                    TriggerSources0.Add(new TriggerSource(i + 1, string.Format("{0} {1}", StringResource.AxisText, i + 1)));
                }
            }
            if (supportChannelTrigger)
            {
                // The shared static instance itself is added, so this entry and the handler's
                // Value comparison refer to the same object.
                TriggerSources0.Add(ChannelTriggerSource);
            }
            // With no entries the selection stays null, and OnSelectedTriggerSource1Changed then
            // skips flagging the parent.
            if (TriggerSources0.Count > 0)
            {
                SelectedTriggerSource0 = TriggerSources0.FirstOrDefault();
            }
            // Runs after the primary selection, whose handler may already have picked this list's
            // first entry; in that case the setter sees no change.
            if (TriggerSources1.Count > 0)
            {
                SelectedTriggerSource1 = TriggerSources1.FirstOrDefault();
            }
            if (TriggerModes.Count > 0)
            {
                SelectedTriggerMode = TriggerModes[0];
            }
            TriggerSourceText = StringResource.TriggerSourceText;
            TriggerModeText = StringResource.TriggerModeText;
            TriggerThresholdText = StringResource.TriggerThresholdText;
            TriggerPositionText = StringResource.TriggerPositionText;
            // ChannelTriggerSource is static, so this renames the one instance shared by every
            // TriggerViewModel and by the entry added to TriggerSources0 above.
            ChannelTriggerSource.Name = StringResource.ChannelTriggerText;
        }

        public ObservableCollection<TriggerSource> TriggerSources0
        {
            get
            {
                return triggerSources0;
            }
            set
            {
                if (object.Equals(TriggerSources0, value))
                {
                    return;
                }
                triggerSources0 = value;
                OnPropertyChanged(ObservableHelper.TriggerSources0);
            }
        }

        public ObservableCollection<TriggerSource> TriggerSources1
        {
            get
            {
                return triggerSources1;
            }
            set
            {
                if (object.Equals(TriggerSources1, value))
                {
                    return;
                }
                triggerSources1 = value;
                OnPropertyChanged(ObservableHelper.TriggerSources1);
            }
        }

        public ObservableCollection<TriggerMode> TriggerModes
        {
            get
            {
                return triggerModes;
            }
            set
            {
                if (object.Equals(TriggerModes, value))
                {
                    return;
                }
                triggerModes = value;
                OnPropertyChanged(ObservableHelper.TriggerModes);
            }
        }

        public int TriggerThreshold
        {
            get
            {
                return triggerThreshold;
            }
            set
            {
                if (triggerThreshold == value)
                {
                    return;
                }
                triggerThreshold = value;
                OnTriggerThresholdChanged();
                OnPropertyChanged(ObservableHelper.TriggerThreshold);
            }
        }

        public ObservableCollection<TriggerSource> DefaultTriggerConditions
        {
            get
            {
                return defaultTriggerConditions;
            }
            set
            {
                if (object.Equals(DefaultTriggerConditions, value))
                {
                    return;
                }
                defaultTriggerConditions = value;
                OnPropertyChanged(ObservableHelper.DefaultTriggerConditions);
            }
        }

        public ObservableCollection<TriggerSource> ChannelTriggerConditions
        {
            get
            {
                return channelTriggerConditions;
            }
            set
            {
                if (object.Equals(ChannelTriggerConditions, value))
                {
                    return;
                }
                channelTriggerConditions = value;
                OnPropertyChanged(ObservableHelper.ChannelTriggerConditions);
            }
        }

        /// <summary>
        /// TriggerSource does not override Equals, so this compares references: a different
        /// instance with the same Value still counts as a change and runs the handler.
        /// </summary>
        public TriggerSource SelectedTriggerSource0
        {
            get
            {
                return selectedTriggerSource0;
            }
            set
            {
                if (object.Equals(selectedTriggerSource0, value))
                {
                    return;
                }
                selectedTriggerSource0 = value;
                OnSelectedTriggerSource0Changed();
                OnPropertyChanged(ObservableHelper.SelectedTriggerSource0);
            }
        }

        public TriggerSource SelectedTriggerSource1
        {
            get
            {
                return selectedTriggerSource1;
            }
            set
            {
                if (object.Equals(selectedTriggerSource1, value))
                {
                    return;
                }
                selectedTriggerSource1 = value;
                OnSelectedTriggerSource1Changed();
                OnPropertyChanged(ObservableHelper.SelectedTriggerSource1);
            }
        }

        public TriggerMode SelectedTriggerMode
        {
            get
            {
                return selectedTriggerMode;
            }
            set
            {
                if (object.Equals(selectedTriggerMode, value))
                {
                    return;
                }
                selectedTriggerMode = value;
                OnSelectedTriggerModeChanged();
                OnPropertyChanged(ObservableHelper.SelectedTriggerMode);
            }
        }

        /// <summary>
        /// ushort keeps the position within 0..65535; the constructor starts it at 20.
        /// </summary>
        public ushort Position
        {
            get
            {
                return position;
            }
            set
            {
                if (position == value)
                {
                    return;
                }
                position = value;
                OnPositionChanged();
                OnPropertyChanged(ObservableHelper.Position);
            }
        }

        /// <summary>
        /// Set from supportPositionTrigger in the constructor; nothing in this class changes it
        /// afterwards.
        /// </summary>
        public bool IsPositionValid
        {
            get
            {
                return isPositionValid;
            }
            set
            {
                if (isPositionValid == value)
                {
                    return;
                }
                isPositionValid = value;
                OnPropertyChanged(ObservableHelper.IsPositionValid);
            }
        }

        public string TriggerSourceText
        {
            get
            {
                return triggerSourceText;
            }
            set
            {
                if (string.Equals(triggerSourceText, value, StringComparison.Ordinal))
                {
                    return;
                }
                triggerSourceText = value;
                OnPropertyChanged(ObservableHelper.TriggerSourceText);
            }
        }

        public string TriggerModeText
        {
            get
            {
                return triggerModeText;
            }
            set
            {
                if (string.Equals(triggerModeText, value, StringComparison.Ordinal))
                {
                    return;
                }
                triggerModeText = value;
                OnPropertyChanged(ObservableHelper.TriggerModeText);
            }
        }

        public string TriggerThresholdText
        {
            get
            {
                return triggerThresholdText;
            }
            set
            {
                if (string.Equals(triggerThresholdText, value, StringComparison.Ordinal))
                {
                    return;
                }
                triggerThresholdText = value;
                OnPropertyChanged(ObservableHelper.TriggerThresholdText);
            }
        }

        public string TriggerPositionText
        {
            get
            {
                return triggerPositionText;
            }
            set
            {
                if (string.Equals(triggerPositionText, value, StringComparison.Ordinal))
                {
                    return;
                }
                triggerPositionText = value;
                OnPropertyChanged(ObservableHelper.TriggerPositionText);
            }
        }

        /// <summary>
        /// Choosing the channel trigger, matched by Value 256 rather than by reference, shows the
        /// channel list. Leaving it, or making the first choice, shows the defaults, while moving
        /// between axes keeps the current list and secondary selection. Example: Axis 1 to Axis 2
        /// keeps both; Axis 2 to channel trigger selects the first channel; back to Axis 1 selects
        /// the first default.
        /// </summary>
        private void OnSelectedTriggerSource0Changed()
        {
            // In read-only mode nothing is switched, flagged or remembered, so
            // _lastSelectedTriggerSource0 keeps its earlier value.
            if (parent == null || parent.IsReadOnly)
            {
                return;
            }
            
            if (SelectedTriggerSource0 == null)
            {
                return;
            }
            
            if (SelectedTriggerSource0.Value == ChannelTriggerSource.Value)
            {
                // The list setter raises PropertyChanged only when the collection instance
                // changes, but the first entry is selected either way.
                TriggerSources1 = ChannelTriggerConditions;
                if (TriggerSources1.Count > 0)
                {
                    SelectedTriggerSource1 = TriggerSources1[0];
                }
            }
            else if (_lastSelectedTriggerSource0 == null || _lastSelectedTriggerSource0.Value == ChannelTriggerSource.Value)
            {
                TriggerSources1 = DefaultTriggerConditions;
                if (TriggerSources1.Count > 0)
                {
                    SelectedTriggerSource1 = TriggerSources1[0];
                }
            }
            // Recorded only after the guards pass. The next call checks it to tell whether it is
            // leaving the channel trigger.
            _lastSelectedTriggerSource0 = SelectedTriggerSource0;
            parent.IsSampleConditionChanged = true;
        }

        private void OnTriggerThresholdChanged()
        {
            parent.IsSampleConditionChanged = true;
        }

        /// <summary>
        /// Unlike the primary handler, this does not check IsReadOnly. It skips flagging only when
        /// no primary source is chosen, as when TriggerSources0 is empty.
        /// </summary>
        private void OnSelectedTriggerSource1Changed()
        {
            if (parent == null)
            {
                return;
            }
            if (SelectedTriggerSource0 == null)
            {
                return;
            }
            parent.IsSampleConditionChanged = true;
        }

        private void OnSelectedTriggerModeChanged()
        {
            parent.IsSampleConditionChanged = true;
        }

        private void OnPositionChanged()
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
        /// Recognized by its Value of 256 in OnSelectedTriggerSource0Changed. The reference is
        /// readonly, but Name is mutable and each constructor replaces it with a resource string.
        /// </summary>
        public static readonly TriggerSource ChannelTriggerSource = new TriggerSource(256, "通道触发");

        /// <summary>
        /// The field: target marks the compiler-generated delegate field, so subscribers are left
        /// out if the object is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Non-null after the checked constructor. OnSelectedTriggerSource0Changed and
        /// OnSelectedTriggerSource1Changed test it, while the other handlers use it directly.
        /// </summary>
        private readonly MainViewModel parent;

        /// <summary>
        /// Holds the enumerable passed to the constructor; DefaultTriggerConditions is a separate
        /// copy of it.
        /// </summary>
        private readonly IEnumerable<TriggerSource> triggerSources;

        private ObservableCollection<TriggerSource> triggerSources0;

        private ObservableCollection<TriggerSource> triggerSources1;

        private ObservableCollection<TriggerMode> triggerModes;

        private int triggerThreshold;

        /// <summary>
        /// Copy of the supplied sources, shown in TriggerSources1 while an axis is the primary
        /// source.
        /// </summary>
        private ObservableCollection<TriggerSource> defaultTriggerConditions;

        /// <summary>
        /// One entry per analog channel, then per digital channel, of the parent, built once in the
        /// constructor.
        /// </summary>
        private ObservableCollection<TriggerSource> channelTriggerConditions;

        private TriggerSource selectedTriggerSource0;

        private TriggerSource _lastSelectedTriggerSource0;

        private TriggerSource selectedTriggerSource1;

        private TriggerMode selectedTriggerMode;

        private ushort position;

        private bool isPositionValid;

        private string triggerSourceText;

        private string triggerModeText;

        private string triggerThresholdText;

        private string triggerPositionText;
    }
}
