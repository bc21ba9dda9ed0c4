/*
 * View models for one oscilloscope channel's settings, each turned into a ChannelConfig by
 * ToSampleConfig. The base class looks up the chosen axis through AxisIndex in Axises. The analog
 * and digital subclasses call the base first and then add the function number chosen by
 * FunctionIndex; the analog one also copies Is32Bit.
 */
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MotionStudio.OscilloScope.Model
{
    public class ChannelConfigViewModel : INotifyPropertyChanged
    {
        public ChannelConfigViewModel()
        {
        }

        public int Index { get; set; }

        public ObservableCollection<AxisViewModel> Axises { get; set; }

        public int AxisIndex { get; set; }

        public event EventHandler AxisChanged;

        protected virtual void OnAxisIndexChanged()
        {
            AxisChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Needs Axises to be assigned and AxisIndex to be a valid position in it, or the indexer
        /// throws. Subclasses call this first and fill in the rest of the returned object.
        /// </summary>
        public virtual ChannelConfig ToSampleConfig()
        {
            return new ChannelConfig()
            {
                Axis = Axises[AxisIndex].Axis
            };
        }

        #region INotifyPropertyChange
        /// <summary>
        /// 实现INotifyPropertyChange的接口需求。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

    public class AnalogChannelConfigViewModel : ChannelConfigViewModel
    {
        public AnalogChannelConfigViewModel()
        {
            Is32Bit = false;
        }

        public ObservableCollection<AnalogChannelFunction> AnalogFunctions { get; set; }

        public int FunctionIndex { get; set; }

        public bool Is32Bit { get; set; }

        public int GroupIndex { get; set; }

        public override ChannelConfig ToSampleConfig()
        {
            var result = base.ToSampleConfig();

            // FunctionIndex is a position in AnalogFunctions, not a function number; the stored
            // Function is that entry's Number.
            result.Function = AnalogFunctions[FunctionIndex].Number;
            result.Is32Bit = Is32Bit;

            return result;
        }

        /// <summary>
        /// Refreshes every function's full name for the current AxisIndex, always with
        /// MotorType.Rot. Does nothing until AnalogFunctions is assigned.
        /// </summary>
        public void UpdateFunction()
        {
            if (AnalogFunctions == null) return;

            foreach (var func in AnalogFunctions)
            {
                func.UpdateFullName(MotorType.Rot, AxisIndex);
            }
        }
    }

    public class DigitalChannelConfigViewModel : ChannelConfigViewModel
    {
        public DigitalChannelConfigViewModel()
        {
        }

        public ObservableCollection<DigitalChannelFunction> DigitalFunctions { get; set; }

        public int FunctionIndex { get; set; }

        public override ChannelConfig ToSampleConfig()
        {
            var result = base.ToSampleConfig();

            // Digital channels set only Function, so Is32Bit keeps its default of false.
            result.Function = DigitalFunctions[FunctionIndex].Number;
            return result;
        }
    }
}
