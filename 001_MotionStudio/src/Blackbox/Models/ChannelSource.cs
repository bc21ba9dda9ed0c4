/*
 * Holds one data channel's description: index, name, unit strings for linear and rotary motors,
 * decimal scale and support flags. FullName starts equal to Name and is rebuilt by UpdateFullName
 * once the motor type is known, which chooses the unit to append.
 */
namespace MotionStudio.Blackbox.Models
{
    /// <summary>
    /// 表示数据通道
    /// </summary>
    public class ChannelSource
    {
        /// <summary>
        /// Shared default instance made with the parameterless constructor, so it carries index 0
        /// and the empty-text name.
        /// </summary>
        public static readonly ChannelSource Null = new ChannelSource();

        /// <summary>
        /// 初始化ChannelSource类的新实例
        /// </summary>
        public ChannelSource()
        {
            this.Number = 0;
            this.Name = MotionStudio.Resource.StringResource.EmptyText;
            this.RotUnit = string.Empty;
            this.LinUnit = string.Empty;
            this.Scale = 0;
            this.DigitalBitSupport = false;
            this.NeedObjDicSupport = false;
            // Until UpdateFullName runs, the full name is just the name with no unit suffix.
            this.FullName = this.Name;
        }

        /// <summary>
        /// 通道索引
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 获取或设置通道名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置通道的单位
        /// </summary>
        public string RotUnit { get; set; }

        /// <summary>
        /// 位移单位
        /// </summary>
        public string LinUnit { get; set; }

        /// <summary>
        /// 获取或设置小数点位置
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// 获取或设置是否支持在数字(或位)指令中显示的支持通道
        /// </summary>
        public bool DigitalBitSupport { get; set; }

        /// <summary>
        /// 支持需要对象字典才能支持的指令
        /// </summary>
        public bool NeedObjDicSupport { get; set; }

        /// <summary>
        /// 通道全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 更新全称
        /// </summary>
        /// <param name="motorType">电机类型</param>
        public void UpdateFullName(int motorType)
        {
            // Motor type 1 selects the linear unit; every other value, including 0 and negatives,
            // selects the rotary unit.
            var unit = motorType == 1 ? this.LinUnit: this.RotUnit;
            // A null or empty unit leaves the plain name, so no empty "()" is appended; e.g. Name
            // "Speed", empty RotUnit and motor type 0 give "Speed".
            if (string.IsNullOrEmpty(unit))
            {
                this.FullName = this.Name;
                return;
            }
            // With Name "Speed", motor type 1 and LinUnit "mm" this gives "Speed(mm)".
            this.FullName = string.Format("{0}({1})", this.Name, unit);
        }
    }


}
