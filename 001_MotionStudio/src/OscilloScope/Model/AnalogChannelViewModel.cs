/*
 * Holds the settings of one analog oscilloscope channel (its axis, sampled function, range,
 * offset, color, number format and visibility) and passes each change on to the parent's chart
 * and, for sampling settings, to the parent's scope service. Each setter returns early when the
 * value is unchanged and otherwise calls a private On...Changed handler, so downstream calls
 * happen only on real changes. All handlers work through the one parent MainViewModel, and most
 * redraw the chart only while the parent is not running. Choosing an axis can reload the function
 * list for that axis's group and select its first function, and that selection sends the channel
 * setup when the service is ready and the parent is not read-only.
 */
using MotionStudio.Controls.Chart;
using MotionStudio.Resource;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace MotionStudio.OscilloScope.Model
{    
    /// <summary>
    /// Each channel belongs to one MainViewModel, which owns the chart and the sampling service.
    /// PropertyChanged.Fody weaves the change notifications into the property setters.
    /// </summary>
    public class AnalogChannelViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// A null parent throws at once, because every handler dereferences it. Setting groupIndex
        /// to -1 makes sure the first RefreshChannelFunctions call that finds a valid group loads
        /// that group's list.
        /// </summary>
        public AnalogChannelViewModel(MainViewModel parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            ShowScaleText = StringResource.ShowScaleText;
            ScaleText = StringResource.ScaleText;
            OffsetText = StringResource.OffsetText;
            CustomText = StringResource.Custom;
            // Predefined functions start visible, which overrides the field's default of false.
            IsPredefineFunctionsVisiable = true;

            groupIndex = -1;

            // The order matters: entry 0 is decimal and entry 1 is hex, which matches
            // DeciamlTypeIndex and IsShowHex.
            DecimalTypes = new List<string>();
            DecimalTypes.Add(StringResource.Dec);
            DecimalTypes.Add(StringResource.Hex);
        }



        /// <summary>
        /// CurrentAxis reads this list, so it must be set before an axis is selected or any
        /// axis-dependent member is used.
        /// </summary>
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



        public ObservableCollection<AnalogChannelFunction> ChannelFunctions
        {
            get { return channelFunctions; }
            set
            {
                if (object.Equals(ChannelFunctions, value)) { return; }
                channelFunctions = value;

            }
        }
        private ObservableCollection<AnalogChannelFunction> channelFunctions;


        /// <summary>
        /// The value starts true. A change shows or hides the channel on the chart and raises the
        /// parent's visible-changed event.
        /// </summary>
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
        private bool isSelected = true;


        /// <summary>
        /// Selects 32-bit rather than 16-bit sampling for this channel.
        /// </summary>
        public bool Is32Bit
        {
            get { return is32Bit; }
            set
            {
                if (is32Bit == value) { return; }

                is32Bit = value;
                OnIs32BitChanged();
            }
        }

        private bool is32Bit;



        /// <summary>
        /// Index is the key for every chart call, while the scope service gets Index - 1. For
        /// example, channel Index 2 is sent as channel 1.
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


        /// <summary>
        /// This is a position in Axises, not an axis number. The matching number comes from
        /// CurrentAxis.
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



        /// <summary>
        /// Gives -1 when the selected position is outside Axises. For example, SelectedAxisIndex 2
        /// with two entries gives -1, and so does any negative index.
        /// </summary>
        public int CurrentAxis
        {
            get
            {
                if (SelectedAxisIndex < 0 || SelectedAxisIndex >= Axises.Count)
                {
                    return -1;
                }
                return Axises[SelectedAxisIndex].Axis;
            }
        }


        /// <summary>
        /// Assigning a function equal to the current one does nothing, so the setup is not sent
        /// again.
        /// </summary>
        public AnalogChannelFunction SelectedChannelFunction
        {
            get { return selectedChannelFunction; }
            set
            {
                if (object.Equals(selectedChannelFunction, value)) { return; }
                
                selectedChannelFunction = value;
                
                OnSelectedChannelFunctionChanged();

            }
        }
        private AnalogChannelFunction selectedChannelFunction;

        public ObservableCollection<double> AvaliableRanges
        {
            get { return avaliableRanges; }
            set
            {
                if (object.Equals(AvaliableRanges, value)) { return; }
                avaliableRanges = value;
            }
        }
        private ObservableCollection<double> avaliableRanges;


        /// <summary>
        /// Defaults to 50. Values out of range are corrected in OnRangeChanged rather than rejected
        /// here.
        /// </summary>
        public double Range
        {
            get { return range; }
            set
            {
                if (range == value) { return; }
                range = value;
                OnRangeChanged();
            }
        }
        private double range = 50;
        

        public double Offset
        {
            get { return offset; }
            set
            {
                if (offset == value) { return; }
                offset = value;
                OnOffsetChanged();
            }
        }
        private double offset;


        public string Color
        {
            get { return color; }
            set
            {
                if (string.Equals(color, value, StringComparison.Ordinal)) { return; }
                color = value;
                OnColorChanged();
            }
        }
        private string color;

        public bool EnableShowTick
        {
            get { return enableShowTick; }
            set
            {
                if (enableShowTick == value) { return; }
                enableShowTick = value;
                OnShowTickChanged();
            }
        }
        private bool enableShowTick;

        public bool IsPredefineFunctionsVisiable
        {
            get { return isPredefineFunctionsVisiable; }
            set
            {
                if (isPredefineFunctionsVisiable == value) { return; }
                isPredefineFunctionsVisiable = value;
            }
        }
        private bool isPredefineFunctionsVisiable = false;

        public bool IsCustomChannel
        {
            get { return isCustomChannel; }
            set
            {
                if (isCustomChannel == value) { return; }
                isCustomChannel = value;
                OnIsCustomChannelChanged();
            }
        }
        private bool isCustomChannel;



        public bool IsCustomChannelEnable
        {
            get { return isCustomChannelEnable; }
            set
            {
                if (isCustomChannelEnable == value) { return; }
                isCustomChannelEnable = value;
                OnIsCustomChannelEnableChanged();
            }
        }
        private bool isCustomChannelEnable;

        public string ShowScaleText
        {
            get { return showScaleText; }
            set
            {
                if (string.Equals(showScaleText, value, StringComparison.Ordinal)) { return; }
                showScaleText = value;
            }
        }
        private string showScaleText;

        public string ScaleText
        {
            get { return scaleText; }
            set
            {
                if (string.Equals(scaleText, value, StringComparison.Ordinal)) { return; }

                scaleText = value;
            }
        }
        private string scaleText;


        public string OffsetText
        {
            get { return offsetText; }
            set
            {
                if (string.Equals(offsetText, value, StringComparison.Ordinal)) { return; }
                offsetText = value;
            }
        }
        private string offsetText;

        /// <summary>
        /// With no axis this returns the literal text "null". Otherwise it joins the resource label
        /// and the number, so axis 3 gives the label followed by " 3".
        /// </summary>
        public string AxisText
        {
            get 
            {
                if (CurrentAxis < 0)
                {
                    return "null";
                }
                return string.Format("{0} {1}", StringResource.AxisText, CurrentAxis); 
            }
        }
        

        public string CustomText
        {
            get { return customText; }
            set
            {
                if (string.Equals(customText, value, StringComparison.Ordinal)) { return; }
                customText = value;
            }
        }
        private string customText;

        public List<string> DecimalTypes
        {
            get { return decimalTypes; }
            set
            {
                if (object.Equals(decimalTypes, value)) { return; }
                decimalTypes = value;
            }
        }
        private List<string> decimalTypes;


        /// <summary>
        /// 0 means decimal and 1 means hex, matching the order of DecimalTypes.
        /// </summary>
        public int DeciamlTypeIndex
        {
            get { return deciamlTypeIndex; }
            set
            {
                if (deciamlTypeIndex == value) { return; }
                deciamlTypeIndex = value;
                OnDeciamlTypeIndexChanged();

            }
        }
        private int deciamlTypeIndex;

        public bool IsShowHex
        {
            get
            {
                // Any index above 0 counts as hex, not only 1.
                return DeciamlTypeIndex > 0;
            }
        }

        /// <summary>
        /// Writing the corrected value back runs this handler again through the setter, and that
        /// nested call sends the value to the chart. The outer call then returns so the chart is
        /// not set twice. For example, Range -5 is stored, replaced by 1, and the chart receives 1
        /// once.
        /// </summary>
        private void OnRangeChanged()
        {
            if (Range > int.MaxValue)
            {
                Range = int.MaxValue;
                return;
            }

            if (Range <= 0)
            {
                Range = 1;
                return;
            }

            parent.Chart.SetAnalogRange(Index, Range);

            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        /// <summary>
        /// Keeps Offset within the int range through the same re-entrant setter pattern as
        /// OnRangeChanged. For example, 3e9 becomes int.MaxValue before the chart sees it.
        /// </summary>
        private void OnOffsetChanged()
        {
            if (Offset > int.MaxValue)
            {
                Offset = int.MaxValue;
                return;
            }

            if (Offset < int.MinValue)
            {
                Offset = int.MinValue;
                return;
            }

            parent.Chart.SetAnalogOffset(Index, Offset);

            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        /// <summary>
        /// The chart's visibility is updated before listeners hear about the change, and the redraw
        /// comes last.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            parent.Chart.SetAnalogVisiable(Index, IsSelected);
            ChannelVisibleChangedEventArgs args = new ChannelVisibleChangedEventArgs(Index, false, IsSelected);
            parent.RaiseChannelVisibleChanged(args);
            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }


        }

        /// <summary>
        /// Nothing is applied without a function, or when the service is not ready, or when the
        /// parent is read-only.
        /// </summary>
        private void OnSelectedChannelFunctionChanged()
        {
            if (SelectedChannelFunction == null)
            {
                return;
            }
            if (!parent.ScopeService.IsReady || parent.IsReadOnly)
            {
                return;
            }
            // Setting DeciamlTypeIndex runs its own handler, which also updates the legend format
            // and may redraw. The chart's hex flag is then set again directly.
            DeciamlTypeIndex = SelectedChannelFunction.IsHex ? 1 : 0;
            parent.Chart.SetAnalogIsHex(Index, SelectedChannelFunction.IsHex);
            parent.Chart.SetAnalogScale(Index, SelectedChannelFunction.Scale);

            // Marks the sampling setup as changed before sending it. Channel and axis go out
            // zero-based, so Index 2 on axis 1 sends channel 1 and axis 0.
            parent.IsSampleConditionChanged = true;
            parent.ScopeService.SetChannle(Index - 1, SelectedChannelFunction.Number, Is32Bit, CurrentAxis - 1);

            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        /// <summary>
        /// This resends the whole channel setup with the current width and axis. It is skipped
        /// under the same conditions as a function change.
        /// </summary>
        private void OnIs32BitChanged()
        {
            if (SelectedChannelFunction == null)
            {
                return;
            }
            if (!parent.ScopeService.IsReady || parent.IsReadOnly)
            {
                return;
            }
            // Only the sampling setup is resent here. Chart scale and format are left alone
            // because the function has not changed.
            parent.IsSampleConditionChanged = true;
            parent.ScopeService.SetChannle(Index - 1, SelectedChannelFunction.Number, Is32Bit, CurrentAxis - 1);
        }

        /// <summary>
        /// Renames the existing functions for the current axis's motor type without reloading the
        /// list. A valid current axis is needed, because MotorTypes is read at CurrentAxis - 1, so
        /// axis 1 reads entry 0.
        /// </summary>
        public void UpdateChannelFunction()
        {
            int axis = CurrentAxis - 1;
            MotorType motorType = parent.MotorTypes[axis];

            foreach (AnalogChannelFunction function in ChannelFunctions)
            {
                function.UpdateFullName(motorType, axis);
            }
        }

        public void RefreshChannelFunctions()
        {
            // The motor type is read before the group check, so this also needs a valid current
            // axis.
            int axis = CurrentAxis - 1;
            MotorType motorType = parent.MotorTypes[axis];
            int groupIdx = parent.GetGroupIndex(CurrentAxis);


            // Without a group, the current list, selection and names stay as they are.
            if (groupIdx == -1)
            {
                return;
            }

            // The list is rebuilt only when the group differs from the one already loaded, so axes
            // of the same group share the list and keep their selection.
            if (groupIdx != groupIndex)
            {
                groupIndex = groupIdx;

                ChannelFunctions = new ObservableCollection<AnalogChannelFunction>(parent.GetGroupFunctions(CurrentAxis));

                // With an empty group, the selection from the previous group stays set.
                if (ChannelFunctions.Count > 0)
                {
                    // Selecting the first function runs OnSelectedChannelFunctionChanged, which
                    // sends the new setup.
                    SelectedChannelFunction = ChannelFunctions[0];
                }
            }


            // Names are refreshed in every case, because axes of one group can have different
            // motor types and numbers.
            foreach (AnalogChannelFunction function in ChannelFunctions)
            {
                function.UpdateFullName(motorType, axis);
            }


        }

        private void OnSelectedAxisChanged()
        {
            // The sampling setup is flagged as changed even when the new position has no axis.
            parent.IsSampleConditionChanged = true;

            if (CurrentAxis < 0)
            {
                return;
            }

            // The function is kept before the refresh so the comparison below can tell whether the
            // refresh replaced it.
            AnalogChannelFunction function = SelectedChannelFunction;
            RefreshChannelFunctions();

            // An axis of the same group keeps the selected function, whose setter then does not
            // send the channel, so it is sent here for the new axis.
            if (object.Equals(function, SelectedChannelFunction))
            {
                OnIs32BitChanged();
            }
        }

        private void OnColorChanged()
        {
            // The color string is turned into a brush twice: once for the event and once for the
            // chart. Listeners are told before the chart changes.
            ChannelColorChangedEventArgs args = new ChannelColorChangedEventArgs(Index, MainViewModel.StringToBrush(Color), false);
            parent.RaiseChannelColorChanged(args);
            parent.Chart.SetAnalogBrush(Index, MainViewModel.StringToBrush(Color));
            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }

        private void OnShowTickChanged()
        {
            // Enabling ticks makes this channel the parent's AnalogChannel. Disabling them leaves
            // that reference unchanged.
            if (EnableShowTick)
            {
                parent.AnalogChannel = this;
            }
        }

        private void OnIsCustomChannelChanged()
        {

            // The predefined list is hidden while a custom function is in use.
            IsPredefineFunctionsVisiable = !IsCustomChannel;

            if (IsCustomChannel)
            {
                // The current function is saved so that leaving custom mode can restore it.
                originSelectedFunction = SelectedChannelFunction;
                string analogChannelName = string.Format("{0}{1}", StringResource.AnalogChannelText, Index);
                SelectedChannelFunction = new AnalogChannelFunction(0, analogChannelName, analogChannelName, FunctionType.Standard, 0);
            }
            else
            {
                // Restores the function saved on entry, which sends it again if it differs from
                // the custom one.
                SelectedChannelFunction = originSelectedFunction;
            }
        }

        private void OnIsCustomChannelEnableChanged()
        {
            // Disabling custom channels forces custom mode off, which restores the saved function.
            // Enabling them changes nothing by itself.
            if (!IsCustomChannelEnable)
            {
                IsCustomChannel = false;
            }
            

        }

        private void OnDeciamlTypeIndexChanged()
        {

            // The format flag goes to both the chart values and the legend, so the two stay
            // consistent.
            parent.Chart.SetAnalogIsHex(Index, DeciamlTypeIndex > 0);
            parent.Chart.SetLegendHex(Index, true, DeciamlTypeIndex > 0);
            if (!parent.IsRunning)
            {
                parent.Chart.Refresh(ChartRefreshOperation.Refresh);
            }
        }


        /// <summary>
        /// Null until custom mode is first entered. Custom mode can only be left after being
        /// entered, so the setter's change check means it is always set first.
        /// </summary>
        private AnalogChannelFunction originSelectedFunction;
        private readonly MainViewModel parent;
        /// <summary>
        /// The group of the loaded ChannelFunctions. -1 means no group has been loaded yet.
        /// </summary>
        private int groupIndex;
        /// <summary>
        /// The field-targeted attribute keeps subscriber delegates out of binary serialization.
        /// </summary>
        [field: NonSerialized] 
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
