/*
 * Describes a channel that also occupies one bit of a digital command word, adding a bit position
 * and a display index to the base channel data. The base parameterless constructor runs first and
 * sets units, scale and FullName, then this constructor overwrites the identity fields.
 */
namespace MotionStudio.Blackbox.Models
{
    /// <summary>
    /// 表示数字量指令通道
    /// </summary>
    public class BitChannelSource : ChannelSource
    {
        /// <summary>
        /// 获取或设置用于显示的索引
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// 获取在数字量指令中的位索引
        /// </summary>
        public int BitIndex { get; set; }

        /// <summary>
        /// Shared placeholder with index 0, the empty-text name, both flags off and bit and display
        /// indexes 0; it hides ChannelSource.Null, so access through the derived type yields this
        /// instance.
        /// </summary>
        public static readonly BitChannelSource Null = new BitChannelSource(0, MotionStudio.Resource.StringResource.EmptyText, false, false, 0, 0);

        /// <summary>
        /// 初始化BitChannelSource类的新实例
        /// </summary>
        public BitChannelSource()
        {

        }

        /// <summary>
        /// 使用指定的参数初始化BitChannelSource类的新实例
        /// </summary>
        /// <param name="number">在通道列表中的索引</param>
        /// <param name="name">名称</param>
        /// <param name="digitalBitSupport">是否支持在数字量指令中显示</param>
        /// <param name="needObjDicSupport">需要对象字典支持才能实现读取的通道</param>
        /// <param name="bitIndex">在数字量指令中的位索引</param>
        /// <param name="displayIndex">用于显示的索引</param>
        public BitChannelSource(int number, string name, bool digitalBitSupport, bool needObjDicSupport, int bitIndex, int displayIndex)
        {
            // FullName is not assigned here and keeps the base constructor's empty-text value
            // until UpdateFullName is called.
            this.BitIndex = bitIndex;
            this.DisplayIndex = displayIndex;
            this.Number = number;
            this.Name = name;
            this.DigitalBitSupport = digitalBitSupport;
            this.NeedObjDicSupport = needObjDicSupport;
        }

        /// <summary>
        /// 返回此实例的字符串表示形式
        /// </summary>
        /// <returns>此实例的字符串表示形式</returns>
        public override string ToString()
        {
            // Joins name and display index with '>', e.g. Name "Pos" and DisplayIndex 3 give
            // "Pos>3".
            return string.Format("{0}>{1}", this.Name, this.DisplayIndex);
        }


    }
}
