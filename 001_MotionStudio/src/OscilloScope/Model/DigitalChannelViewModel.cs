/*
 * Holds one digital channel's axis, sampled bit, colour, range, offset and visibility, and passes
 * each change on through the parent. Visibility and colour changes go straight to the chart and to
 * the parent's events. Axis and function changes mark the sample setup as changed and, when
 * allowed, send the channel to the drive through parent.ScopeService. While the parent is not
 * running, each handler redraws the chart at once.
 */
using MotionStudio.Controls.Chart;
using PropertyChanged;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// One digital channel of the scope. Like AnalogChannelViewModel, each belongs to one
    /// MainViewModel, which owns the chart and the sampling service, and PropertyChanged.Fody
    /// weaves the change notifications into its setters.
    /// </summary>
    public class DigitalChannelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every change handler dereferences parent, so a null parent is rejected here rather than
        /// failing later in a setter.
        /// </summary>
        public DigitalChannelViewModel(MainViewModel parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
        }

        /// <summary>
        /// Raised with the newly chosen axis when SelectedAxisIndex points at a valid one.
        /// </summary>
        public event EventHandler<AxisViewModel> AxisChanged;

        /// <summary>
        /// Index is the key used for this channel in every chart call and event. Setting it runs no
        /// handler, so the chart is not told when it changes.
        /// </summary>
        public int Index
        {
            get { return index; }
            set
            {
                if (index == value) { return; }
                index = value;
            }
        }
        private int index;

        public ObservableCollection<AxisViewModel> Axises
        {
            get { return axises; }
            set
            {
                if (object.Equals(Axises, value)) { return; }
                axises = value;
            }
        }
        private ObservableCollection<AxisViewModel> axises;

        /// <summary>
        /// This is a position in Axises, not an axis number. For example, if Axises holds axes 2
        /// and 3, index 1 makes CurrentAxis 3.
        /// </summary>
        public int SelectedAxisIndex
        {
            get { return selectedAxisIndex; }
            set
            {
                if (selectedAxisIndex == value) { return; }
                selectedAxisIndex = value;
                OnSelectedAxisChanged();
            }
        }
        private int selectedAxisIndex;

        /// <summary>
        /// The 1-based axis at SelectedAxisIndex, or -1 when the index lies outside Axises.
        /// </summary>
        public int CurrentAxis
        {
            get
            {
                // An empty Axises also yields -1, because no index passes this test.
                if (SelectedAxisIndex < 0 || SelectedAxisIndex >= Axises.Count)
                {
                    return -1;
                }
                return Axises[SelectedAxisIndex].Axis;
            }
        }

        public ObservableCollection<DigitalChannelFunction> ChannelFunctions
        {
            get { return channelFunctions; }
            set
            {
                if (object.Equals(ChannelFunctions, value)) { return; }
                channelFunctions = value;
            }
        }
        private ObservableCollection<DigitalChannelFunction> channelFunctions;

        public DigitalChannelFunction SelectedChannelFunction
        {
            get { return selectedChannelFunction; }
            set
            {
                // DigitalChannelFunction does not override Equals, so the comparison is by
                // reference. A different instance with the same Number still counts as a change
                // and is sent again.
                if (object.Equals(selectedChannelFunction, value)) { return; }
                selectedChannelFunction = value;
                OnSelectedChannelFunctionChanged();
            }
        }
        private DigitalChannelFunction selectedChannelFunction;

        public string Color
        {
            get { return color; }
            set
            {
                // The comparison is ordinal, so "#ff0000" replacing "#FF0000" counts as a change
                // and repaints the trace.
                if (string.Equals(color, value, StringComparison.Ordinal)) { return; }
                color = value;
                OnColorChanged();
            }
        }
        private string color;

        public double Range
        {
            get { return range; }
            set
            {
                if (range == value) { return; }
                range = value;
            }
        }
        private double range;

        public double Offset
        {
            get { return offset; }
            set
            {
                if (offset == value) { return; }
                offset = value;
            }
        }
        private double offset;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) { return; }
                isSelected = value;
                OnIsSelectedChanged();
            }
        }
        /// <summary>
        /// A new channel starts out shown.
        /// </summary>
        private bool isSelected = true;

        public bool CanEdit
        {
            get { return canEdit; }
            set
            {
                if (canEdit == value) { return; }
                canEdit = value;
            }
        }
        private bool canEdit = true;

        private void OnIsSelectedChanged()
        {
            // The chart's visibility is set first, then listeners are told, and only while idle is
            // the chart redrawn to show the change.
            parent.Chart.SetDigitalVisiable(Index, IsSelected);
            parent.RaiseChannelVisibleChanged(new ChannelVisibleChangedEventArgs(Index, true, IsSelected));
            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        private void OnColorChanged()
        {
            // The same brush object goes to the event and to the chart, so both see the same
            // colour.
            var brush = MainViewModel.StringToBrush(Color);
            parent.RaiseChannelColorChanged(new ChannelColorChangedEventArgs(Index, brush, true));
            parent.Chart.SetDigitalBrush(Index, brush);
            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        private void OnSelectedAxisChanged()
        {
            // As for analog channels, even a switch to an invalid axis marks the setup as changed.
            parent.IsSampleConditionChanged = true;

            if (CurrentAxis < 0)
            {
                return;
            }

            // Listeners get the chosen AxisViewModel itself, including its CanSelectAll flag.
            AxisChanged?.Invoke(this, Axises[SelectedAxisIndex]);

            // The function stays, so the channel is sent again here for the new axis.
            OnSelectedChannelFunctionChanged();
        }

        /// <summary>
        /// The new function is always stored by the setter; it reaches the drive only when the
        /// service is ready and the parent is not read-only.
        /// </summary>
        private void OnSelectedChannelFunctionChanged()
        {
            // No function is chosen, so there is nothing to send.
            if (SelectedChannelFunction == null)
            {
                return;
            }
            // Unlike an axis change, a function change made while offline or read-only does not
            // set IsSampleConditionChanged.
            if (!parent.ScopeService.IsReady || parent.IsReadOnly)
            {
                return;
            }

            parent.IsSampleConditionChanged = true;
            // The whole view model is passed, so the service reads the current axis and function
            // from it at send time.
            parent.ScopeService.SetChannel(this);

            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        private readonly MainViewModel parent;

        /// <summary>
        /// field: puts NonSerialized on the event's delegate field, so serializing this object does
        /// not try to serialize its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
