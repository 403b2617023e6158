using System.ComponentModel;

namespace HDD_Tools
{
    /// <summary>
    /// The video types a search can ask for. Each description is a Resource key, so the type box
    /// and the result list show the same words.
    /// </summary>
    public enum AlarmType
    {
        [Description("AllType")]
        All = 0,
        [Description("WPQUERY_REC_T_MANUAL")]
        Manual = 1,
        [Description("WPQUERY_REC_T_DATE")]
        Schedule = 2,
        [Description("MotionDetect")]
        MotionDetect = 3,
        [Description("AlarmInput")]
        AlarmInput = 4,
        [Description("CardNumberEvent")]
        CardNumber = 5,
        [Description("VideoLoss")]
        VideoLoss = 6,
        [Description("VideoCover")]
        VideoCover = 7,
        [Description("IntelligenceEvent")]
        IntelligentEvent = 11
    }
}
