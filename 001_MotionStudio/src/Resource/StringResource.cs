namespace MotionStudio.Resource
{
    /// <summary>
    /// Display texts of the blackbox models, with Chinese defaults.
    /// </summary>
    public static class StringResource
    {
        public static string EmptyText { get; set; } = "无";

        public static string SampleIntervalText { get; set; } = "采样间隔";

        public static string DataCoverModeText { get; set; } = "数据覆盖模式";

        public static string TriggerModeText { get; set; } = "触发模式";

        public static string ErrorCodeText { get; set; } = "错误代码";

        public static string TriggerPositionText { get; set; } = "触发位置";

        public static string TriggerSourceText { get; set; } = "触发源";

        public static string TriggerThresholdText { get; set; } = "触发阈值";

        public static string TriggerEdgeText { get; set; } = "触发边沿";

        /// <summary>
        /// Names of the trigger source codes, indexed by code: 0 internal A/D sampler, 1 constant,
        /// 2 external A/D sampler, 3 external trigger signal.
        /// </summary>
        public static string[] TriggerSources { get; set; } = new[] { "内部A/D采样器", "常量", "外部A/D采样器", "外部触发信号" };

        /// <summary>
        /// Names of the edge codes, indexed by code: 0 rising, 1 falling.
        /// </summary>
        public static string[] TriggerEdges { get; set; } = new[] { "上升沿", "下降沿" };
    }
}
