/*
 * Holds one oscilloscope sampling configuration (identity, sample rate, trigger settings, and
 * analog and digital channel lists) for data binding. The constructor creates both channel
 * collections and subscribes to their changes. As channels are added or removed, a property-change
 * handler is attached to or detached from each one, so that any later edit to a channel sets
 * IsModified.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using PropertyChanged;

namespace MotionStudio.OscilloScope.Model
{
    public class SampleConfigViewModel : INotifyPropertyChanged
    {
        public SampleConfigViewModel()
        {
            //采样通道初始化
            AnalogChannels = new ObservableCollection<AnalogChannelConfigViewModel>();
            DigitalChannels = new ObservableCollection<DigitalChannelConfigViewModel>();

            AnalogChannels.CollectionChanged += OnChannelCollectionChanged;
            DigitalChannels.CollectionChanged += OnChannelCollectionChanged;
        }

        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are not serialized along
        /// with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public Guid Id { get; set; }

        public int DriverSeries { get; set; }

        public int BusType { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Remark { get; set; }

        public int SampleMode { get; set; }

        /// <summary>
        /// Starts at -1, which lies below any zero-based index.
        /// </summary>
        public int SampleRateIndex { get; set; } = -1;

        public TriggerSource TriggerSource { get; set; }

        public TriggerSource TriggerCondition { get; set; }

        public TriggerMode TriggerMode { get; set; }

        public int TriggerThreshold { get; set; }

        public int TriggerPosition { get; set; }

        public bool IsTriggerEnable { get; set; }

        public bool IsTriggerPositionEnable { get; set; }

        public ObservableCollection<AnalogChannelConfigViewModel> AnalogChannels { get; set; }

        public ObservableCollection<DigitalChannelConfigViewModel> DigitalChannels { get; set; }

        public bool IsSelected { get; set; }

        public TriggerSource LastTriggerSource { get; set; }

        /// <summary>
        /// DoNotNotify keeps the PropertyChanged weaver from raising change events for these two
        /// bookkeeping flags.
        /// </summary>
        [DoNotNotify]
        public bool IsNew { get; set; }

        [DoNotNotify]
        public bool IsModified { get; set; }

        #endregion

        #region Private Method

        private void OnChannelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The foreach casts each new item to ChannelConfigViewModel, so an item of any
                    // other type throws InvalidCastException.
                    foreach (ChannelConfigViewModel channel in e.NewItems)
                    {
                        // PropertyChangedEventManager subscribes weakly, and string.Empty means
                        // the handler fires for every property name.
                        PropertyChangedEventManager.AddHandler(channel as INotifyPropertyChanged, OnChannelChanged, string.Empty);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ChannelConfigViewModel channel in e.OldItems)
                    {
                        PropertyChangedEventManager.RemoveHandler(channel as INotifyPropertyChanged, OnChannelChanged, string.Empty);
                    }
                    break;
            }
        }

        /// <summary>
        /// Any property change on any tracked channel marks the whole configuration as modified.
        /// Nothing in this class clears the flag again.
        /// </summary>
        private void OnChannelChanged(object sender, PropertyChangedEventArgs e)
        {
            IsModified = true;
        }
        #endregion
    }
}
