/*
 * Drives an oscilloscope screen: from driver capabilities the constructor builds axis, analog and
 * digital channel view models, and collection-change handlers register each added channel with the
 * chart control. Selection setters for time range, scale channel, axis, overlap and running state
 * push their effects into the chart or the channels before raising PropertyChanged. Sample
 * configurations sit in two lists kept aligned by position, SampleConfigList and
 * SampleConfigNames. Initialize fills them and selects index 0, which copies that config into the
 * sample, trigger and channel view models; SaveSampleConfigViewModel and UpdateSampleConfig copy
 * the UI back and persist it. InitTimeRanges must run before InitTimeRange or
 * ResetDefaultTimeRange, which read the sixth time-range item.
 */
using MotionStudio.Controls.Chart;
using MotionStudio.Resource;
using MotionStudio.Utility;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// Represents main view model.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        #region private field

        private Controls.Chart.ChartControl _chart;                                             // charting control of this scope
        private OscilloScopeInternal _scopeService;                                             // scope service instance
        private ObservableCollection<TextViewModel> _sampleConfigNames;                         // sample config names
        private ObservableCollection<SampleConfig> _sampleConfigList;                           // sample configure setttings
        /// <summary>
        /// Starts at -1 rather than 0 so that the assignment of 0 in Initialize is a real change
        /// and runs OnSelectedSampleConfigIndexChanged, which loads the first config into the UI.
        /// </summary>
        private int _selectedSampleConfigIndex = -1;
        private SampleViewModel _sampleModel;                                                   // sample Model
        private int _selectAxisIndex;
        private ObservableCollection<AnalogChannelViewModel> _analogChannels;
        private ObservableCollection<DigitalChannelViewModel> _digitalChannels;
        private TriggerViewModel _triggerSetup;
        private ObservableCollection<SampleHistoryViewModel> _sampleHistory;
        private ObservableCollection<ValueNameViewModel<double>> _timeRangeItems;
        private AnalogChannelViewModel _analogChannel;
        private ValueNameViewModel<double> _selectedTimeRangeItem;
        private bool _historyOverlap;
        private bool _isReadOnly;
        private bool _isRunning;
        /// <summary>
        /// Channels start editable; OnIsRunningChanged sets this to the inverse of IsRunning, and
        /// OnCanEditChanged forwards it to every analog and digital channel.
        /// </summary>
        private bool _canEdit = true;
        private bool _isGlobalSelectAxisEnable;
        private bool _isSampleConfigVisible;
        private bool _isParameterEnable;
        private bool _isCSVExportEnable;
        private bool _enableRefreshHistory;
        private DriverInfo _info;
        private double _sampleProgress;
        private bool _progressVisiable;
        private string _progressTips;
        private bool _triggerSetupVisiable;
        private bool _versionVisiable;
        private bool _isSampleConditionChanged;
        private bool _disableAutoAdapt;

        /// <summary>
        /// Assigned only by the full constructor. The parameterless constructor leaves it null, so
        /// Initialize and UpdateSampleConfig need an instance built with a manager.
        /// </summary>
        private readonly SampleConfigManager sampleConfigManager;

        // default colors of axises and channels
        private readonly int[] axisColors = new int[] { 0x000000, 0x0000FF, 0xCC3333, 0xFF0033, 0x663366, 0xCCCC99, 0x666666, 0xCC9999 };
        /// <summary>
        /// Indexed by zero-based channel position when the constructor builds analog channels, so
        /// the supported analog channel count must not exceed the 16 entries here. Each entry is
        /// written as "#" plus six uppercase hex digits.
        /// </summary>
        private readonly int[] analogColors = new int[] { 0xFF9900, 0x000000, 0x33CC33, 0x990033, 0x336699, 0xFF0033, 0x99CC66, 0xCC3333, 0xCCCCCC, 0x003366, 0x993333, 0xCCCC00, 0x663366, 0xCCCC99, 0x666666, 0xCC9999 };
        /// <summary>
        /// Same role for digital channels: entry i colours digital channel i + 1, which caps the
        /// supported digital channel count at the 16 entries in this table.
        /// </summary>
        private readonly int[] digitalColors = new int[] { 0x003300, 0xFF0033, 0x333399, 0xCCCC00, 0x336699, 0xFF0033, 0x99CC66, 0xCC3333, 0xCCCCCC, 0x003366, 0x993333, 0xCCCC00, 0x663366, 0xCCCC99, 0x666666, 0xCC9999 };

        /// <summary>
        /// A single instance kept for the whole lifetime. OnSelectedTimeRangeItem finds it in
        /// TimeRangeItems by reference and drops it from the list once any other item is selected,
        /// so identity matters more than its Value.
        /// </summary>
        private ValueNameViewModel<double> customTimeRange = new ValueNameViewModel<double>();
        /// <summary>
        /// Gate checked first in OnSelectedTimeRangeItem. While false, a new SelectedTimeRangeItem
        /// is still stored and announced, but the chart's point range and time interval are left as
        /// they were.
        /// </summary>
        private bool _isUpdateTimeRangeEnable = true;

        /// <summary>
        /// Get-only: callers change the item's Value and Name in place through
        /// UpdateCustomTimeRange instead of replacing it, which keeps the reference comparison in
        /// OnSelectedTimeRangeItem working.
        /// </summary>
        public ValueNameViewModel<double> CustomTimeRange
        {
            get { return customTimeRange; }
        }

        public SampleConfigManager ConfigManager
        {
            get { return sampleConfigManager; }
        }

        #region sample setup text
        private string _text_SampleSetupTabText;
        private string _text_SampleSetupText;
        private string _text_TriggerConditionText;
        private string _text_AnalogChannelText;
        private string _text_DigitalChannelText;
        private string _text_ChannelSetupTabText;
        private string _text_HistorySampleTabText;
        private string _text_OverlapHistoryText;
        private string _text_ClearText;
        private string _text_DeleteText;
        private string _text_YScaleSelectionText;
        private string _text_TimeScaleSelectionText;
        private string _text_SampleText;
        private string _text_CursorText;
        private string _text_ResetSampleSetupText;
        private string _text_AutoAdaptText;
        private string _text_KeepCurrentScaleText;
        private string _text_SampleConfiguration;
        private string _text_Settings;
        private string _text_Comment;
        private string _text_RemarkText;
        #endregion

        private SampleVersionViewModel _version;

        /// <summary>
        /// The change hook runs before PropertyChanged, so listeners already see the sample,
        /// trigger and channel view models loaded from the new config. Assigning the current index
        /// again does nothing, so a config cannot be reloaded by reselecting it.
        /// </summary>
        public int SelectedSampleConfigIndex
        {
            get { return _selectedSampleConfigIndex; }
            set
            {
                if (_selectedSampleConfigIndex != value)
                {
                    _selectedSampleConfigIndex = value;
                    OnSelectedSampleConfigIndexChanged();
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Last index that OnSelectedSampleConfigIndexChanged accepted. When it is 0, the current
        /// UI state is saved into the quick config at position 0 before another config is loaded
        /// over it.
        /// </summary>
        private int _preSelectedSampleConfigIndex = -1;
        /// <summary>
        /// Set once in the constructor from the driver's serial port and MUTEX_Ramlock4000, giving
        /// one name per serial port.
        /// </summary>
        private string _mutexName;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Neither event is raised by this class on its own; they fire only when something calls
        /// RaiseChannelColorChanged or RaiseChannelVisibleChanged.
        /// </summary>
        public event EventHandler<ChannelColorChangedEventArgs> ChannelColorChanged;
        public event EventHandler<ChannelVisibleChangedEventArgs> ChannelVisibleChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="scopeService"></param>
        /// <param name="sampleConfigManager"></param>
        /// <param name="info"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public MainViewModel(ChartControl chart, OscilloScopeInternal scopeService, SampleConfigManager sampleConfigManager, DriverInfo info) :
            this(chart, scopeService, sampleConfigManager, info, info.AxisCount, info.SingleSamplingRate, info.SupportContinueSample, info.SupportChannelTrigger, info.SupportPositionTrigger, info.TriggerSources, info.TriggerModes, info.AnalogChannelFuntions, info.SupportAnalogChannelCount, info.DigitalChannelFuntions, info.SupportDigitalChannelCount, info.AxisGroups)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="scopeService"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public MainViewModel(ChartControl chart,                                       // Chart control
                             OscilloScopeInternal scopeService,                        // scope service
                             SampleConfigManager sampleConfigManager,                  // scope sample config cache instance
                             DriverInfo info,                                          // driver info
                             int axisCount,                                            // axis count
                             double singleSampleRating,                                // single sampling rating
                             bool supportContinueSample,                               // flag whether supporting continue sample
                             bool supportChannelTrigger,                               // flag whether supporting channel trigger condition
                             bool supportPositoinTrigger,                              // flag whether supporting position trigger condition
                             IEnumerable<TriggerSource> triggerSources,              // trigger soruces of both source and condition.
                             IEnumerable<TriggerMode> triggerModes,
                             IEnumerable<AnalogChannelFunction> analogChannelFuntions,
                             int supportAnalogChannelCount,                            // analog channel count
                             IEnumerable<DigitalChannelFunction> digitalChannelFuntions,
                             int supportDigitalChannelCount,                            // digital channel count
                             List<Tuple<int, int>> groups)
        {
            // Only chart and scopeService are checked here. info and groups are dereferenced
            // further down, so a null for either ends in a NullReferenceException rather than an
            // ArgumentNullException.
            if (chart == null) throw new ArgumentNullException("chart");
            if (scopeService == null) throw new ArgumentNullException("scopeService");

            this.Chart = chart;
            this.ScopeService = scopeService;

            this.sampleConfigManager = sampleConfigManager;
            this.Info = info;

            //Global : AxisGroups
            this.axisGroups = new Dictionary<int, List<int>>();
            // Builds a map from group key to the axis ids listed under it. For example the tuples
            // (0,0), (0,1), (1,2) give {0: [0, 1], 1: [2]}. GetGroupIndex compares a zero-based
            // axis id against these Item2 values; a repeated pair is simply added twice.
            foreach (var group in groups)
            {
                if (this.axisGroups.ContainsKey(group.Item1))
                {
                    this.axisGroups[group.Item1].Add(group.Item2);
                }
                else
                {
                    this.axisGroups.Add(group.Item1, new List<int>());
                    this.axisGroups[group.Item1].Add(group.Item2);
                }
            }

            // For Rotary/Linear motor
            this.MotorTypes = new List<MotorType>();
            // One motor type per axis, all starting as Rot; the list position is the zero-based
            // axis number.
            for (int i = 0; i < axisCount; i++)
            {
                this.MotorTypes.Add(MotorType.Rot);
            }


            // default view
            this.AnalogChannels = new ObservableCollection<AnalogChannelViewModel>();
            this.DigitalChannels = new ObservableCollection<DigitalChannelViewModel>();
            this.SampleHistory = new ObservableCollection<SampleHistoryViewModel>();
            this.TimeRangeItems = new ObservableCollection<ValueNameViewModel<double>>();
            // SampleModel gets a reference back to this view model, so it is created before the
            // channel and trigger view models that follow.
            this.SampleModel = new SampleViewModel(this, supportContinueSample, singleSampleRating);

            //Axis
            var range = from i in Enumerable.Range(0, 6) where info.IsAxisEnable(i) select i;
            // Only axes 0 to 5 that the driver reports as enabled are listed, each numbered i + 1
            // and coloured from axisColors[i]. With axes 0 and 2 enabled, the list holds Axis 1
            // and Axis 3, coloured from entries 0 and 2, at positions 0 and 1.
            var list = new ObservableCollection<AxisViewModel>(from i in range select new AxisViewModel(i + 1, (string.Format("#{0:X6}", axisColors[i])), false));

            //Range
            var ranges = new ObservableCollection<double>
            {
                0.5,1,2,5,10,20,50,100,200,500,1000,2000,5000,10000,20000,50000,100000,1000000
            };

            //FUNCTION
            this.functions = new ObservableCollection<AnalogChannelFunction>(analogChannelFuntions);

            //Axises
            this.Axises = list;

            #region Analg Channel

            //Analog Channels            
            this.AnalogChannels.CollectionChanged += AnalogChannelsChanged;
            // The CollectionChanged handler is attached before this loop, so each Add below runs
            // AnalogChannelsChanged and registers the channel with the chart using the Range,
            // Offset and Color set in its object initializer.
            for (int i = 0; i < supportAnalogChannelCount; i++)
            {
                // Every analog channel shares the same Axises collection and the same
                // AvaliableRanges instance; Index is one-based while the loop counter is
                // zero-based.
                this.AnalogChannels.Add(new AnalogChannelViewModel(this)
                {
                    IsSelected = true,
                    Is32Bit = true,
                    Index = i + 1,
                    Axises = list,   //  list
                    Color = "#" + analogColors[i].ToString("X6"),
                    AvaliableRanges = ranges

                });

                // Axis and function list are set after the Add, that is, after the channel is
                // already registered in the chart; the axis is chosen before
                // RefreshChannelFunctions runs.
                this.AnalogChannels[i].SelectedAxisIndex = 0;
                this.AnalogChannels[i].RefreshChannelFunctions();
            }

            #endregion

            #region Digital Channel

            //Digital channels
            var functions = new ObservableCollection<DigitalChannelFunction>(digitalChannelFuntions);
            // As with analog channels, the handler is attached first so every Add below registers
            // the channel in the chart and subscribes HandleDigitalAxisChanged to its AxisChanged
            // event.
            this.DigitalChannels.CollectionChanged += DigitalChannelChanged;
            for (int i = 0; i < supportDigitalChannelCount; i++)
            {
                // Offsets step down by the fixed range of 2 so the traces are stacked. With four
                // channels, channel 1 gets offset 6, channel 2 gets 4, channel 3 gets 2 and
                // channel 4 gets 0.
                this.DigitalChannels.Add(new DigitalChannelViewModel(this)
                {
                    IsSelected = true,
                    Index = i + 1,
                    Axises = list,
                    ChannelFunctions = functions,
                    Color = "#" + digitalColors[i].ToString("X6"),
                    Range = 2,
                    Offset = (supportDigitalChannelCount - 1 - i) * 2,
                });
                this.DigitalChannels[i].SelectedAxisIndex = 0;
            }
            // The same function collection instance is given to every digital channel above and
            // exposed here.
            this.DigitalFunctions = functions;

            #endregion

            // Selecting the first analog channel runs OnAnalogChannelChanged, which sets the
            // chart's scale channel and, since IsRunning is still false, refreshes the chart. With
            // no analog channels FirstOrDefault gives null, the setter sees no change and the hook
            // does not run.
            this.AnalogChannel = this.AnalogChannels.FirstOrDefault();

            this.DisableAutoAdapt = false;

            // initialize contents
            this.TriggerSetup = new TriggerViewModel(this, axisCount, triggerSources, triggerModes, supportChannelTrigger, supportPositoinTrigger);

            //Load language
            _text_SampleSetupTabText = StringResource.SampleSetupTabText;
            // Resource strings are copied into fields once, here. Later changes to StringResource
            // reach the bindings only if the matching text properties are set again.
            _text_SampleSetupText = StringResource.SampleSetupText;
            _text_TriggerConditionText = StringResource.TriggerConditionText;
            _text_AnalogChannelText = StringResource.AnalogChannelText;
            _text_DigitalChannelText = StringResource.DigitalChannelText;
            _text_ChannelSetupTabText = StringResource.ChannelSetupTabText;
            _text_HistorySampleTabText = StringResource.HistorySampleText;
            _text_OverlapHistoryText = StringResource.OverlapScopeText;
            _text_ClearText = StringResource.ClearText;
            _text_DeleteText = StringResource.DeleteText;
            _text_YScaleSelectionText = StringResource.ValueScaleChText;
            _text_TimeScaleSelectionText = StringResource.TimeRangeText;
            _text_SampleText = StringResource.SampleText;
            _text_CursorText = StringResource.CursorText;
            _text_ResetSampleSetupText = StringResource.ResetSampleSetupText;
            _text_AutoAdaptText = StringResource.AutoAdaptText;
            _text_KeepCurrentScaleText = StringResource.KeepChannelScaleText;
            _text_SampleConfiguration = StringResource.SampleConfiguration;
            _text_Settings = StringResource.Settings;
            _text_Comment = StringResource.Comment;
            _text_RemarkText = StringResource.RemarkText;

            // Keeping this at -1 means the first selection of index 0 in Initialize loads the
            // quick config without first overwriting it from the UI.
            this._preSelectedSampleConfigIndex = -1; // not defined
            // Goes through the setter so bindings receive a notification, since the field starts
            // as false.
            this.IsSampleConfigVisible = true;

            // initial flag should be set to true in following code
            this.IsGlobalSelectAxisEnable = axisCount > 1;

            // Sample version View model
            this._version = new SampleVersionViewModel();
            // The version view model is filled from the driver info once; later changes to Info do
            // not update it.
            this._version.DriverName = info.DriverName;
            this._version.Time = info.Time;
            this._version.MainVersionString = info.MainVersion;
            // Raw version values from the driver are turned into display strings by
            // VersionConverter, one converter per version kind.
            this._version.SoftwareVersionString = VersionConverter.GetSoftwareVersionString(info.FirmwareVersion);
            this._version.HardwareVersionString = VersionConverter.GetHardwareVersionString(info.HardwareVersion);
            this._version.ProtocolVersionString = VersionConverter.GetProtocolVersionString(info.CoprocessorVersion);
            this._version.CpldVersionString = VersionConverter.GetCpldVersionString(info.CpldFpgaVersion);

            // With a serial port named COM3 the result is "COM3_" followed by the
            // MUTEX_Ramlock4000 text.
            this.MutexName = string.Format("{0}_{1}", this.Info.SerialPort, MUTEX_Ramlock4000);
        }

        /// <summary>
        /// Gets or sets charting control
        /// </summary>
        public ChartControl Chart
        {
            get
            {
                return this._chart;
            }

            set
            {
                // Replacing the chart only stores the new reference; channels registered in the
                // old chart during construction are not added to the new one.
                if (object.Equals(this._chart, value))
                {
                    return;
                }

                this._chart = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets oscilloScopeInternal.
        /// </summary>
        public OscilloScopeInternal ScopeService
        {
            get
            {
                return this._scopeService;
            }

            set
            {
                if (object.Equals(this._scopeService, value))
                {
                    return;
                }

                this._scopeService = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets sample config name List.
        /// </summary>
        public ObservableCollection<TextViewModel> SampleConfigNames
        {
            get
            {
                return this._sampleConfigNames;
            }

            set
            {
                if (object.Equals(this.SampleConfigNames, value))
                {
                    return;
                }

                this._sampleConfigNames = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets sample config list
        /// </summary>
        public ObservableCollection<SampleConfig> SampleConfigList
        {
            get
            {
                return this._sampleConfigList;
            }

            set
            {
                if (object.Equals(this.SampleConfigList, value))
                {
                    return;
                }

                this._sampleConfigList = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets SampleModel
        /// </summary>
        public SampleViewModel SampleModel
        {
            get
            {
                return this._sampleModel;
            }

            set
            {
                if (object.Equals(this._sampleModel, value))
                {
                    return;
                }

                this._sampleModel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets axis view models.
        /// </summary>
        public ObservableCollection<AxisViewModel> Axises
        {
            // Set once in the constructor; every channel's Axises points at this same collection,
            // and OnSelectAxisIndexChanged uses its Count as the upper bound.
            get;
        }

        /// <summary>
        /// Gets or sets index of selected axis of which the channel configuration is to be set.
        /// </summary>
        public int SelectAxisIndex
        {
            get
            {
                return this._selectAxisIndex;
            }

            // No equality check: assigning the current value again still pushes the axis to every
            // channel and to the trigger source, and raises PropertyChanged.
            set
            {
                this._selectAxisIndex = value;
                this.OnSelectAxisIndexChanged();
                this.OnPropertyChanged();
            }
        }

        // Functions
        private readonly ObservableCollection<AnalogChannelFunction> functions;

        /// <summary>
        /// Set once in the constructor to the collection shared by all digital channels.
        /// </summary>
        public ObservableCollection<DigitalChannelFunction> DigitalFunctions
        {
            get;
        }

        public ObservableCollection<AnalogChannelViewModel> AnalogChannels
        {
            get
            {
                return this._analogChannels;
            }

            set
            {
                if (object.Equals(this.AnalogChannels, value))
                {
                    return;
                }

                this._analogChannels = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<DigitalChannelViewModel> DigitalChannels
        {
            get
            {
                return this._digitalChannels;
            }

            set
            {
                if (object.Equals(this.DigitalChannels, value))
                {
                    return;
                }

                this._digitalChannels = value;
                this.OnPropertyChanged();
            }
        }

        public TriggerViewModel TriggerSetup
        {
            get
            {
                return this._triggerSetup;
            }

            set
            {
                if (object.Equals(this._triggerSetup, value))
                {
                    return;
                }

                this._triggerSetup = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets view models of history display
        /// </summary>
        public ObservableCollection<SampleHistoryViewModel> SampleHistory
        {
            get
            {
                return this._sampleHistory;
            }

            set
            {
                if (object.Equals(this.SampleHistory, value))
                {
                    return;
                }

                this._sampleHistory = value;
                this.OnPropertyChanged();
            }
        }

        public ObservableCollection<ValueNameViewModel<double>> TimeRangeItems
        {
            get
            {
                return this._timeRangeItems;
            }

            set
            {
                if (object.Equals(this.TimeRangeItems, value))
                {
                    return;
                }

                this._timeRangeItems = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the value of analog or digital channel to display.
        /// </summary>
        public AnalogChannelViewModel AnalogChannel
        {
            get
            {
                return this._analogChannel;
            }
            set
            {
                if (object.Equals(this._analogChannel, value))
                {
                    return;
                }

                // The hook runs after the field is updated and before PropertyChanged, so
                // OnAnalogChannelChanged reads the new channel.
                this._analogChannel = value;
                this.OnAnalogChannelChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the time scale of values to display.
        /// </summary>
        public ValueNameViewModel<double> SelectedTimeRangeItem
        {
            get
            {
                return this._selectedTimeRangeItem;
            }

            set
            {
                if (object.Equals(this.SelectedTimeRangeItem, value))
                {
                    return;
                }

                // The hook may assign this property again, when it removes CustomTimeRange from
                // the list and restores the remembered selection, so this setter can run
                // re-entrantly.
                this._selectedTimeRangeItem = value;
                this.OnSelectedTimeRangeItem();
                this.OnPropertyChanged();
            }
        }


        /// <summary>
        /// Gets or sets whether history instances are overlapped to compare.
        /// </summary>
        public bool HistoryOverlap
        {
            get
            {
                return this._historyOverlap;
            }

            set
            {
                if (object.Equals(this._historyOverlap, value))
                {
                    return;
                }

                this._historyOverlap = value;
                // Runs before PropertyChanged so history visibility is already adjusted and the
                // chart repainted when listeners are told.
                this.OnHistoryOverlapChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this scope is on a read-only mode for the display of history instance.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this._isReadOnly;
            }

            set
            {
                if (object.Equals(this._isReadOnly, value))
                {
                    return;
                }

                this._isReadOnly = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether this scope is running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return this._isRunning;
            }

            set
            {
                if (object.Equals(this._isRunning, value))
                {
                    return;
                }

                this._isRunning = value;
                // Changing the running state cascades: OnIsRunningChanged sets CanEdit, whose
                // setter forwards the flag to every channel.
                this.OnIsRunningChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whehter this view edit-able.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return this._canEdit;
            }

            set
            {
                // Compared with == rather than object.Equals; for bool the result is the same.
                if (this._canEdit == value)
                {
                    return;
                }

                this._canEdit = value;
                this.OnCanEditChanged();
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the global select axis panel is enable
        /// </summary>
        public bool IsGlobalSelectAxisEnable
        {
            get
            {
                return this._isGlobalSelectAxisEnable;
            }

            set
            {
                if (object.Equals(this._isGlobalSelectAxisEnable, value))
                {
                    return;
                }

                this._isGlobalSelectAxisEnable = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whether the sample config is visible
        /// </summary>
        public bool IsSampleConfigVisible
        {
            get
            {
                return this._isSampleConfigVisible;
            }

            set
            {
                if (object.Equals(this._isSampleConfigVisible, value))
                {
                    return;
                }

                this._isSampleConfigVisible = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whehter parameter panel is enable
        /// </summary>
        public bool IsParameterEnable
        {
            get
            {
                return this._isParameterEnable;
            }

            set
            {
                if (object.Equals(this._isParameterEnable, value))
                {
                    return;
                }

                this._isParameterEnable = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whehter csv export is enable
        /// </summary>
        public bool IsCSVExportEnable
        {
            get
            {
                return this._isCSVExportEnable;
            }

            set
            {
                if (object.Equals(this._isCSVExportEnable, value))
                {
                    return;
                }

                this._isCSVExportEnable = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets enable refresh history
        /// </summary>
        public bool EnableRefreshHistory
        {
            get
            {
                return this._enableRefreshHistory;
            }

            set
            {
                if (object.Equals(this._enableRefreshHistory, value))
                {
                    return;
                }

                this._enableRefreshHistory = value;
                this.OnPropertyChanged();
            }
        }
        public DriverInfo Info
        {
            get
            {
                return this._info;
            }

            set
            {
                // Replacing Info does not rebuild MutexName, SampleVersion or the channels, which
                // were all derived from the driver info at construction.
                if (object.Equals(this._info, value))
                {
                    return;
                }

                this._info = value;
                this.OnPropertyChanged();
            }
        }

        public double SampleProgress
        {
            get
            {
                return this._sampleProgress;
            }

            set
            {
                // Exact double comparison: a progress value equal to the stored one raises no
                // notification.
                if (this._sampleProgress == value)
                {
                    return;
                }

                this._sampleProgress = value;
                this.OnPropertyChanged();
            }
        }

        public bool ProgressVisiable
        {
            get
            {
                return this._progressVisiable;
            }

            set
            {
                if (object.Equals(this._progressVisiable, value))
                {
                    return;
                }

                this._progressVisiable = value;
                this.OnPropertyChanged();
            }
        }

        public string ProgressTips
        {
            get
            {
                return this._progressTips;
            }

            set
            {
                if (string.Equals(this._progressTips, value))
                {
                    return;
                }

                this._progressTips = value;
                this.OnPropertyChanged();
            }
        }

        public bool TriggerSetupVisiable
        {
            get
            {
                return this._triggerSetupVisiable;
            }
            set
            {
                if (Equals(this._triggerSetupVisiable, value))
                {
                    return;
                }

                this._triggerSetupVisiable = value;
                this.OnPropertyChanged();
            }
        }

        public bool VersionVisiable
        {
            get
            {
                return this._versionVisiable;
            }
            set
            {
                if (Equals(this._versionVisiable, value))
                {
                    return;
                }

                this._versionVisiable = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsSampleConditionChanged
        {
            get
            {
                return this._isSampleConditionChanged;
            }
            set
            {
                if (Equals(this._isSampleConditionChanged, value))
                {
                    return;
                }

                this._isSampleConditionChanged = value;
                this.OnPropertyChanged();
            }
        }

        public bool DisableAutoAdapt
        {
            get
            {
                return this._disableAutoAdapt;
            }
            set
            {
                if (Equals(this._disableAutoAdapt, value))
                {
                    return;
                }

                this._disableAutoAdapt = value;
                this.OnPropertyChanged();
            }
        }

        #region sample setup
        /// <summary>
        /// Gets or sets Text of [Settings and Display] tab 
        /// </summary>
        public string SampleSetupTabText
        {
            get
            {
                return this._text_SampleSetupTabText;
            }

            set
            {
                if (string.Equals(this._text_SampleSetupTabText, value))
                {
                    return;
                }

                this._text_SampleSetupTabText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets Text of [Settings and Display] logo
        /// </summary>
        public string SampleSetupText
        {
            get
            {
                return this._text_SampleSetupText;
            }
            set
            {
                if (string.Equals(this._text_SampleSetupText, value))
                {
                    return;
                }

                this._text_SampleSetupText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [TriggerConditionText] 
        /// </summary>
        public string TriggerConditionText
        {
            get
            {
                return this._text_TriggerConditionText;
            }

            set
            {
                if (string.Equals(this._text_TriggerConditionText, value))
                {
                    return;
                }

                this._text_TriggerConditionText = value;
                this.OnPropertyChanged();
            }
        }

        public string AnalogChannelText
        {
            get
            {
                return this._text_AnalogChannelText;
            }

            set
            {
                if (string.Equals(this._text_AnalogChannelText, value))
                {
                    return;
                }

                this._text_AnalogChannelText = value;
                this.OnPropertyChanged();
            }
        }

        public string DigitalChannelText
        {
            get
            {
                return this._text_DigitalChannelText;
            }

            set
            {
                if (string.Equals(this._text_DigitalChannelText, value))
                {
                    return;
                }

                this._text_DigitalChannelText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [ChannelSetupTabText] 
        /// </summary>
        public string ChannelSetupTabText
        {
            get
            {
                return this._text_ChannelSetupTabText;
            }
            set
            {
                if (string.Equals(this._text_ChannelSetupTabText, value))
                {
                    return;
                }

                this._text_ChannelSetupTabText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [HistorySampleTabText] 
        /// </summary>
        public string HistorySampleTabText
        {
            get
            {
                return this._text_HistorySampleTabText;
            }
            set
            {
                if (string.Equals(this._text_HistorySampleTabText, value))
                {
                    return;
                }

                this._text_HistorySampleTabText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [OverlapHistoryText] 
        /// </summary>
        public string OverlapHistoryText
        {
            get
            {
                return this._text_OverlapHistoryText;
            }

            set
            {
                if (string.Equals(this._text_OverlapHistoryText, value))
                {
                    return;
                }

                this._text_OverlapHistoryText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [ClearText] 
        /// </summary>
        public string ClearText
        {
            get
            {
                return this._text_ClearText;
            }

            set
            {
                if (string.Equals(this._text_ClearText, value))
                {
                    return;
                }

                this._text_ClearText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [DeleteText] 
        /// </summary>
        public string DeleteText
        {
            get
            {
                return this._text_DeleteText;
            }

            set
            {
                if (string.Equals(this._text_DeleteText, value))
                {
                    return;
                }

                this._text_DeleteText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [YScaleSelectionText] 
        /// </summary>
        public string YScaleSelectionText
        {
            get
            {
                return this._text_YScaleSelectionText;
            }

            set
            {
                if (string.Equals(this._text_YScaleSelectionText, value))
                {
                    return;
                }

                this._text_YScaleSelectionText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [TimeScaleSelectionText] 
        /// </summary>
        public string TimeScaleSelectionText
        {
            get
            {
                return this._text_TimeScaleSelectionText;
            }

            set
            {
                if (string.Equals(this._text_TimeScaleSelectionText, value))
                {
                    return;
                }

                this._text_TimeScaleSelectionText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [SampleText] 
        /// </summary>
        public string SampleText
        {
            get
            {
                return this._text_SampleText;
            }

            set
            {
                if (string.Equals(this._text_SampleText, value))
                {
                    return;
                }

                this._text_SampleText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [CursorText] 
        /// </summary>
        public string CursorText
        {
            get
            {
                return this._text_CursorText;
            }

            set
            {
                if (string.Equals(this._text_CursorText, value))
                {
                    return;
                }

                this._text_CursorText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [ResetSampleSetupText] 
        /// </summary>
        public string ResetSampleSetupText
        {
            get
            {
                return this._text_ResetSampleSetupText;
            }

            set
            {
                if (string.Equals(this._text_ResetSampleSetupText, value))
                {
                    return;
                }

                this._text_ResetSampleSetupText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [AutoAdaptText] 
        /// </summary>
        public string AutoAdaptText
        {
            get
            {
                return this._text_AutoAdaptText;
            }

            set
            {
                if (string.Equals(this._text_AutoAdaptText, value))
                {
                    return;
                }

                this._text_AutoAdaptText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [KeepCurrentScaleText] 
        /// </summary>
        public string KeepCurrentScaleText
        {
            get
            {
                return this._text_KeepCurrentScaleText;
            }

            set
            {
                if (string.Equals(this._text_KeepCurrentScaleText, value))
                {
                    return;
                }

                this._text_KeepCurrentScaleText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [SampleConfigurationText] 
        /// </summary>
        public string SampleConfiguration
        {
            get
            {
                return this._text_SampleConfiguration;
            }

            set
            {
                if (string.Equals(this._text_SampleConfiguration, value))
                {
                    return;
                }

                this._text_SampleConfiguration = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [Settings] 
        /// </summary>
        public string Settings
        {
            get
            {
                return this._text_Settings;
            }

            set
            {
                if (string.Equals(this._text_Settings, value))
                {
                    return;
                }

                this._text_Settings = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [Comment] 
        /// </summary>
        public string Comment
        {
            get
            {
                return this._text_Comment;
            }

            set
            {
                if (string.Equals(this._text_Comment, value))
                {
                    return;
                }

                this._text_Comment = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets text of [RemarkText] 
        /// </summary>
        public string RemarkText
        {
            get
            {
                return this._text_RemarkText;
            }

            set
            {
                if (string.Equals(this._text_RemarkText, value))
                {
                    return;
                }

                this._text_RemarkText = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets Version viewModel
        /// </summary>
        public SampleVersionViewModel SampleVersion
        {
            get
            {
                return this._version;
            }

            set
            {
                if (object.Equals(this._version, value))
                {
                    return;
                }

                this._version = value;
                this.OnPropertyChanged();
            }
        }


        /// <summary>
        /// Gets or sets the motor type of each axis
        /// </summary>
        public List<MotorType> MotorTypes
        {
            get
            {
                return this.motorTypes;
            }

            set
            {
                if (object.Equals(this.motorTypes, value))
                {
                    return;
                }

                this.motorTypes = value;
                this.OnPropertyChanged();
            }
        }

        public const string MUTEX_Ramlock4000 = "{B2775502-23A7-468E-807D-C57119DC0711}";

        public string MutexName
        {
            get
            {
                return this._mutexName;
            }
            set
            {
                if (String.Equals(this._mutexName, value))
                {
                    return;
                }

                this._mutexName = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// raise property changed event
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling member's name, so a call from the IsRunning
            // setter raises PropertyChanged for "IsRunning".
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The handler is read into a local first so that an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// raise channel visible changed event to indicate a channel is added or removed
        /// </summary>
        /// <param name="args"></param>
        public void RaiseChannelVisibleChanged(ChannelVisibleChangedEventArgs args)
        {
            // A no-op when nothing is subscribed.
            if (null == this.ChannelVisibleChanged)
            {
                return;
            }

            this.ChannelVisibleChanged(this, args);
        }

        /// <summary>
        /// raise channel color changed event to indicate the color of a channel is changed
        /// </summary>
        /// <param name="args"></param>
        public void RaiseChannelColorChanged(ChannelColorChangedEventArgs args)
        {
            // A no-op when nothing is subscribed.
            if (null == this.ChannelColorChanged)
            {
                return;
            }

            this.ChannelColorChanged(this, args);
        }

        /// <summary>
        /// Set analog range rank
        /// </summary>
        /// <param name="channelIndex"></param>
        /// <param name="rangeIndexDelta"></param>
        [Obsolete]
        public void SetChannelRange(int channelIndex, int rangeIndexDelta)
        {
            // channelIndex is a zero-based position in AnalogChannels, not the channel's one-based
            // Index; a position past the end is ignored.
            if (channelIndex >= this.AnalogChannels.Count)
            {
                return;
            }

            var vm = this.AnalogChannels[channelIndex];
            // IndexOf compares doubles exactly, so a Range that is not one of the listed values
            // gives -1 and the channel snaps to the first range.
            int rangeIndex = vm.AvaliableRanges.IndexOf(vm.Range);

            if (rangeIndex == -1)
            {
                vm.Range = vm.AvaliableRanges[0];
                return;
            }

            // Moves by rangeIndexDelta steps along the list and clamps to its ends. Starting from
            // 10 (position 4), a delta of +2 gives 50, a delta of -7 gives position 0 (0.5), and a
            // delta of +20 stops at the last entry, 1000000.
            rangeIndex += rangeIndexDelta;
            if (rangeIndex < 0)
            {
                rangeIndex = 0;
            }
            else
            {
                rangeIndex = Math.Min(rangeIndex, vm.AvaliableRanges.Count - 1);
            }

            vm.Range = vm.AvaliableRanges[rangeIndex];
        }

        public void InitTimeRange()
        {
            // Needs at least six time-range items; after InitTimeRanges position 5 holds 50
            // points. The two chart calls below repeat what OnSelectedTimeRangeItem does, so the
            // chart is updated even when the item was already selected or updates are disabled.
            this.SelectedTimeRangeItem = this.TimeRangeItems[5];
            this.Chart.SetPointRange(this.SelectedTimeRangeItem.Value); // change point range
            this.Chart.SetTimeInterval(this.SampleModel.SelectedSampleRating); // change sampling interval
        }

        public void InitChannelConfig(double range, double offset)
        {
            // Every analog channel gets the same range and offset, and the chart is told directly
            // for each channel by its one-based Index.
            foreach (AnalogChannelViewModel vm in AnalogChannels)
            {
                vm.Range = range;
                vm.Offset = offset;
                this.Chart.SetAnalogRange(vm.Index, range);
                this.Chart.SetAnalogOffset(vm.Index, offset);
            }
        }

        /// <summary>
        /// Makes the newly selected channel drive the chart's value scale and shows its ticks. Only
        /// this channel's EnableShowTick flag is set here. While stopped, a full refresh redraws at
        /// once; while running, no refresh is forced.
        /// </summary>
        protected virtual void OnAnalogChannelChanged()
        {
            // change scale
            this.Chart.SetScaleChannel(this.AnalogChannel.Index);
            this.AnalogChannel.EnableShowTick = true;

            // refresh point If not in running.
            if (false == this.IsRunning)
            {
                // full rendering
                this.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }


        /// <summary>
        /// Neither adds CustomTimeRange to TimeRangeItems nor selects it; it only updates the
        /// item's value and its label for the current sample rating.
        /// </summary>
        public void UpdateCustomTimeRange(double value)
        {
            // update custom viewmodel
            this.CustomTimeRange.Value = value;
            // For example, 300 points at a rating of 5 gives 1500, which shows as "1.50s". Only the
            // label and value change here, and the chart is not redrawn.
            this.CustomTimeRange.Name = this.GetStringWithUnit(value, this.SampleModel.SelectedSampleRating);
        }

        /// <summary>
        /// While set to false, OnSelectedTimeRangeItem returns at once, so selection changes are
        /// stored and announced but not sent to the chart.
        /// </summary>
        public void EnableUpdateTimeRange(bool value)
        {
            this._isUpdateTimeRangeEnable = value;
        }

        /// <summary>
        /// Sends the selected point count and the current sample rating to the chart, first
        /// dropping CustomTimeRange from the list when a standard item has been chosen. Returns
        /// early when updates are disabled, when there is no chart, or when nothing is selected.
        /// </summary>
        private void OnSelectedTimeRangeItem()
        {
            if (!this._isUpdateTimeRangeEnable)
            {
                return;
            }

            // Chart is null only for an instance made with the parameterless constructor.
            if (this.Chart == null)
            {
                return;
            }

            // The selection can be null, for example after the chosen item is removed from
            // TimeRangeItems; nothing is sent to the chart then.
            if (this.SelectedTimeRangeItem == null)
            {
                return;
            }

            // If user has selected a non-custom range, remove the custom view model. This needs special treatment because of update custom time range function used will affect the display.

            if (this.SelectedTimeRangeItem != this.CustomTimeRange && this.TimeRangeItems.Contains(this.CustomTimeRange))
            {
                // Remembered before the removal. If the removal cleared the selection, reassigning
                // it runs this method again through the setter, and that nested call already
                // updates the chart, so the chart calls below then run a second time.
                var temp = this.SelectedTimeRangeItem;

                this.TimeRangeItems.Remove(this.CustomTimeRange);

                // selected time range item will change to null after remove custom view model
                this.SelectedTimeRangeItem = temp;
            }


            // The item's Value is a point count; together with the sample rating it gives the time
            // span. For example 50 points at a rating of 2 is labelled 100.00ms by
            // GetStringWithUnit.
            this.Chart.SetPointRange(this.SelectedTimeRangeItem.Value); // change point range
            this.Chart.SetTimeInterval(this.SampleModel.SelectedSampleRating); // change sampling interval


            // refresh point If not in running.
            if (false == this.IsRunning)
            {
                // full rendering
                this.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        /// <summary>
        /// Steps the selected analog channel's range along its AvaliableRanges and clamps to the
        /// ends. Unlike SetChannelRange, a range not found in the list lands on the first entry
        /// whatever the delta. An analog channel must be selected.
        /// </summary>
        public void ScrollAnalogRange(int indexDelta)
        {
            int index = this.AnalogChannel.AvaliableRanges.IndexOf(this.AnalogChannel.Range);
            if (index >= 0)
            {
                index += indexDelta;
                if (index < 0)
                {
                    index = 0;
                }
                else
                {
                    index = Math.Min(index, this.AnalogChannel.AvaliableRanges.Count - 1);
                }
            }
            else
            {
                index = 0;
            }

            this.AnalogChannel.Range = this.AnalogChannel.AvaliableRanges[index];
        }

        /// <summary>
        /// Moves the time-range selection by indexDelta positions and clamps. With the nine items
        /// from InitTimeRanges and position 5 selected, +10 stops at position 8 (500 points). A
        /// missing selection goes to position 0; the list must not be empty.
        /// </summary>
        public void ScrollPointRange(int indexDelta)
        {
            int index = this.TimeRangeItems.IndexOf(this.SelectedTimeRangeItem);
            if (index >= 0)
            {
                index += indexDelta;
                if (index < 0)
                {
                    index = 0;
                }
                else
                {
                    index = Math.Min(index, this.TimeRangeItems.Count - 1);
                }
            }
            else
            {
                index = 0;
            }

            this.SelectedTimeRangeItem = this.TimeRangeItems[index];
        }

        /// <summary>
        /// Moves the scale channel along AnalogChannels and clamps; the assignment runs
        /// OnAnalogChannelChanged, which retargets the chart's scale. If the current channel is not
        /// in the list, the first channel is chosen.
        /// </summary>
        public void ScrollAnalogChannel(int indexDelta)
        {
            int index = this.AnalogChannels.IndexOf(this.AnalogChannel);
            if (index >= 0)
            {
                index += indexDelta;
                if (index < 0)
                {
                    index = 0;
                }
                else
                {
                    index = Math.Min(index, this.AnalogChannels.Count - 1);
                }
            }
            else
            {
                index = 0;
            }

            this.AnalogChannel = this.AnalogChannels[index];
        }


        public void DeleteHistoryItem()
        {
            // Walks from the back: the chart keeps captures by position, so removing one shifts
            // only the later ones, which have already been visited.
            for (int i = this.SampleHistory.Count - 1; i >= 0; i--)
            {
                var vm = this.SampleHistory[i];
                // Hidden captures are kept; only the visible ones are deleted.
                if (false == vm.Visible)
                {
                    continue;
                }

                // remove history instance from UI.
                foreach (AnalogChannelViewModel channel in this.AnalogChannels)
                {
                    // Each analog channel's points for this capture are removed once with the flag
                    // true and once with it false.
                    this.Chart.RemovePoints(channel.Index, vm.Index, true);
                    this.Chart.RemovePoints(channel.Index, vm.Index, false);
                }

                this.Chart.RemoveHistoryVisiable(vm.Index);

                // remove history instance from cache
                this.SampleHistory.Remove(vm);
            }

            // update index
            for (int i = 0; i < this.SampleHistory.Count; i++)
            {
                // Renumbers the remaining captures to match their positions. With captures 0 to 3
                // where 1 and 3 were visible, the old captures 0 and 2 become 0 and 1.
                this.SampleHistory[i].Index = i;
            }

            // A single redraw after all removals instead of one per capture.
            this.Chart.Refresh();
        }

        public void ClearHistoryItem()
        {
            // Empties both the history list and the chart, then redraws.
            this.SampleHistory.Clear();
            this.Chart.Clear();
            this.Chart.Refresh();
        }


        public void ResetSampleCondition()
        {
            // Resets the sampling mode and sets the rating to 1; the rating must exist in the
            // sample model's list for that selection to be meaningful.
            this.SampleModel.SelectedSampleMode = SampleMode.SingleFrameWithHighPrecision;
            this.SampleModel.SelectedSampleRating = 1;

            // find no trigger mode
            foreach (var item in this.TriggerSetup.TriggerModes)
            {
                // The first trigger mode whose Value is 0 is selected; if none has Value 0, the
                // trigger mode is left unchanged.
                if (item.Value == 0)
                {
                    this.TriggerSetup.SelectedTriggerMode = item;
                    break;
                }
            }

            // Both trigger source lists must be non-empty, as their first entries are read
            // directly.
            this.TriggerSetup.SelectedTriggerSource0 = this.TriggerSetup.TriggerSources0[0];
            this.TriggerSetup.SelectedTriggerSource1 = this.TriggerSetup.TriggerSources1[0];
            this.TriggerSetup.TriggerThreshold = 30;
            this.TriggerSetup.Position = 20; // trigger position


            // Every analog channel is moved to the first axis and set to 16-bit sampling. Channels
            // with Index 1 to 6 each get a fixed function number; channels with higher indexes
            // keep their current function.
            foreach (AnalogChannelViewModel vm in this.AnalogChannels)
            {
                vm.SelectedAxisIndex = 0; // axis 1
                vm.Is32Bit = false;

                if (vm.Index == 1)
                {
                    // SetAnalogChannelFunction leaves the function unchanged when the number is
                    // not in the channel's list.
                    SetAnalogChannelFunction(vm, 0x49);
                }
                if (vm.Index == 2)
                {
                    SetAnalogChannelFunction(vm, 0x03);
                }
                if (vm.Index == 3)
                {
                    SetAnalogChannelFunction(vm, 0x41);
                }
                if (vm.Index == 4)
                {
                    SetAnalogChannelFunction(vm, 0x81);
                }
                if (vm.Index == 5)
                {
                    SetAnalogChannelFunction(vm, 0x05);
                }
                if (vm.Index == 6)
                {
                    SetAnalogChannelFunction(vm, 0x80);
                }
            }

            // Every digital channel goes to the first axis and to the function numbered 0, if its
            // list has one.
            foreach (DigitalChannelViewModel vm in this.DigitalChannels)
            {
                vm.SelectedAxisIndex = 0; // axis 1
                SetDigitalChannelFunction(vm, 0);
            }
        }

        public void InitTimeRanges(double sampleRate)
        {
            // Clearing the list also drops CustomTimeRange if it was present, and leaves any
            // previous selection pointing at a removed item until ResetDefaultTimeRange reselects.
            this.TimeRangeItems.Clear();

            int[] options = new[] { 1, 2, 5, 10, 20, 50, 100, 200, 500 };
            for (int i = 0; i < options.Length; i++)
            {
                // Each option is a point count, labelled for the given rate. At a sample rate of
                // 2, option 1 becomes "2.00ms" and option 500 becomes 1000, shown as "1.00s".
                this.TimeRangeItems.Add(new ValueNameViewModel<double>(options[i], this.GetStringWithUnit(options[i], sampleRate)));
            }

            this.ResetDefaultTimeRange();
        }

        /// <summary>
        /// Multiplies points by the sample rating and formats the product as milliseconds,
        /// switching to seconds from 1000 upward. For example 999.99 gives "999.99ms" and 1000
        /// gives "1.00s". string.Format uses the current culture's decimal separator.
        /// </summary>
        private string GetStringWithUnit(double rangePoint, double sampleRating)
        {
            const string millisecondsFormat = "{0:F2}ms";
            const string secondsFormat = "{0:F2}s";

            double scale = rangePoint * sampleRating;
            if (scale < 1000)
            {
                return string.Format(millisecondsFormat, scale);
            }
            else
            {
                return string.Format(secondsFormat, scale / 1000.0d);
            }
        }

        public void ResetDefaultTimeRange()
        {
            // The explicit call after the assignment covers the case where position 5 was already
            // selected and the setter returned early; when the selection did change, the hook runs
            // twice. Needs at least six items.
            SelectedTimeRangeItem = this.TimeRangeItems[5];
            this.OnSelectedTimeRangeItem();
        }

        /// <summary>
        /// Set analog channel to specified function according function number.
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="functionNumber"></param>
        private void SetAnalogChannelFunction(AnalogChannelViewModel vm, int functionNumber)
        {
            // Selects the first function whose Number matches; with no match the channel's
            // selection is left as it was.
            foreach (AnalogChannelFunction function in vm.ChannelFunctions)
            {
                if (function.Number == functionNumber)
                {
                    vm.SelectedChannelFunction = function;
                    break;
                }
            }
        }

        private void SetDigitalChannelFunction(DigitalChannelViewModel vm, int functionNumber)
        {
            // Same lookup for digital channels: first match wins, no match changes nothing.
            foreach (DigitalChannelFunction function in vm.ChannelFunctions)
            {
                if (function.Number == functionNumber)
                {
                    vm.SelectedChannelFunction = function;
                    break;
                }
            }
        }

        /// <summary>
        /// clears the collections of this view model
        /// </summary>
        public void Clear()
        {
            // ObservableCollection.Clear raises a Reset action, which AnalogChannelsChanged and
            // DigitalChannelChanged do not handle, so these handlers do not remove channels from
            // the chart here.
            this.SampleModel.SampleModes.Clear();
            this.SampleModel.SampleRatings.Clear();

            this.TriggerSetup.TriggerSources0.Clear();
            this.TriggerSetup.TriggerSources1.Clear();

            this.AnalogChannels.Clear();
            this.DigitalChannels.Clear();
            this.SampleHistory.Clear();
        }

        private void OnHistoryOverlapChanged()
        {
            // Turning overlap off hides every capture and then shows only the first; with three
            // visible captures only capture 0 stays visible. Turning it on changes no visibility
            // and only repaints.
            bool historyOverlap = this.HistoryOverlap;

            // make other instances to be invisible except for the first instance
            if (historyOverlap == false)
            {
                foreach (var item in this.SampleHistory)
                {
                    item.Visible = historyOverlap;
                }

                if (this.SampleHistory.Count > 0)
                {
                    this.SampleHistory[0].Visible = true;
                }
            }

            // repaint
            this.Chart.Refresh(ChartRefreshOperation.Refresh);
        }

        /// <summary>
        /// Editing is allowed exactly when the scope is not running.
        /// </summary>
        private void OnIsRunningChanged()
        {
            // set readly flag for SampleProperty
            this.CanEdit = !this.IsRunning;
        }

        /// <summary>
        /// Forwards the edit flag to every analog and digital channel; the sample and trigger view
        /// models are not touched here.
        /// </summary>
        private void OnCanEditChanged()
        {
            // set readly flag for each analog channel
            foreach (AnalogChannelViewModel vm in this.AnalogChannels)
            {
                vm.CanEdit = this.CanEdit;
            }

            // set readly flag for each digital channel
            foreach (DigitalChannelViewModel vm in this.DigitalChannels)
            {
                vm.CanEdit = this.CanEdit;
            }
        }


        private void AnalogChannelsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Add registers each new channel with the chart and Remove unregisters it by its
            // one-based Index; Replace, Move and Reset are ignored.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (AnalogChannelViewModel item in e.NewItems)
                    {
                        // The channel's colour string is turned into a brush through StringToBrush
                        // before it reaches the chart.
                        this.Chart.AddAnalogChannel(item.Index, item.Range, item.Offset, MainViewModel.StringToBrush(item.Color), false);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (AnalogChannelViewModel item in e.OldItems)
                    {
                        this.Chart.RemoveAnalogChannel(item.Index);
                    }
                    break;
            }
        }

        private void OnSelectAxisIndexChanged()
        {
            // Out-of-range positions, including -1 from an emptied selector, are ignored.
            var index = this.SelectAxisIndex;
            if (index < 0 || index >= this.Axises.Count)
            {
                return;
            }

            // The same position is applied to every analog and digital channel, so the global
            // selector overrides per-channel axis choices.
            foreach (AnalogChannelViewModel channel in this.AnalogChannels)
            {
                channel.SelectedAxisIndex = index;
            }

            foreach (DigitalChannelViewModel channel in this.DigitalChannels)
            {
                channel.SelectedAxisIndex = index;
            }

            // trigger channel
            this.TriggerSetup.SelectedTriggerSource0 = this.TriggerSetup.TriggerSources0[index];
        }

        /// <summary>
        /// When a digital channel moves to an axis whose CanSelectAll is set, every other digital
        /// channel follows. AxisViewModel.Axis is one-based, so a channel choosing axis 3 sets the
        /// others' SelectedAxisIndex to 2; the sender is skipped.
        /// </summary>
        private void HandleDigitalAxisChanged(object sender, AxisViewModel e)
        {
            if (!e.CanSelectAll)
            {
                return;
            }

            foreach (DigitalChannelViewModel item in this.DigitalChannels)
            {
                if (item != sender)
                {
                    item.SelectedAxisIndex = e.Axis - 1;
                }
            }
        }

        private void DigitalChannelChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled: the new channel is registered in the chart and its
            // AxisChanged event is hooked up. Removals and resets do not reach the chart through
            // this handler.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (DigitalChannelViewModel item in e.NewItems)
            {
                this.Chart.AddDigitalChannel(item.Index, item.Range, item.Offset, MainViewModel.StringToBrush(item.Color));
                item.AxisChanged += this.HandleDigitalAxisChanged;
            }
        }

        /// <summary>
        /// convert a color string to a brush.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Brush StringToBrush(string color)
        {
            // Parses the hex digits after '#' into an int; on little-endian machines the bytes
            // come out in blue, green, red order. For "#123456" the value 0x123456 yields bytes
            // 0x56, 0x34, 0x12, so the brush gets red 0x12, green 0x34 and blue 0x56. A fourth,
            // high byte is ignored.
            byte[] bs = BitConverter.GetBytes(Convert.ToInt32(color.TrimStart(new char[] { '#' }), 16));
            if (bs.Length < 3)
            {
                return System.Windows.Media.Brushes.Black;
            }

            return new SolidColorBrush(Color.FromRgb(bs[2], bs[1], bs[0]));
        }

        public IEnumerable<AnalogChannelFunction> GetGroupFunctions(int axisIndex)
        {
            // GetGroupIndex subtracts 1, so axisIndex is a one-based axis number here. An axis in
            // no group yields -1, and then only functions whose GroupIndex is -1 match.
            var groupIndex = GetGroupIndex(axisIndex);
            // LINQ runs lazily: the filter and the Copy() calls run again each time the returned
            // sequence is enumerated.
            return this.functions.Where(x => x.GroupIndex == groupIndex).Select(x => x.Copy());
        }



        #region Axis Groups

        /// <summary>
        /// Group key to zero-based axis ids, filled from the driver's axis groups in the
        /// constructor.
        /// </summary>
        Dictionary<int, List<int>> axisGroups;
        /// <summary>
        /// Backing field for MotorTypes, one entry per axis.
        /// </summary>
        List<MotorType> motorTypes;

        public int GetGroupIndex(int axis)
        {
            // Converts the one-based axis number to the zero-based id used in axisGroups. With
            // groups {0: [0, 1], 1: [2]}, axis 2 gives group 0, axis 3 gives group 1 and axis 5
            // gives -1.
            int axisId = axis - 1, groupIndex;
            groupIndex = -1;
            foreach (var grp in this.axisGroups)
            {
                // If an id is listed under more than one key, the key the dictionary enumerates
                // first is returned.
                if (grp.Value.Contains(axisId))
                {
                    groupIndex = grp.Key;
                    break;
                }
            }
            return groupIndex;
        }
        #endregion



        #region Sample Config

        private bool ValidateRange(int low, int high, int value)
        {
            // Inclusive at both ends; for an empty list the high bound is -1, so no value passes.
            return value >= low && value <= high;
        }

        private void OnSelectedSampleConfigIndexChanged()
        {
            // An index outside the list is ignored and _preSelectedSampleConfigIndex keeps its
            // value. SampleConfigList must already exist, so Initialize has to run before this
            // index is set.
            if (this.ValidateRange(0, this.SampleConfigList.Count - 1, this.SelectedSampleConfigIndex))
            {
                // Moving from 0 to 2 first saves the UI state into the quick config and then loads
                // config 2. Moving from 2 to 0 saves nothing and loads the quick config.
                if (this._preSelectedSampleConfigIndex == 0)
                {
                    // turn page without mannual selection => save last sample config
                    this.SaveSampleConfigViewModel(this.SampleConfigList[0]);
                }

                this.RefreshSampleConfigViewModel();

                // Recorded only after a successful load, so it always refers to a valid position.
                this._preSelectedSampleConfigIndex = this.SelectedSampleConfigIndex;
            }
        }


        public void Initialize()
        {
            // create default cache.
            this.SampleConfigList = new ObservableCollection<SampleConfig>();
            // The quick config always sits at position 0, ahead of the stored configs, and the
            // save-on-leave rule in OnSelectedSampleConfigIndexChanged applies to that position.
            this.SampleConfigList.Add(SampleConfig.QuickConfig);

            // load history sample configs.
            foreach (SampleConfig item in this.sampleConfigManager.GetSampleConfig(this.Info.DriverSeries, this.Info.BusType))
            {
                this.SampleConfigList.Add(item);
            }

            // make sample config name list
            IEnumerable<TextViewModel> names = from s in this.SampleConfigList
                                               select new TextViewModel(s.Name);

            // Names are built in the same order as SampleConfigList, so position i in each list
            // describes the same config.
            this.SampleConfigNames = new ObservableCollection<TextViewModel>(names);

            // Loads the quick config into the UI through the index setter. If Initialize runs
            // again while the index is already 0, the setter sees no change and the UI is not
            // reloaded.
            this.SelectedSampleConfigIndex = 0;
        }


        public void AddSampleConfig(SampleConfig sc)
        {
            // Appends to both lists so their positions stay aligned; it neither selects the new
            // config nor writes it to storage.
            this.SampleConfigList.Add(sc);
            this.SampleConfigNames.Add(new TextViewModel(sc.Name));
        }

        public void DeleteSampleConfig(SampleConfig sc)
        {
            // Found with IndexOf, so removal follows SampleConfig equality.
            // SelectedSampleConfigIndex is not adjusted here, and nothing is written to storage.
            int index = this.SampleConfigList.IndexOf(sc);
            if (index < 0)
            {
                return;
            }

            this.SampleConfigList.RemoveAt(index);

            // The name list is trimmed at the same position only when it is long enough.
            if (this.SampleConfigNames.Count > index)
            {
                this.SampleConfigNames.RemoveAt(index);
            }
        }

        public void UpdateSampleConfig()
        {
            // write ui condition to cache.
            SampleConfig sc = this.SampleConfigList[this.SelectedSampleConfigIndex];
            // The selected index must be valid. The quick config at index 0 stays out of the file.
            this.SaveSampleConfigViewModel(sc);

            // save
            this.ConfigManager.Save(this.SampleConfigList, this.Info.DriverSeries, this.Info.BusType);
        }

        public void RefreshSampleConfigNames()
        {
            // Brings SampleConfigNames into line with SampleConfigList by position, reusing
            // existing TextViewModel objects so that bound items keep their identity.
            var query = from item in this.SampleConfigList
                        select item.Name;

            List<string> names = query.ToList();

            // With 5 configs and 3 names, the 3 names are renamed and 2 are added. With 2 configs
            // and 4 names, 2 are renamed and positions 3 and then 2 are removed, working from the
            // end.
            if (this.SampleConfigList.Count >= this.SampleConfigNames.Count)
            {
                for (int i = 0; i < this.SampleConfigNames.Count; i++)
                {
                    this.SampleConfigNames[i].Name = names[i];
                }

                for (int i = this.SampleConfigNames.Count; i < names.Count; i++)
                {
                    this.SampleConfigNames.Add(new TextViewModel(names[i]));
                }
            }
            else
            {
                for (int i = 0; i < names.Count; i++)
                {
                    this.SampleConfigNames[i].Name = names[i];
                }

                for (int i = this.SampleConfigNames.Count; i > names.Count; i--)
                {
                    this.SampleConfigNames.RemoveAt(i - 1);
                }
            }
        }

        public void SaveSampleConfigViewModel(SampleConfig config)
        {
            // Stores the position of the selected rating in SampleRatings, not the rating itself.
            // With ratings [1, 2, 4] and 4 selected, 2 is stored; a rating not in the list stores
            // -1.
            config.SampleMode = (int)this.SampleModel.SelectedSampleMode;
            config.SampleInteval = this.SampleModel.SampleRatings.IndexOf(this.SampleModel.SelectedSampleRating);

            // All three trigger selections must be non-null, as their Value is read directly.
            config.TriggerSource = this.TriggerSetup.SelectedTriggerSource0.Value;
            config.TriggerCondition = this.TriggerSetup.SelectedTriggerSource1.Value;
            config.TriggerMode = this.TriggerSetup.SelectedTriggerMode.Value;
            config.TriggerThreshold = this.TriggerSetup.TriggerThreshold;
            config.TriggerPostion = this.TriggerSetup.Position;

            foreach (AnalogChannelViewModel chan in this.AnalogChannels)
            {
                // A channel's one-based Index picks its config slot; channels beyond the slots in
                // the config are skipped and keep nothing.
                int index = chan.Index - 1;
                if (config.AnalogConfig.Count <= index)
                {
                    continue;
                }

                // The axis is stored one-based, and RefreshSampleConfigViewModel subtracts 1 when
                // loading it.
                config.AnalogConfig[index].Axis = chan.SelectedAxisIndex + 1;
                config.AnalogConfig[index].Is32Bit = chan.Is32Bit;
                // Each channel must have a selected function, as its Number is read directly.
                config.AnalogConfig[index].Function = chan.SelectedChannelFunction.Number;

            }

            foreach (DigitalChannelViewModel chan in this.DigitalChannels)
            {
                int index = chan.Index - 1;
                if (config.DigitalConfig.Count <= index)
                {
                    continue;
                }

                config.DigitalConfig[index].Axis = chan.SelectedAxisIndex + 1;
                // Digital slots keep only axis and function; they have no 32-bit flag.
                config.DigitalConfig[index].Function = chan.SelectedChannelFunction.Number;
            }
        }

        /// <summary>
        /// Copies the selected config into the sample, trigger and channel view models. Values
        /// missing from the current lists fall back rather than fail: the first rating, the
        /// unchanged trigger selection, or the first channel function.
        /// </summary>
        public void RefreshSampleConfigViewModel()
        {
            double interval;

            // update sample config to UI
            SampleConfig config = this.SampleConfigList[this.SelectedSampleConfigIndex];
            this.SampleModel.SelectedSampleMode = (SampleMode)config.SampleMode;

            // A stored position outside the rating list, such as -1 from saving an unlisted
            // rating, falls back to the first rating, or to 0.0 when the list is empty.
            if (config.SampleInteval < 0 || config.SampleInteval >= this.SampleModel.SampleRatings.Count)
            {
                interval = this.SampleModel.SampleRatings.FirstOrDefault();
            }
            else
            {
                interval = this.SampleModel.SampleRatings[(int)config.SampleInteval];
            }

            // rescale sample interval
            this.SampleModel.SelectedSampleRating = interval;

            // Trigger source, condition and mode are matched by Value; with no match the current
            // selection stays as it is.
            for (int i = 0; i < this.TriggerSetup.TriggerSources0.Count; i++)
            {
                if (this.TriggerSetup.TriggerSources0[i].Value == config.TriggerSource)
                {
                    this.TriggerSetup.SelectedTriggerSource0 = this.TriggerSetup.TriggerSources0[i];
                    break;
                }
            }

            for (int i = 0; i < this.TriggerSetup.TriggerSources1.Count; i++)
            {
                if (this.TriggerSetup.TriggerSources1[i].Value == config.TriggerCondition)
                {
                    this.TriggerSetup.SelectedTriggerSource1 = this.TriggerSetup.TriggerSources1[i];
                    break;
                }
            }

            for (int i = 0; i < this.TriggerSetup.TriggerModes.Count; i++)
            {
                if (this.TriggerSetup.TriggerModes[i].Value == config.TriggerMode)
                {
                    this.TriggerSetup.SelectedTriggerMode = this.TriggerSetup.TriggerModes[i];
                    break;
                }
            }

            this.TriggerSetup.TriggerThreshold = config.TriggerThreshold;
            // The stored position is cast to ushort, the type of the trigger view model's
            // Position.
            this.TriggerSetup.Position = (ushort)config.TriggerPostion;

            // Channels with a config slot get the axis (one-based in the config), the 32-bit flag
            // and the matching function, else the first function. Channels without a slot keep
            // their axis and flag and get the first function. ChannelFunctions must not be empty.
            foreach (AnalogChannelViewModel chanVm in this.AnalogChannels)
            {
                int index = chanVm.Index - 1;
                if (config.AnalogConfig.Count > index)
                {
                    chanVm.SelectedAxisIndex = config.AnalogConfig[index].Axis - 1;
                    chanVm.Is32Bit = config.AnalogConfig[index].Is32Bit;

                    //set default value
                    chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[0];

                    // The first function whose Number matches the stored one replaces the default
                    // set just above.
                    for (int i = 0; i < chanVm.ChannelFunctions.Count; i++)
                    {
                        if (chanVm.ChannelFunctions[i].Number == config.AnalogConfig[index].Function)
                        {
                            chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[i];
                            break;
                        }
                    }
                }
                else
                {
                    chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[0];
                }
            }

            // Same loading rules as for analog channels, without the 32-bit flag.
            foreach (DigitalChannelViewModel chanVm in this.DigitalChannels)
            {
                int index = chanVm.Index - 1;
                if (config.DigitalConfig.Count > index)
                {
                    chanVm.SelectedAxisIndex = config.DigitalConfig[index].Axis - 1;

                    chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[0];

                    for (int i = 0; i < chanVm.ChannelFunctions.Count; i++)
                    {
                        if (chanVm.ChannelFunctions[i].Number == config.DigitalConfig[index].Function)
                        {
                            chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[i];
                            break;
                        }
                    }
                }
                else
                {
                    chanVm.SelectedChannelFunction = chanVm.ChannelFunctions[0];
                }
            }
        }

        #endregion
    }
}
