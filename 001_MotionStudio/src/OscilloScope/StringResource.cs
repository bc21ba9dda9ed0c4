/*
 * Holds each oscilloscope UI text as a static string with a built-in default, and replaces most of
 * them at run time through a language callback. InitializeLanguage allocates one unmanaged buffer
 * and asks the callback to fill it for each IDSTR_ id in turn. It turns each returned byte count
 * into a managed string and frees the buffer at the end. Texts that are read before that call, or
 * that it never requests, keep their defaults. Readers such as SampleModeConverter use these
 * members directly at use time, so a later reload changes what they see from then on.
 */
using MotionStudio.Blackbox;
using System;
using System.Runtime.InteropServices;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// All members are static, so one InitializeLanguage call sets the texts for every reader in
    /// the process, and a second call overwrites them all again.
    /// </summary>
    public class StringResource
    {
        /// <summary>
        /// The callback is invoked once per id with the id, the buffer pointer and the buffer size
        /// in bytes. Its return value is treated as the number of bytes it wrote into the buffer.
        /// </summary>
        public static void InitializeLanguage(GetLanguageString languageCallBack)
        {
            if (languageCallBack == null)
            {
                // The check runs before AllocHGlobal, so a null callback allocates nothing and
                // leaves every text at its default value.
                throw new ArgumentNullException("languageCallBack");
            }

            int sourceLength = 0;
            // 512 bytes hold at most 256 UTF-16 characters. The same block is reused for every id,
            // which works because each result is copied into a managed string before the next
            // callback overwrites it.
            IntPtr pLanguage = Marshal.AllocHGlobal(512);
            //1.UndefineText
            sourceLength = languageCallBack(IDSTR_UnDefine, pLanguage, 512);
            // PtrToStringAuto reads UTF-16 on Windows, so the byte count is halved to a character
            // count. A return of 8 yields 4 characters, and an odd count drops its last byte. A
            // return of 0 yields an empty string, replacing the default, and a negative count
            // makes the call throw.
            UndefinedText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //2.SampleSetupTabText
            sourceLength = languageCallBack(IDSTR_SampleSetupTabText, pLanguage, 512);
            // Each remaining lookup repeats the same call-then-copy step. Their order does not
            // affect the results, since every result is copied out before the next call reuses the
            // buffer.
            SampleSetupTabText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //3.SampleSetupText
            sourceLength = languageCallBack(IDSTR_SampleSetupText, pLanguage, 512);
            SampleSetupText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //4.SampleModeText
            sourceLength = languageCallBack(IDSTR_SampleModeText, pLanguage, 512);
            SampleModeText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //5.SampleIntervalText
            sourceLength = languageCallBack(IDSTR_SampleIntervalText, pLanguage, 512);
            SampleIntervalText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //6.ContinuousSampleText
            sourceLength = languageCallBack(IDSTR_ContinuousSampleText, pLanguage, 512);
            ContinuousSampleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //7.TriggerConditionText
            sourceLength = languageCallBack(IDSTR_TriggerConditionText, pLanguage, 512);
            TriggerConditionText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //8.TriggerSourceText
            sourceLength = languageCallBack(IDSTR_TriggerSourceText, pLanguage, 512);
            TriggerSourceText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //9.TriggerModeText
            sourceLength = languageCallBack(IDSTR_TriggerModeText, pLanguage, 512);
            TriggerModeText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //10.TriggerThresholdText
            sourceLength = languageCallBack(IDSTR_TriggerThresholdText, pLanguage, 512);
            TriggerThresholdText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //11.TriggerPositionText
            sourceLength = languageCallBack(IDSTR_TriggerPositionText, pLanguage, 512);
            TriggerPositionText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //12.AnalogChannelText
            sourceLength = languageCallBack(IDSTR_AnalogChannelText, pLanguage, 512);
            AnalogChannelText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //13.DigitalChannelText
            sourceLength = languageCallBack(IDSTR_DigitalChannelText, pLanguage, 512);
            DigitalChannelText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //14.ShowScaleText
            sourceLength = languageCallBack(IDSTR_ShowScaleText, pLanguage, 512);
            ShowScaleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //15.ScaleText
            sourceLength = languageCallBack(IDSTR_ScaleText, pLanguage, 512);
            ScaleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //16.OffsetText
            sourceLength = languageCallBack(IDSTR_OffsetText, pLanguage, 512);
            OffsetText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //17.ChannelSetupTabText
            sourceLength = languageCallBack(IDSTR_ChannelSetupTabText, pLanguage, 512);
            ChannelSetupTabText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //18.HistorySampleText
            sourceLength = languageCallBack(IDSTR_HistorySampleText, pLanguage, 512);
            HistorySampleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //19.OverlapScopeText
            sourceLength = languageCallBack(IDSTR_OverlapScopeText, pLanguage, 512);
            OverlapScopeText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //20.NumberText
            sourceLength = languageCallBack(IDSTR_NumberText, pLanguage, 512);
            NumberText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //21.TimeText
            sourceLength = languageCallBack(IDSTR_TimeText, pLanguage, 512);
            TimeText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //22.RemarkText
            sourceLength = languageCallBack(IDSTR_Remark, pLanguage, 512);
            // RemarkText is fetched with IDSTR_Remark, whose name lacks the Text suffix most ids
            // use. Renaming either side must keep the pair matched.
            RemarkText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //23.ClearText
            sourceLength = languageCallBack(IDSTR_ClearText, pLanguage, 512);
            ClearText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //24.DeleteText
            sourceLength = languageCallBack(IDSTR_DeleteText, pLanguage, 512);
            DeleteText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //25.ValueScaleChText
            sourceLength = languageCallBack(IDSTR_ValueScaleChText, pLanguage, 512);
            ValueScaleChText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //26.TimeRangeText
            sourceLength = languageCallBack(IDSTR_TimeRangeText, pLanguage, 512);
            TimeRangeText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //27.SampleText
            sourceLength = languageCallBack(IDSTR_SampleText, pLanguage, 512);
            SampleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //28.CursorText
            sourceLength = languageCallBack(IDSTR_CursorText, pLanguage, 512);
            CursorText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //29.ResetSampleSetupText
            sourceLength = languageCallBack(IDSTR_ResetSampleSetupText, pLanguage, 512);
            ResetSampleSetupText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //30.AutoAdaptText
            sourceLength = languageCallBack(IDSTR_AutoAdaptText, pLanguage, 512);
            AutoAdaptText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //31.KeepChannelScale
            sourceLength = languageCallBack(IDSTR_KeepChannelScaleText, pLanguage, 512);
            // KeepChannelScaleText comes from IDSTR_KeepChannelScaleText, even though the numbered
            // comment above omits the suffix.
            KeepChannelScaleText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //32.AxisText
            sourceLength = languageCallBack(IDSTR_AxisText, pLanguage, 512);
            AxisText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //33.ChannelTriggerText
            sourceLength = languageCallBack(IDSTR_ChannelTriggerText, pLanguage, 512);
            ChannelTriggerText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //34
            sourceLength = languageCallBack(IDSTR_SingelFrameHighPrecisionText, pLanguage, 512);
            // These three texts are the labels SampleModeConverter shows and compares in both
            // directions. Reloading them changes which strings ConvertBack accepts.
            SingelFrameHighPrecisionText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //35
            sourceLength = languageCallBack(IDSTR_MultiFrameLowPrecisionText, pLanguage, 512);
            MultiFrameLowPrecisionText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //36
            sourceLength = languageCallBack(IDSTR_MultiFrameHighPrecisionText, pLanguage, 512);
            MultiFrameHighPrecisionText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //42.StopText
            sourceLength = languageCallBack(IDSTR_StopText, pLanguage, 512);
            StopText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //43.CursorViewTitle
            sourceLength = languageCallBack(IDSTR_CursorViewTitle, pLanguage, 512);
            CursorViewTitle = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //44.HorizontalAxisCursor
            sourceLength = languageCallBack(IDSTR_HorizontalAxisCursorText, pLanguage, 512);
            HorizontalAxisCursorText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //45.VerticalAxisCursor
            sourceLength = languageCallBack(IDSTR_VerticalAxisCursorText, pLanguage, 512);
            VerticalAxisCursorText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //46.NameText
            sourceLength = languageCallBack(IDSTR_NameText, pLanguage, 512);
            NameText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //47.AnalogText
            sourceLength = languageCallBack(IDSTR_AnalogText, pLanguage, 512);
            AnalogText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //48.DigitalText
            sourceLength = languageCallBack(IDSTR_DigitalText, pLanguage, 512);
            DigitalText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //49.Max
            sourceLength = languageCallBack(IDSTR_MaxText, pLanguage, 512);
            // Max, Min, Mean and EffectiveValue are filled from ids whose names end in Text, while
            // the property names do not.
            Max = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //50.Min
            sourceLength = languageCallBack(IDSTR_MinText, pLanguage, 512);
            Min = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //51.Mean
            sourceLength = languageCallBack(IDSTR_MeanText, pLanguage, 512);
            Mean = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //52.EffectiveValue
            sourceLength = languageCallBack(IDSTR_EffectiveValueText, pLanguage, 512);
            EffectiveValue = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //53错误
            sourceLength = languageCallBack(IDSTR_ErrorText, pLanguage, 512);
            // ErrorText, WarningText and RamMutexTip are assigned last, and they land in the
            // public fields declared after the properties.
            ErrorText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //54警告
            sourceLength = languageCallBack(IDSTR_WarningText, pLanguage, 512);
            WarningText = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            //55.RamMutexTip
            sourceLength = languageCallBack(IDSTR_RamMutexTip, pLanguage, 512);
            RamMutexTip = Marshal.PtrToStringAuto(pLanguage, sourceLength / 2);

            // The buffer is released only after the last lookup. By then every PtrToStringAuto
            // call above has already copied its text into a managed string.
            Marshal.FreeHGlobal(pLanguage);
        }
        
        /// <summary>
        /// The defaults below are the texts shown until InitializeLanguage replaces them, and they
        /// stay in place if it is never called.
        /// </summary>
        public static string UndefinedText { get; set; } = "未定义";

        public static string SampleSetupTabText { get; set; } = "采样设置";

        public static string SampleSetupText { get; set; } = "采样帧与精度";

        public static string SampleModeText { get; set; } = "模式";

        public static string SampleIntervalText { get; set; } = "采样间隔";

        public static string ContinuousSampleText { get; set; } = "连续采样";

        public static string TriggerConditionText { get; set; } = "触发条件";
        
        public static string TriggerSourceText { get; set; } = "触发源";

        public static string TriggerModeText { get; set; } = "触发模式";

        public static string TriggerThresholdText { get; set; } = "触发阈值";

        public static string TriggerPositionText { get; set; } = "触发位置";

        public static string AnalogChannelText { get; set; } = "模拟通道";

        public static string DigitalChannelText { get; set; } = "数字通道";
        
        public static string ShowScaleText { get; set; } = "显示刻度";

        public static string ScaleText { get; set; } = "分度值";

        public static string OffsetText { get; set; } = "偏移量";

        public static string ChannelSetupTabText { get; set; } = "通道设置";

        public static string HistorySampleText { get; set; } = "历史波形";

        public static string OverlapScopeText { get; set; } = "重叠波形";

        public static string NumberText { get; set; } = "编号";

        public static string TimeText { get; set; } = "时间";

        public static string RemarkText { get; set; } = "备注";

        public static string ClearText { get; set; } = "清空";

        public static string DeleteText { get; set; } = "删除";

        public static string ValueScaleChText { get; set; } = "刻度CH";

        public static string TimeRangeText { get; set; } = "时间轴范围";

        public static string SampleText { get; set; } = "采集";

        public static string CursorText { get; set; } = "游标";

        public static string ResetSampleSetupText { get; set; } = "重置采样设置";

        public static string AutoAdaptText { get; set; } = "自适应";

        public static string KeepChannelScaleText { get; set; } = "保持通道显示比例";

        public static string AxisText { get; set; } = "轴";

        public static string ChannelTriggerText { get; set; } = "通道触发";
        
        /// <summary>
        /// The property keeps this spelling, and so does its id. SampleModeConverter refers to it
        /// by this exact name in both Convert and ConvertBack.
        /// </summary>
        public static string SingelFrameHighPrecisionText { get; set; } = "单帧高精度";

        public static string MultiFrameLowPrecisionText { get; set; } = "多帧低精度";

        public static string MultiFrameHighPrecisionText { get; set; } = "多帧高精度";

        public static string StopText { get; set; } = "停止";
        
        public static string CursorViewTitle { get; set; } = "示波器游标";

        public static string HorizontalAxisCursorText { get; set; } = "横坐标游标";

        public static string VerticalAxisCursorText { get; set; } = "纵坐标游标";

        public static string NameText { get; set; } = "名称";

        public static string AnalogText { get; set; } = "模拟量";

        public static string DigitalText { get; set; } = "数字量";

        /// <summary>
        /// Filled from IDSTR_MaxText by InitializeLanguage; Min, Mean and EffectiveValue follow the
        /// same naming pattern.
        /// </summary>
        public static string Max { get; set; } = "最大值";

        public static string Min { get; set; } = "最小值";

        public static string Mean { get; set; } = "平均值";

        public static string EffectiveValue { get; set; } = "有效值";

        /// <summary>
        /// SampleConfiguration through Tips are not requested by InitializeLanguage, and neither is
        /// LangId. They keep these defaults unless some caller assigns them directly.
        /// </summary>
        public static string SampleConfiguration { get; set; } = "采样配置";

        public static string Settings { get; set; } = "设置";

        public static string Comment { get; set; } = "说明";

        public static string Custom { get; set; } = "自定义";

        public static string Dec { get; set; } = "十进制";

        public static string Hex { get; set; } = "十六进制";

        public static string OpenFileFail { get; set; } = "打开文件失败";

        public static string Tips { get; set; } = "提示";

        /// <summary>
        /// Language id passed to message boxes; 0 lets the system choose.
        /// </summary>
        public static ushort LangId { get; set; } = 0;

        /// <summary>
        /// Unlike the properties above, these three are public fields. They are overwritten by
        /// InitializeLanguage in the same way, but property-path data bindings cannot target
        /// fields.
        /// </summary>
        public static string ErrorText = "错误";

        public static string WarningText = "警告";

        /// <summary>
        /// Default text for RamMutexTip, kept only if InitializeLanguage is never called or the
        /// callback is never reached.
        /// </summary>
        public static string RamMutexTip = "正在读取数据，请稍后采集数据";

        /* string id define*/
        public static uint IDSTR_UnDefine = 39050u;

        /// <summary>
        /// These ids are passed to the callback by InitializeLanguage, one per text. They are
        /// mutable statics, so assigning a different id before InitializeLanguage runs changes
        /// which text is loaded. Changing one afterwards has no effect until the next call.
        /// </summary>
        public static uint IDSTR_SampleSetupTabText = 41125u;
        public static uint IDSTR_SampleSetupText = 41126u;
        public static uint IDSTR_SampleModeText = 41127u;
        public static uint IDSTR_SampleIntervalText = 41120u;
        public static uint IDSTR_ContinuousSampleText = 41128u;
        public static uint IDSTR_TriggerConditionText = 41129u;
        public static uint IDSTR_TriggerSourceText = 41116u;
        public static uint IDSTR_TriggerModeText = 41117u;
        public static uint IDSTR_TriggerThresholdText = 41118u;
        public static uint IDSTR_TriggerPositionText = 41130u;
        public static uint IDSTR_AnalogChannelText = 41131u;
        public static uint IDSTR_DigitalChannelText = 41132u;
        public static uint IDSTR_ShowScaleText = 41133u;
        public static uint IDSTR_ScaleText = 41134u;
        public static uint IDSTR_OffsetText = 41135u;
        public static uint IDSTR_ChannelSetupTabText = 41136u;
        public static uint IDSTR_HistorySampleText = 41137u;
        public static uint IDSTR_OverlapScopeText = 41138u;
        public static uint IDSTR_NumberText = 41139u;
        public static uint IDSTR_TimeText = 41140u;
        public static uint IDSTR_Remark = 41141u;
        public static uint IDSTR_ClearText = 41142u;
        /// <summary>
        /// Each id is a fixed value rather than being derived from its position. Reordering these
        /// declarations or the lookups changes nothing; only the value assigned to each name
        /// matters.
        /// </summary>
        public static uint IDSTR_DeleteText = 39055u;
        public static uint IDSTR_ValueScaleChText = 41143u;
        public static uint IDSTR_TimeRangeText = 41144u;
        public static uint IDSTR_SampleText = 41145u;
        public static uint IDSTR_CursorText = 41146u;
        public static uint IDSTR_ResetSampleSetupText = 41147u;
        public static uint IDSTR_AutoAdaptText = 41148u;
        public static uint IDSTR_KeepChannelScaleText = 41149u;
        public static uint IDSTR_AxisText = 39063u;
        public static uint IDSTR_ChannelTriggerText = 41150u;
        public static uint IDSTR_SingelFrameHighPrecisionText = 41151u;
        public static uint IDSTR_MultiFrameLowPrecisionText = 41152u;
        public static uint IDSTR_MultiFrameHighPrecisionText = 41153u;

        /// <summary>
        /// IDSTR_StopText and the ids after it feed the lookups that follow the sample-mode texts
        /// in InitializeLanguage.
        /// </summary>
        public static uint IDSTR_StopText = 40706u;

        public static uint IDSTR_CursorViewTitle = 41154u;
        public static uint IDSTR_HorizontalAxisCursorText = 41155u;
        public static uint IDSTR_VerticalAxisCursorText = 41156u;
        public static uint IDSTR_NameText = 40301u;
        public static uint IDSTR_AnalogText = 41157u;
        public static uint IDSTR_DigitalText = 41158u;
        public static uint IDSTR_MaxText = 41159u;
        public static uint IDSTR_MinText = 41160u;
        public static uint IDSTR_MeanText = 41161u;
        public static uint IDSTR_EffectiveValueText = 41162u;
        /// <summary>
        /// These two ids fill the ErrorText and WarningText fields rather than properties.
        /// </summary>
        public static uint IDSTR_ErrorText = 45250u;
        public static uint IDSTR_WarningText = 45251u;
        /// <summary>
        /// IDSTR_RamMutexTip is the last id requested. Adding a text means adding both an id here
        /// and a matching lookup in InitializeLanguage; otherwise the new member keeps its default.
        /// </summary>
        public static uint IDSTR_RamMutexTip = 41163u;
    }
}
