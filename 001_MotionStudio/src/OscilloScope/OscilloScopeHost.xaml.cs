/*
 * Hosts the scope control. Building a scope creates a new chart, an OscilloScopeInternal engine
 * and a MainViewModel, which becomes the DataContext that the routed commands act on. StartSample
 * opens a capture in SampleHistory and hands this host to the engine. The engine then sends whole
 * frames through AddPoints, which the dispatcher applies, and single roll points through AddPoint,
 * which fill two caches that a 100 ms timer drains into the chart. StopSample ends a run from any
 * thread, flushes the caches and fits the analog ranges. Adapt and the cursor statistics read
 * values back from the chart, divided by each function's decimal places.
 */
using MotionStudio.Blackbox.ViewModel;
using MotionStudio.Controls.Chart;
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.DataBase;
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// The scope that the host program opens. Setting DriverInfo builds the scope on the drive
    /// behind the IOscilloScopeFunction; setting DbModel shows a saved scope file read-only. The
    /// sampling engine calls back through IOscilloScopeHost from its own thread, and every such
    /// call is handed to the dispatcher.
    /// </summary>
    public partial class OscilloScopeHost : UserControl, IOscilloScopeHost
    {
        /// <summary>
        /// This drive link is shared by every scope this host builds, and its IsReady decides
        /// whether configurations are downloaded and runs may start.
        /// </summary>
        private readonly IOscilloScopeFunction func;
        /// <summary>
        /// The engine thread fills these through AddPoint and FlushCaches empties them on the UI
        /// thread, with one cache for each kind of channel.
        /// </summary>
        private readonly ChannelCache analogCache = new ChannelCache();
        private readonly ChannelCache digitalCache = new ChannelCache();
        /// <summary>
        /// The timer runs only during a run: StartSample starts it, and StopSample and the
        /// DriverInfo setter stop it.
        /// </summary>
        private readonly DispatcherTimer cacheTimer;
        private DriverInfo driverInfo;
        private DbModel dbModel;
        private ChartControl chart;
        private OscilloScopeInternal scope;
        private MainViewModel viewModel;
        /// <summary>
        /// This is the capture that receives points; while it is null, FlushCaches does nothing.
        /// </summary>
        private SampleHistoryViewModel currentHistory;
        /// <summary>
        /// A new source is created for each run, and its token is the engine's signal to stop.
        /// </summary>
        private CancellationTokenSource cancellation;

        public OscilloScopeHost(IOscilloScopeFunction func)
        {
            this.func = func;
            this.InitializeComponent();
            this.InitializeLanguage();

            // Background priority lets input and rendering go first, and the 100 ms interval
            // limits roll redraws to about ten a second.
            this.cacheTimer = new DispatcherTimer(DispatcherPriority.Background, this.Dispatcher) { Interval = TimeSpan.FromMilliseconds(100) };
            this.cacheTimer.Tick += (s, e) => this.FlushCaches();

            // One command both starts and stops a run, depending on IsRunning.
            this.Bind(Command.Sample, p => { if (this.viewModel.IsRunning) { this.StopSample(); } else { this.StartSample(); } });
            this.Bind(Command.Cursor, p => this.OpenCursorView());
            // Adapt only sets Range and Offset, so the chart is redrawn afterwards to show them.
            this.Bind(Command.Adapt, p => { this.Adapt(); this.chart.Refresh(); });
            this.Bind(Command.Reset, p => this.viewModel.ResetSampleCondition());
            this.Bind(Command.Enter, p => this.EnterCustomTimeRange());
            this.Bind(Command.PickColor, this.PickColor);
            this.Bind(Command.Clear, p => this.viewModel.ClearHistoryItem());
        }

        public IntPtr ParentWindow { get; set; }

        /// <summary>
        /// Connection string of the scope file, with {0} for its path.
        /// </summary>
        public string ConnectString { get; set; }

        /// <summary>
        /// Ends the names of the scope file's text columns in the host's language.
        /// </summary>
        public string MutilLangDbPostfix { get; set; }

        /// <summary>
        /// Setting it builds the scope for this drive, replacing any earlier one.
        /// </summary>
        public DriverInfo DriverInfo
        {
            get
            {
                return this.driverInfo;
            }

            set
            {
                // A running capture is cancelled before the scope is replaced; points still in the
                // caches are not flushed into it.
                if (this.viewModel != null && this.viewModel.IsRunning)
                {
                    this.cancellation.Cancel();
                    this.cacheTimer.Stop();
                }

                // The old engine is disposed before the new one is built; on the first build there
                // is none.
                this.scope?.Dispose();
                this.driverInfo = value;
                // A new chart each time means no traces or captures carry over from the previous
                // drive.
                this.chart = new ChartControl();
                this.ChartHost.Child = this.chart;
                this.scope = new OscilloScopeInternal(value, this.func);
                // Saved configurations live in one XML file under the user's application data
                // folder, shared by every drive series and bus type.
                var manager = new SampleConfigManager(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MotionStudio", "OscilloscopeConfig.xml"));
                var vm = new MainViewModel(this.chart, this.scope, manager, value);
                // The engine gets the same mutex name that StartSample checks with
                // IsHeldElsewhere.
                this.scope.MutexName = vm.MutexName;
                vm.Initialize();
                vm.EnableRefreshHistory = true;
                this.viewModel = vm;
                this.DataContext = vm;

                // Only a ready drive receives the configuration. After the download the drive
                // matches the view model, so the changed flag is cleared.
                if (this.func.IsReady)
                {
                    this.scope.DownloadSampleConfig(vm.AnalogChannels, vm.DigitalChannels, vm.TriggerSetup, vm.SampleModel);
                    vm.IsSampleConditionChanged = false;
                }
            }
        }

        /// <summary>
        /// Setting it shows a saved scope file: its drive, its configuration and its capture,
        /// read-only.
        /// </summary>
        public DbModel DbModel
        {
            get
            {
                return this.dbModel;
            }

            set
            {
                this.dbModel = value;
                // DriverInfo must be set first, because it builds the view model and chart used
                // below.
                this.DriverInfo = value.DriverInfo;

                var vm = this.viewModel;
                // The file's configuration is appended to the list, so the last index selects it.
                vm.AddSampleConfig(value.SampleConfig);
                vm.SelectedSampleConfigIndex = vm.SampleConfigList.Count - 1;

                // The file's drive is never ready, so the channels have not passed their
                // functions' decimal places and hex style to the chart.
                foreach (var channel in vm.AnalogChannels.Where(c => c.SelectedChannelFunction != null))
                {
                    this.chart.SetAnalogScale(channel.Index, channel.SelectedChannelFunction.Scale);
                    channel.DeciamlTypeIndex = channel.SelectedChannelFunction.IsHex ? 1 : 0;
                }

                // The capture is stamped with the file's drive time, and its index is the current
                // count, e.g. 0 when there are no captures yet.
                var history = new SampleHistoryViewModel(vm, true, vm.SampleHistory.Count, value.DriverInfo.Time, string.Empty);
                vm.SampleHistory.Add(history);
                this.ShowPoints(history.Index, value.AnalogDatas, value.DigitalDatas);
                if (!vm.DisableAutoAdapt)
                {
                    this.Adapt();
                }

                // Read-only is set last, after the configuration and points are in place.
                vm.IsReadOnly = true;
                vm.VersionVisiable = true;
                vm.CanEdit = false;
                this.chart.Refresh();
            }
        }

        /// <summary>
        /// Applies StringResource's current texts to the labels the host shows itself.
        /// </summary>
        public void InitializeLanguage()
        {
            // These resource keys are looked up by name from the XAML, so they must match it.
            this.Resources["StopText"] = StringResource.StopText;
            this.Resources["AxisText"] = StringResource.AxisText;
            this.Resources["NameText"] = StringResource.NameText;
            this.Resources["NumberText"] = StringResource.NumberText;
            this.Resources["TimeText"] = StringResource.TimeText;
            this.Resources["RemarkText"] = StringResource.RemarkText;
        }

        public void StartSample()
        {
            var vm = this.viewModel;
            // Nothing happens without a scope, when the view is read-only, during a run, or when
            // the drive link is not ready.
            if (vm == null || vm.IsReadOnly || vm.IsRunning || !this.func.IsReady)
            {
                return;
            }

            // If another program holds the sample RAM mutex, the user is warned and no run starts.
            if (IsHeldElsewhere(vm.MutexName))
            {
                this.ShowWarning(StringResource.RamMutexTip);
                return;
            }

            // AddPoints drops frames while IsRunning is false and writes into currentHistory, so
            // both are set before the engine starts.
            vm.IsRunning = true;
            vm.SampleProgress = 0;
            vm.ProgressVisiable = true;
            this.currentHistory = new SampleHistoryViewModel(vm, true, vm.SampleHistory.Count, DateTime.Now, string.Empty);
            vm.SampleHistory.Add(this.currentHistory);
            // The caches are told which channel indexes this run uses.
            this.analogCache.SetChannels(vm.AnalogChannels.Select(c => c.Index));
            this.digitalCache.SetChannels(vm.DigitalChannels.Select(c => c.Index));
            this.cancellation = new CancellationTokenSource();
            this.cacheTimer.Start();
            // A Progress<double> created on the UI thread posts its reports back to that thread,
            // so SampleProgress is set there.
            this.scope.Sample(this, vm.AnalogChannels, vm.DigitalChannels, vm.TriggerSetup, vm.SampleModel, new Progress<double>(p => vm.SampleProgress = p), this.cancellation.Token);
        }

        /// <summary>
        /// Ends the run and keeps what arrived; callable from any thread.
        /// </summary>
        public void StopSample()
        {
            // A call from another thread is queued to the dispatcher and returns without waiting
            // for it.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(this.StopSample));
                return;
            }

            var vm = this.viewModel;
            // A second stop, for example a user stop after AddPoints has already stopped the run,
            // is ignored.
            if (vm == null || !vm.IsRunning)
            {
                return;
            }

            // The engine and timer are stopped before the last flush, so every point cached so far
            // ends up in the capture.
            this.cancellation.Cancel();
            this.cacheTimer.Stop();
            this.FlushCaches();
            vm.IsRunning = false;
            vm.ProgressVisiable = false;
            vm.SampleProgress = 0;
            if (!vm.DisableAutoAdapt)
            {
                this.Adapt();
            }

            this.chart.Refresh();
        }

        /// <summary>
        /// A frame from the engine replaces the current capture's points; a run that is not
        /// continuous ends with it.
        /// </summary>
        public void AddPoints(Dictionary<int, List<int>> analogDatas, Dictionary<int, List<int>> digitalDatas)
        {
            // This runs on the engine's thread; the dictionaries are captured and used later on
            // the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var vm = this.viewModel;
                // Frames that were queued before a stop arrive after IsRunning is false and are
                // dropped here.
                if (vm == null || !vm.IsRunning)
                {
                    return;
                }

                this.ShowPoints(this.currentHistory.Index, analogDatas, digitalDatas);
                // A run continues only if continuous sampling is both chosen and enabled;
                // otherwise this frame is its last.
                if (vm.SampleModel.Continuous && vm.SampleModel.IsContinuousEnable)
                {
                    this.chart.Refresh();
                }
                else
                {
                    this.StopSample();
                }
            }));
        }

        /// <summary>
        /// A single point from a roll mode; the cache timer moves it to the chart.
        /// </summary>
        public void AddPoint(int index, int value, bool isAnalog)
        {
            (isAnalog ? this.analogCache : this.digitalCache).Add(index, value);
        }

        public void ShowWarning(string message)
        {
            // The message box is queued to the dispatcher, so the caller, often the engine thread,
            // is not blocked by it.
            this.Dispatcher.BeginInvoke(new Action(() =>
                Win32MessageBox.Show(this.ParentWindow, message, StringResource.WarningText, MessageBoxButton.OK, MessageBoxImage.Warning, StringResource.LangId)));
        }

        /// <summary>
        /// Whether another program holds the named mutex that guards the drive's sample RAM.
        /// </summary>
        private static bool IsHeldElsewhere(string name)
        {
            Mutex mutex;
            // If no mutex with this name exists, nobody can be holding it.
            if (!Mutex.TryOpenExisting(name, out mutex))
            {
                return false;
            }

            using (mutex)
            {
                try
                {
                    // WaitOne(0) polls without waiting; false means some other owner holds the
                    // mutex.
                    if (!mutex.WaitOne(0))
                    {
                        return true;
                    }
                }
                catch (AbandonedMutexException)
                {
                    // The holder ended without releasing it; this thread owns it now.
                }

                // The mutex was taken only to test it, so it is released at once.
                mutex.ReleaseMutex();
                return false;
            }
        }

        private void ShowPoints(int history, Dictionary<int, List<int>> analogDatas, Dictionary<int, List<int>> digitalDatas)
        {
            foreach (var pair in analogDatas)
            {
                // The capture's points are removed before adding, so each frame replaces the
                // previous one instead of appending to it.
                this.chart.RemovePoints(pair.Key, history, true);
                this.chart.AddPoints(pair.Key, history, pair.Value, true);
            }

            foreach (var pair in digitalDatas)
            {
                this.chart.RemovePoints(pair.Key, history, false);
                this.chart.AddPoints(pair.Key, history, pair.Value, false);
            }
        }

        /// <summary>
        /// Moves the points the roll modes cached into the current capture.
        /// </summary>
        private void FlushCaches()
        {
            var vm = this.viewModel;
            // Before the first run there is no capture, so timer ticks do nothing.
            if (vm == null || this.currentHistory == null)
            {
                return;
            }

            // Channels come from the view model, so only its current analog and digital channel
            // indexes are drained.
            this.FlushCache(this.analogCache, vm.AnalogChannels.Select(c => c.Index), true);
            this.FlushCache(this.digitalCache, vm.DigitalChannels.Select(c => c.Index), false);
            this.chart.Refresh();
        }

        private void FlushCache(ChannelCache cache, IEnumerable<int> channels, bool isAnalog)
        {
            foreach (var channel in channels)
            {
                var values = new List<int>();
                int value;
                // The loop takes at most the count read at the start and stops early if Remove
                // fails, so it ends even while AddPoint keeps adding.
                for (int count = cache.GetCount(channel); count > 0 && cache.Remove(channel, out value); count--)
                {
                    values.Add(value);
                }

                // Channels with nothing cached are skipped, so the chart gets no empty lists.
                if (values.Count > 0)
                {
                    this.chart.AddPoints(channel, this.currentHistory.Index, values, isAnalog);
                }
            }
        }

        /// <summary>
        /// Fits each visible analog channel to its points in the visible captures: the first
        /// available range that holds them in 8 divisions, and an offset that centres them.
        /// </summary>
        private void Adapt()
        {
            var vm = this.viewModel;
            // Only visible captures and selected analog channels are considered.
            var histories = vm.SampleHistory.Where(h => h.Visible).ToList();
            foreach (var channel in vm.AnalogChannels.Where(c => c.IsSelected))
            {
                var values = histories.SelectMany(h => this.GetValues(channel, h.Index)).ToList();
                // A channel with no points keeps its current range and offset.
                if (values.Count == 0)
                {
                    continue;
                }

                double max = values.Max();
                double min = values.Min();
                // For example, with ranges 50, 100 and 200 and values from 0 to 500, the spread is
                // 500; 50×8 = 400 is too small and 100×8 = 800 fits, so 100 is chosen. If no range
                // fits, the last one is used.
                channel.Range = channel.AvaliableRanges.Where(r => max - min <= r * 8).DefaultIfEmpty(channel.AvaliableRanges.Last()).First();
                // With max 500 and min 0 the offset is -250, which moves the middle of the points
                // to the centre.
                channel.Offset = -(max + min) / 2;
            }
        }

        /// <summary>
        /// An analog channel's points in a capture, in its shown unit.
        /// </summary>
        private IEnumerable<double> GetValues(AnalogChannelViewModel channel, int history)
        {
            // With Scale 2, a raw 1234 becomes 12.34; without a function the values are not
            // scaled.
            double scale = Math.Pow(10, channel.SelectedChannelFunction == null ? 0 : channel.SelectedChannelFunction.Scale);
            return this.chart.GetPoints(channel.Index, history, true).Select(p => p / scale);
        }

        /// <summary>
        /// Makes the typed point count the custom time range.
        /// </summary>
        private void EnterCustomTimeRange()
        {
            var vm = this.viewModel;
            double value;
            // The text is parsed in the current culture; text that is not a number, and values of
            // zero or less, are ignored.
            if (!double.TryParse(this.TimeRangeBox.Text, out value) || value <= 0)
            {
                return;
            }

            vm.UpdateCustomTimeRange(value);
            // The custom range is added to the list only once, however often it is entered.
            if (!vm.TimeRangeItems.Contains(vm.CustomTimeRange))
            {
                vm.TimeRangeItems.Add(vm.CustomTimeRange);
            }

            vm.SelectedTimeRangeItem = vm.CustomTimeRange;
            this.chart.SetPointRange(value);
            this.chart.Refresh();
        }

        private void PickColor(object channel)
        {
            using (var dialog = new System.Windows.Forms.ColorDialog())
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Only red, green and blue are kept, e.g. pure red becomes "#FF0000"; the alpha is
                // dropped.
                var color = string.Format("#{0:X2}{1:X2}{2:X2}", dialog.Color.R, dialog.Color.G, dialog.Color.B);
                // The parameter can be either kind of channel; anything else is ignored.
                var analog = channel as AnalogChannelViewModel;
                if (analog != null)
                {
                    analog.Color = color;
                }

                var digital = channel as DigitalChannelViewModel;
                if (digital != null)
                {
                    digital.Color = color;
                }
            }
        }

        private void OpenCursorView()
        {
            var cursor = new CursorStatisticsViewModel(this.chart);
            // The rows are recomputed whenever a cursor moves, and once now so the window opens
            // filled.
            cursor.PropertyChanged += this.OnCursorChanged;
            this.UpdateStatistics(cursor);
            var view = new CursorView { DataContext = cursor };
            // The view's owner is the host's native parent window, set through its handle.
            new System.Windows.Interop.WindowInteropHelper(view).Owner = this.ParentWindow;
            view.Show();
        }

        private void OnCursorChanged(object sender, PropertyChangedEventArgs e)
        {
            // This matches T1Position, T2Position, V1Position and V2Position.
            if (e.PropertyName.EndsWith("Position", StringComparison.Ordinal))
            {
                this.UpdateStatistics((CursorStatisticsViewModel)sender);
            }
        }

        /// <summary>
        /// Fills the cursor window's rows from the newest visible capture.
        /// </summary>
        private void UpdateStatistics(CursorStatisticsViewModel cursor)
        {
            var vm = this.viewModel;
            // The sample interval is read as milliseconds per point, the unit that the time
            // cursors use.
            double interval = vm.SampleModel.SelectedSampleRating;
            double t1 = cursor.T1Position;
            double t2 = cursor.T2Position;
            cursor.DependentInterval = Math.Abs(t2 - t1);
            // For example, cursors 4 ms apart give 1000/4 = 250; if the cursors coincide, the
            // result is 0 instead of a division by zero.
            cursor.DependentFrequence = cursor.DependentInterval > 0 ? 1000 / cursor.DependentInterval : 0;
            cursor.AnalogData.Clear();
            cursor.DigitalData.Clear();

            var history = vm.SampleHistory.LastOrDefault(h => h.Visible);
            // The rows stay empty when no capture is visible or the interval is not positive.
            if (history == null || interval <= 0)
            {
                return;
            }

            // Position of a time (ms) in a trace of the given length.
            Func<double, int, int> at = (time, count) => Math.Min(Math.Max((int)Math.Round(time / interval), 0), count - 1);
            // AnalogChannel is the channel whose range and offset position the value cursors on
            // screen.
            var scaleChannel = vm.AnalogChannel;
            foreach (var channel in vm.AnalogChannels.Where(c => c.IsSelected))
            {
                var values = this.GetValues(channel, history.Index).ToList();
                if (values.Count == 0)
                {
                    continue;
                }

                // For example, with an interval of 0.5, a time of 3.2 gives round(6.4) = 6, which
                // is clamped to 4 in a trace of 5 points.
                int first = at(Math.Min(t1, t2), values.Count);
                // The span includes both ends, e.g. cursor positions 2 and 5 take the 4 points 2,
                // 3, 4 and 5.
                var span = values.Skip(first).Take(at(Math.Max(t1, t2), values.Count) - first + 1).ToList();
                var function = channel.SelectedChannelFunction;

                // The value cursors stand at heights of the scale channel; each channel reads them
                // in its own range and offset.
                Func<double, double> height = v => scaleChannel == null ? v : ((v + scaleChannel.Offset) / scaleChannel.Range * channel.Range) - channel.Offset;
                // ValidValue is the root mean square, e.g. values 3 and 4 give √12.5 ≈ 3.54.
                // MotorTypes is 0-based while CurrentAxis is 1-based, hence CurrentAxis - 1.
                var row = new AnalogStatisticsViewModel
                {
                    Index = channel.Index,
                    Axis = channel.CurrentAxis,
                    Name = function == null ? null : function.FullName,
                    Unit = function == null ? null : (vm.MotorTypes[channel.CurrentAxis - 1] == MotorType.Lin ? function.LinUnit : function.RotUnit),
                    Brush = MainViewModel.StringToBrush(channel.Color),
                    T1 = values[at(t1, values.Count)],
                    T2 = values[at(t2, values.Count)],
                    Max = span.Max(),
                    Min = span.Min(),
                    Mean = span.Average(),
                    ValidValue = Math.Sqrt(span.Average(v => v * v)),
                    V1 = height(cursor.V1Position),
                    V2 = height(cursor.V2Position)
                };
                // The differences are second cursor minus first, so they can be negative.
                row.TDiff = row.T2 - row.T1;
                row.VDifference = row.V2 - row.V1;
                cursor.AnalogData.Add(row);
            }

            foreach (var channel in vm.DigitalChannels.Where(c => c.IsSelected))
            {
                // Digital points are raw bits and are not scaled.
                var bits = this.chart.GetPoints(channel.Index, history.Index, false);
                if (bits.Count == 0)
                {
                    continue;
                }

                cursor.DigitalData.Add(new Model.DigitalStatisticsViewModel
                {
                    Index = channel.Index,
                    Axis = channel.CurrentAxis,
                    Name = channel.SelectedChannelFunction == null ? null : channel.SelectedChannelFunction.Name,
                    Brush = MainViewModel.StringToBrush(channel.Color),
                    T1 = bits[at(t1, bits.Count)],
                    T2 = bits[at(t2, bits.Count)]
                });
            }
        }

        private void OnChartMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var vm = this.viewModel;
            if (vm == null)
            {
                return;
            }

            // Rolling forward narrows the view: a smaller point or value range.
            int delta = e.Delta > 0 ? -1 : 1;
            // Ctrl takes precedence over Shift: it changes the current analog channel's range,
            // while Shift moves to another channel.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (vm.AnalogChannel != null)
                {
                    vm.ScrollAnalogRange(delta);
                }
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                vm.ScrollAnalogChannel(delta);
            }
            else
            {
                vm.ScrollPointRange(delta);
            }

            // The event is marked handled, so ancestors' ordinary wheel handlers do not also
            // scroll.
            e.Handled = true;
        }

        /// <summary>
        /// A new configuration named from the text box, holding the current setup.
        /// </summary>
        private void OnAddSampleConfig(object sender, RoutedEventArgs e)
        {
            var vm = this.viewModel;
            // A blank name adds nothing.
            if (vm == null || string.IsNullOrWhiteSpace(this.SampleConfigNameBox.Text))
            {
                return;
            }

            var config = new SampleConfig { Name = this.SampleConfigNameBox.Text };
            foreach (var channel in vm.AnalogChannels)
            {
                // One ChannelConfig is added per channel, in channel order, so both lists match
                // the channel counts.
                config.AnalogConfig.Add(new ChannelConfig());
            }

            foreach (var channel in vm.DigitalChannels)
            {
                config.DigitalConfig.Add(new ChannelConfig());
            }

            // The view model fills the new configuration from the current setup, adds it to the
            // list, and the whole list is saved; Save leaves out the quick configuration and keeps
            // the other drives' entries.
            vm.SaveSampleConfigViewModel(config);
            vm.AddSampleConfig(config);
            vm.ConfigManager.Save(vm.SampleConfigList, vm.Info.DriverSeries, vm.Info.BusType);
        }

        private void OnSaveSampleConfig(object sender, RoutedEventArgs e)
        {
            this.viewModel?.UpdateSampleConfig();
        }

        /// <summary>
        /// Deletes the selected configuration; the quick configuration at index 0 stays.
        /// </summary>
        private void OnDeleteSampleConfig(object sender, RoutedEventArgs e)
        {
            var vm = this.viewModel;
            // Index 0 is the quick configuration and is never deleted; indexes outside the list
            // are ignored too.
            if (vm == null || vm.SelectedSampleConfigIndex <= 0 || vm.SelectedSampleConfigIndex >= vm.SampleConfigList.Count)
            {
                return;
            }

            vm.DeleteSampleConfig(vm.SampleConfigList[vm.SelectedSampleConfigIndex]);
            // The file is rewritten without the deleted configuration, and then the quick
            // configuration is selected.
            vm.ConfigManager.Save(vm.SampleConfigList, vm.Info.DriverSeries, vm.Info.BusType);
            vm.SelectedSampleConfigIndex = 0;
        }

        private void OnDeleteHistoryItem(object sender, RoutedEventArgs e)
        {
            this.viewModel?.DeleteHistoryItem();
        }

        /// <summary>
        /// Binds a command to this control; it does nothing until a scope is built.
        /// </summary>
        private void Bind(ICommand command, Action<object> execute)
        {
            // CanExecute is false while no view model exists, so commands are disabled until a
            // scope is built.
            this.CommandBindings.Add(new CommandBinding(command, (s, e) => execute(e.Parameter), (s, e) => e.CanExecute = this.viewModel != null));
        }
    }
}
