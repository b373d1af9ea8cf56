namespace GalsaNia.Quatatia.Modules.Settings
{
    /// <summary>
    /// Max number of visitors
    /// </summary>
    public enum VisitorCap
    {
        /// <summary>
        /// No cap!
        /// </summary>
        None = 1,
        /// <summary>
        /// Values start at 1, so a zero-initialised field matches no named member.
        /// </summary>
        Medium = 2,
        High = 3
    }
}
