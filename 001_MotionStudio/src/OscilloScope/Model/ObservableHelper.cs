/*
 * Holds one PropertyChangedEventArgs per bindable property of the sample and trigger view models.
 * Those view models pass these shared instances to PropertyChanged instead of building new ones.
 * Each string must equal its property's name exactly, because bindings match on it; renaming a
 * property means changing its string here too.
 */
using System.ComponentModel;

namespace MotionStudio.OscilloScope.Model
{
    /// <summary>
    /// Shared event arguments for the properties of SampleViewModel and TriggerViewModel, so a
    /// change raises no new allocation.
    /// </summary>
    public static class ObservableHelper
    {
        /// <summary>
        /// These cover the sample-rate list and its selection.
        /// </summary>
        public static readonly PropertyChangedEventArgs SampleRatings = new PropertyChangedEventArgs("SampleRatings");
        public static readonly PropertyChangedEventArgs SelectedSampleRating = new PropertyChangedEventArgs("SelectedSampleRating");
        /// <summary>
        /// These cover the sample-mode list and its selection.
        /// </summary>
        public static readonly PropertyChangedEventArgs SampleModes = new PropertyChangedEventArgs("SampleModes");
        public static readonly PropertyChangedEventArgs SelectedSampleMode = new PropertyChangedEventArgs("SelectedSampleMode");
        /// <summary>
        /// Continuous is the requested continuous sampling, and IsContinuousEnable is whether it is
        /// currently allowed; the host needs both true to keep a run going.
        /// </summary>
        public static readonly PropertyChangedEventArgs Continuous = new PropertyChangedEventArgs("Continuous");
        public static readonly PropertyChangedEventArgs IsContinuousEnable = new PropertyChangedEventArgs("IsContinuousEnable");
        /// <summary>
        /// These three name the summary text properties of the sample setup.
        /// </summary>
        public static readonly PropertyChangedEventArgs SampleModeText = new PropertyChangedEventArgs("SampleModeText");
        public static readonly PropertyChangedEventArgs SampleIntervalText = new PropertyChangedEventArgs("SampleIntervalText");
        public static readonly PropertyChangedEventArgs ContinousSampleText = new PropertyChangedEventArgs("ContinousSampleText");
        /// <summary>
        /// The trigger setup has two source lists, and each has its own selection below.
        /// </summary>
        public static readonly PropertyChangedEventArgs TriggerSources0 = new PropertyChangedEventArgs("TriggerSources0");
        public static readonly PropertyChangedEventArgs TriggerSources1 = new PropertyChangedEventArgs("TriggerSources1");
        public static readonly PropertyChangedEventArgs TriggerModes = new PropertyChangedEventArgs("TriggerModes");
        public static readonly PropertyChangedEventArgs TriggerThreshold = new PropertyChangedEventArgs("TriggerThreshold");
        /// <summary>
        /// These cover the default trigger conditions and the conditions used when a channel is the
        /// trigger source.
        /// </summary>
        public static readonly PropertyChangedEventArgs DefaultTriggerConditions = new PropertyChangedEventArgs("DefaultTriggerConditions");
        public static readonly PropertyChangedEventArgs ChannelTriggerConditions = new PropertyChangedEventArgs("ChannelTriggerConditions");
        public static readonly PropertyChangedEventArgs SelectedTriggerSource0 = new PropertyChangedEventArgs("SelectedTriggerSource0");
        public static readonly PropertyChangedEventArgs SelectedTriggerSource1 = new PropertyChangedEventArgs("SelectedTriggerSource1");
        public static readonly PropertyChangedEventArgs SelectedTriggerMode = new PropertyChangedEventArgs("SelectedTriggerMode");
        /// <summary>
        /// Position pairs with IsPositionValid, which reports whether the current Position can be
        /// used.
        /// </summary>
        public static readonly PropertyChangedEventArgs Position = new PropertyChangedEventArgs("Position");
        public static readonly PropertyChangedEventArgs IsPositionValid = new PropertyChangedEventArgs("IsPositionValid");
        /// <summary>
        /// These four name the summary text properties of the trigger setup.
        /// </summary>
        public static readonly PropertyChangedEventArgs TriggerSourceText = new PropertyChangedEventArgs("TriggerSourceText");
        public static readonly PropertyChangedEventArgs TriggerModeText = new PropertyChangedEventArgs("TriggerModeText");
        public static readonly PropertyChangedEventArgs TriggerThresholdText = new PropertyChangedEventArgs("TriggerThresholdText");
        public static readonly PropertyChangedEventArgs TriggerPositionText = new PropertyChangedEventArgs("TriggerPositionText");
    }
}
