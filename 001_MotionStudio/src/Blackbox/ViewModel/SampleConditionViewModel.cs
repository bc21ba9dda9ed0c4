/*
 * Presents the sampling settings of a blackbox record (cycle, data cover mode, trigger mode, error
 * code and trigger position) together with their label texts for binding. The PropertyChanged
 * weaver makes each property raise change notifications and calls OnTriggerModeChanged when
 * TriggerMode changes. That handler toggles the visibility of the parent's trigger condition and
 * of this model's error code, and is the only place the parent is used.
 */
using System;
using PropertyChanged;
using MotionStudio.Blackbox.ViewModel;
using MotionStudio.OscilloScope;

namespace MotionStudio.Blackbox.ViewModel
{
    [AddINotifyPropertyChangedInterface]
    public class SampleConditionViewModel
    {
        /// <summary>
        /// Null when the parameterless constructor was used, while OnTriggerModeChanged
        /// dereferences it.
        /// </summary>
        private readonly BlackboxViewModel parent;

        public SampleConditionViewModel()
        {

        }

        public SampleConditionViewModel(BlackboxViewModel parent, double cycle, int dataCoverMode, int triggerMode, int errorCode, string dataCoverModeRemark, string triggerModeRemark, bool errorCodeVisiable, int triggerPosition)
        {
            // The parent is checked and stored before TriggerMode is assigned, because the woven
            // setter may run OnTriggerModeChanged, which reads it.
            if (parent == null) { throw new ArgumentNullException("parent"); }
            this.parent = parent;
            this.Cycle = cycle;
            this.DataCoverMode = dataCoverMode;
            this.TriggerMode = triggerMode;
            this.ErrorCode = errorCode;
            this.DataCoverModeRemark = dataCoverModeRemark;
            this.TriggerModeRemark = triggerModeRemark;
            // Assigned after TriggerMode, so this argument overrides any error-code visibility set
            // by OnTriggerModeChanged during construction.
            this.ErrorCodeVisiable = errorCodeVisiable;
            this.TriggerPosition = triggerPosition;

            // Label texts are read from the resources once, here.
            this.SampleIntervalText = Resource.StringResource.SampleIntervalText;
            this.DataCoverModeText = Resource.StringResource.DataCoverModeText;
            this.TriggerModeText = Resource.StringResource.TriggerModeText;
            this.ErrorCodeText = Resource.StringResource.ErrorCodeText;
            this.TriggerPositonText = Resource.StringResource.TriggerPositionText;
        }

        /// <summary>
        /// 获取采样周期
        /// </summary>
        public double Cycle { get; set; }

        /// <summary>
        /// 获取数据覆盖模式
        /// </summary>
        public int DataCoverMode { get;set; }


        /// <summary>
        /// 获取数据覆盖模式的备注(可选)
        /// </summary>
        public string DataCoverModeRemark { get; set; }

        /// <summary>
        /// 获取触发模式
        /// </summary>
        public int TriggerMode { get; set; }

        /// <summary>
        /// 获取触发模式的备注(可选)
        /// </summary>
        public string TriggerModeRemark { get; set; }

        /// <summary>
        /// 获取错误代码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 获取错误显示状态
        /// </summary>
        public bool ErrorCodeVisiable { get; set; }

        /// <summary>
        /// 获取触发位置
        /// </summary>
        public int TriggerPosition { get; set; }

        /// <summary>
        /// 采样间隔的说明文字
        /// </summary>
        public string SampleIntervalText { get; set; }
        /// <summary>
        /// 数据覆盖模式说明文字
        /// </summary>
        public string DataCoverModeText { get; set; }
        /// <summary>
        /// 触发模式说明文字
        /// </summary>
        public string TriggerModeText { get; set; }
        /// <summary>
        /// 错误代码说明文字
        /// </summary>
        public string ErrorCodeText { get; set; }
        /// <summary>
        /// 触发位置说明文字
        /// </summary>
        public string TriggerPositonText { get; set; }


        /// <summary>
        /// 触发模式状态变化处理
        /// </summary>
        protected virtual void OnTriggerModeChanged()
        {
            // Without a trigger condition the method returns before touching either flag, so
            // ErrorCodeVisiable also keeps its value.
            if (this.parent.TriggerCondition == null) { return; }
            // Only mode 3 shows the trigger condition and only mode 2 shows the error code; e.g.
            // mode 3 shows the condition and hides the error code, and mode 0 hides both.
            this.parent.TriggerCondition.Visiable = this.TriggerMode == 3;
            this.ErrorCodeVisiable = this.TriggerMode == 2;
        }
    }

}
