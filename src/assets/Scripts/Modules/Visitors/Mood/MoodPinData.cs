/*
 * Payload of a mood pin: whether the mood went up, the reason, the reason's icon name and the new
 * mood type.
 */
namespace GalsaNia.Quatatia.Modules.Visitors.Mood
{
    public class MoodPinData
    {
        #region Properties

        public bool Increased { get; set; }
        public string ReasonIcon { get; set; }
        public MoodReason Reason { get; set; }
        public MoodType Type { get; set; }

        #endregion Properties
    }
}
