/*
 * Presents a trigger condition (source channel, threshold level and edge) with display texts for
 * source and edge and label texts for the view. SourceText and EdgeText are looked up by index in
 * resource arrays, falling back to the number itself when the index lies outside the array. The
 * Visiable flag is driven by SampleConditionViewModel when its trigger mode changes.
 */
using PropertyChanged;
using MotionStudio.Blackbox.ViewModel;
using MotionStudio.OscilloScope;

namespace MotionStudio.Blackbox.ViewModel
{
    /// <summary>
    /// 表示触发条件视图模型
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class TriggerConditionViewModel
    {
        /// <summary>
        /// Leaves the label texts null, and SourceText and EdgeText null until Source or Edge
        /// changes.
        /// </summary>
        public TriggerConditionViewModel()
        {

        }

        public TriggerConditionViewModel(int source, int level, int edge, bool visiable, string sourceRemark, string edgeRemark)
        {
            this.Source = source;
            this.Level = level;
            this.Edge = edge;
            this.Visiable = visiable;
            this.SourceRemark = sourceRemark;
            this.EdgeRemark = edgeRemark;

            this.TriggerSourceText = Resource.StringResource.TriggerSourceText;
            this.TriggerThresholdText = Resource.StringResource.TriggerThresholdText;
            this.TriggerEdgeText = Resource.StringResource.TriggerEdgeText;
            // Called explicitly because the woven setter reacts only to a changed value, so a
            // source or edge of 0 would otherwise leave its text null.
            this.OnSourceChanged();
            this.OnEdgeChanged();
        }

        /// <summary>
        /// 获取触发源通道
        /// </summary>
        public int Source { get; set; }
        
        /// <summary>
        /// 源变化处理
        /// </summary>
        private void OnSourceChanged()
        {
            // Negative or too-large indexes show the raw number; e.g. Source 9 with a five-entry
            // source list gives "9".
            if (this.Source >= MotionStudio.Resource.StringResource.TriggerSources.Length || this.Source < 0)
            {
                this.SourceText = this.Source.ToString();
                return;
            }

            // For an in-range index, e.g. 0, the text is the resource entry at that position.
            this.SourceText = MotionStudio.Resource.StringResource.TriggerSources[this.Source];
        }

        /// <summary>
        /// 触发源文本
        /// </summary>
        public string SourceText { get; set; }

        /// <summary>
        /// 触发源备注
        /// </summary>
        public string SourceRemark { get; set; }

        /// <summary>
        /// 获取触发阈值
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 获取边沿方式
        /// </summary>
        public int Edge { get; set; }

        /// <summary>
        /// 边沿变化处理
        /// </summary>
        private void OnEdgeChanged()
        {
            // Same bounds rule as for the source: an out-of-range edge such as -1 is shown as
            // "-1".
            if (this.Edge >= MotionStudio.Resource.StringResource.TriggerEdges.Length || this.Edge < 0)
            {
                this.EdgeText = this.Edge.ToString();
                return;
            }

            this.EdgeText = MotionStudio.Resource.StringResource.TriggerEdges[this.Edge];
        }

        /// <summary>
        /// 边沿文本
        /// </summary>
        public string EdgeText { get; set; }

        /// <summary>
        /// 边沿备注
        /// </summary>
        public string EdgeRemark { get; set; }

        /// <summary>
        /// 显示条件
        /// </summary>
        public bool Visiable { get; set; }


        /// <summary>
        /// 触发源说明文字
        /// </summary>
        public string TriggerSourceText { get; set; }
        /// <summary>
        /// 触发阈值说明文字
        /// </summary>
        public string TriggerThresholdText { get; set; }
        /// <summary>
        /// 触发边沿说明文字
        /// </summary>
        public string TriggerEdgeText { get; set; }
    }

}
