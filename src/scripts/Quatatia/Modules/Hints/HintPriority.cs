namespace GalsaNia.Quatatia.Modules.Hints
{
    /// <summary>
    /// The different priority levels of the hint system
    /// </summary>
	public enum HintPriority
    {
        /// <summary>
        /// Ascending order: Low is 0 and each later member has a higher value.
        /// </summary>
        Low,
        Normal,
        Important,
        Tutorial,
        TutorialFinished
    };
}
