using MotionStudio.OscilloScope;
using PropertyChanged;

namespace MotionStudio.Utility
{
    /// <summary>
    /// 表示一个包含数值和名称的视图模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [AddINotifyPropertyChangedInterface]
    public class ValueNameViewModel<T>
    {
        /// <summary>
        /// 初始化ValueNameViewModel的新实例
        /// </summary>
        public ValueNameViewModel()
        {

        }

        /// <summary>
        /// 使用指定的数值和名称初始化ValueNameViewModel的新实例
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="name">名称</param>
        public ValueNameViewModel(T value, string name)
        {
            // No checks; name may be null and is shown as-is.
            this.Value = value;
            this.Name = name;
        }

        #region Public Properties
        /// <summary>
        /// 获取数值
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// 获取名称
        /// </summary>
        public string Name { get; set; } 
        #endregion
    }
}
