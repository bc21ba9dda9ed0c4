using PropertyChanged;

namespace MotionStudio.Utility
{
    /// <summary>
    /// 表示一个可改名的文本视图模型
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class TextViewModel
    {
        /// <summary>
        /// 使用指定的名称初始化TextViewModel的新实例
        /// </summary>
        /// <param name="name">名称</param>
        public TextViewModel(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// 获取或设置名称
        /// </summary>
        public string Name { get; set; }
    }
}
