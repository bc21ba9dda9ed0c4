using System;

namespace MotionStudio.Blackbox.Models
{
    /// <summary>
    /// 表示从黑匣子中读取得到的数据
    /// </summary>
    public class BlackboxItem
    {
        /// <summary>
        /// 获取或设置电机类型
        /// </summary>
        public Int32 MotorType { get; set; }

        /// <summary>
        /// 获取或设置采样间隔
        /// </summary>
        public double Cycle { get; set; }

        /// <summary>
        /// 采样周期的精度
        /// </summary>
        public int CyclePrecision { get; set; }

        /// <summary>
        /// 获取或设置数据覆盖模式
        /// </summary>
        public Int32 DataCoverMode { get; set; }

        /// <summary>
        /// 获取或设置数据覆盖模式的备注
        /// </summary>
        public string DataCoverModeRemark { get; set; }

        /// <summary>
        /// 获取或设置触发模式
        /// </summary>
        public Int32 TriggerMode { get; set; }

        /// <summary>
        /// 获取或设置触发模式的备注
        /// </summary>
        public string TriggerModeRemark { get; set; }
        /// <summary>
        /// 获取或设置错误代码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 获取或设置触发源
        /// </summary>
        public Int32 Source { get; set; }

        /// <summary>
        /// 获取或设置触发源的备注
        /// </summary>
        public string SourceRemark { get; set; }

        /// <summary>
        /// 获取或设置触发阈值
        /// </summary>
        public Int32 Level { get; set; }

        /// <summary>
        /// 获取或设置边沿方式
        /// </summary>
        public Int32 Edge { get; set; }

        /// <summary>
        /// 获取或设置边沿方式的备注
        /// </summary>
        public string EdgeRemark { get; set; }
        
        /// <summary>
        /// 获取或设置触发位置
        /// </summary>
        public Int32 Position { get; set; }

        /// <summary>
        /// 获取或设置通道数据
        /// </summary>
        public Int32[][] DataSet { get; set; }

        /// <summary>
        /// 初始化BlackboxItem的新实例
        /// </summary>
        public BlackboxItem()
        {

        }

        /// <summary>
        /// 使用指定的参数初始化BlackboxItem的新实例
        /// </summary>
        /// <param name="cycle">采样间隔</param>
        /// <param name="cyclePrecision">采样周期的精度</param>
        /// <param name="dataCoverMode">数据覆盖模式</param>
        /// <param name="triggerMode">触发模式</param>
        /// <param name="errorCode">错误代码</param>
        /// <param name="source">触发源</param>
        /// <param name="level">触发阈值</param>
        /// <param name="edge">边沿方式</param>
        /// <param name="position">触发位置</param>
        /// <param name="dataSet">通道数据</param>
        /// <param name="dataCoverModeRemark">数据覆盖模式的备注</param>
        /// <param name="triggerModeRemark">触发模式的备注</param>
        /// <param name="sourceRemark">触发源的备注</param>
        /// <param name="edgeRemark">边沿方式的备注</param>
        public BlackboxItem(double cycle, int cyclePrecision, Int32 dataCoverMode, Int32 triggerMode, Int32 errorCode,
            Int32 source, Int32 level, Int32 edge, Int32 position, Int32[][] dataSet,
            string dataCoverModeRemark, string triggerModeRemark,
            string sourceRemark, string edgeRemark)
        {
            // MotorType is not a constructor parameter, so it stays 0 here unless set afterwards;
            // it selects linear or rotary units in ChannelSource.UpdateFullName.
            this.Cycle = cycle;
            // Precision travels alongside Cycle so the sample interval can be formatted with the
            // intended number of decimals.
            this.CyclePrecision = cyclePrecision;
            this.DataCoverMode = dataCoverMode;
            this.TriggerMode = triggerMode;
            this.ErrorCode = errorCode;
            this.Source = source;
            this.Level = level;
            this.Edge = edge;
            // Position is kept as read; no range check against the length of the channel data is
            // made here.
            this.Position = position;
            // The array is stored by reference, so later changes by the caller are visible through
            // DataSet.
            this.DataSet = dataSet;
            this.DataCoverModeRemark = dataCoverModeRemark;
            this.TriggerModeRemark = triggerModeRemark;
            this.SourceRemark = sourceRemark;
            this.EdgeRemark = edgeRemark;
        }
    }
}
