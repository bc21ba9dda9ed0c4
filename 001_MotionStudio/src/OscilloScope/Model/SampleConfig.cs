using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;


namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// a channel's config
    /// </summary>
    public class ChannelConfig
    {
        public int Axis
        {
            get; set;
        }

        public bool Is32Bit
        {
            get; set;
        }

        public int Function
        {
            get; set;
        }
    }

    /// <summary>
    /// a sample's config 
    /// </summary>
    public partial class SampleConfig : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// create a sample configuration with default values
        /// </summary>
        public SampleConfig()
        {
            // Every new instance gets a fresh Id, including one built by XmlSerializer. Id is not
            // serialized, so a reloaded configuration never keeps its saved Id.
            Id = Guid.NewGuid();
            // Name must stay non-null because GetHashCode calls Name.GetHashCode().
            Name = string.Empty;
            Description = string.Empty;
            Remark = string.Empty;
            // Clone iterates both lists, so neither may be null.
            AnalogConfig = new List<ChannelConfig>();
            DigitalConfig = new List<ChannelConfig>();
        }

        /// <summary>
        /// it is used when neither userconig nor ramconfig exist
        /// </summary>
        public static SampleConfig QuickConfig { get; } = new SampleConfig();

        /// <summary>
        /// Sample configuration ID
        /// </summary>
        [XmlIgnore]
        public Guid Id
        {
            get;
            set;
        }

        public int DriverSeries { get; set; }

        public int BusType { get; set; }

        /// <summary>
        /// Sample configuration name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// the description of the sample configuration
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// the remark of the sample configuration
        /// </summary>
        public string Remark
        {
            get;
            set;
        }

        /// <summary>
        /// SampleMode = 2 ,AD_0 SampleMode = 3,AD_1
        /// SampleMode = 4 , AD_0 & AD_1
        /// </summary>
        public int SampleMode
        {
            get;
            set;
        }

        /// <summary>
        /// Sample Interval (in Second)
        /// </summary>
        public double SampleInteval
        {
            get;
            set;
        }

        /// <summary>
        /// uint8 t: Condition sample signal source ，
        /// 0:Internal A/D sampler，
        /// 1:Constant，
        /// 2:External A/D sampler，
        /// 3:External trigger signal
        /// </summary>
        public int TriggerSource
        {
            get;
            set;
        }

        /// <summary>
        /// Condition sample trig condition
        /// </summary>
        public int TriggerCondition
        {
            get;
            set;
        }

        /// <summary>
        /// Condition sample mode
        /// </summary>
        public int TriggerMode
        {
            get;
            set;
        }
        /// <summary>
        /// Condition sample trigger level
        /// </summary>
        public int TriggerThreshold
        {
            get;
            set;
        }

        /// <summary>
        /// Condition sample pre-trigger position (%)
        /// </summary>
        public int TriggerPostion
        {
            get;
            set;
        }

        /// <summary>
        /// analog channel function configuration
        /// </summary>
        public List<ChannelConfig> AnalogConfig
        {
            get;
            set;
        }

        /// <summary>
        /// digital channel function configuration
        /// </summary>
        public List<ChannelConfig> DigitalConfig
        {
            get;
            set;
        }

        /// <summary>
        /// implement it so that copy an instance can be used
        /// </summary>
        public object Clone()
        {
            // Keep this in step with the property list. A property with no line here is reset to
            // its default in every copy.
            var obj = new SampleConfig();
            // The copy keeps the same Id, so it still identifies the same configuration.
            obj.Id = Id;
            obj.DriverSeries = DriverSeries;
            obj.BusType = BusType;
            obj.Name = Name;
            obj.Description = Description;
            obj.Remark = Remark;
            obj.SampleMode = SampleMode;
            obj.SampleInteval = SampleInteval;
            obj.TriggerSource = TriggerSource;
            obj.TriggerCondition = TriggerCondition;
            obj.TriggerMode = TriggerMode;
            obj.TriggerThreshold = TriggerThreshold;
            obj.TriggerPostion = TriggerPostion;

            // Channel entries are copied as new objects. Editing the copy's channels leaves the
            // original's untouched.
            foreach (ChannelConfig analogFunctions in AnalogConfig)
            {
                var item = new ChannelConfig();
                item.Axis = analogFunctions.Axis;
                item.Is32Bit = analogFunctions.Is32Bit;
                item.Function = analogFunctions.Function;

                obj.AnalogConfig.Add(item);
            }

            foreach (ChannelConfig digitalFunctions in DigitalConfig)
            {
                var item = new ChannelConfig();
                item.Axis = digitalFunctions.Axis;
                item.Is32Bit = digitalFunctions.Is32Bit;
                item.Function = digitalFunctions.Function;

                obj.DigitalConfig.Add(item);
            }

            return obj;
        }

        public override bool Equals(object obj)
        {
            // An argument that is not a SampleConfig is passed on as null.
            return Equals(obj as SampleConfig);
        }

        /// <summary>
        /// Equal when both have the same Id and Name, the two values GetHashCode uses.
        /// </summary>
        public bool Equals(SampleConfig other)
        {
            return !ReferenceEquals(other, null) && Id == other.Id && Name == other.Name;
        }

        public override int GetHashCode()
        {
            // The hash depends on Id and Name. Changing either while the instance is a dictionary
            // key or in a hash set makes it unfindable there.
            return Id.GetHashCode() | Name.GetHashCode();
        }

        /// <summary>
        /// A null left side equals only a null right side. Otherwise the left side's Equals
        /// decides.
        /// </summary>
        public static bool operator ==(SampleConfig lhs, SampleConfig rhs)
        {
            // 使用ReferenceEquals来比较是否都是空引用
            if (ReferenceEquals(lhs, null))
            {
                // 同样使用ReferenceEquals来比较是否都是空引用
                if (ReferenceEquals(rhs, null))
                {
                    // 都是空引用则返回相等
                    return true;
                }

                // 否则返回不等
                return false;
            }

            // 调用左边的 Equals
            return lhs.Equals(rhs);
        }

        public static bool operator !=(SampleConfig lhs, SampleConfig rhs)
        {
            return !(lhs == rhs);
        }
        #region INotifyPropertyChange
        /// <summary>
        /// 实现INotifyPropertyChange的接口需求。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
