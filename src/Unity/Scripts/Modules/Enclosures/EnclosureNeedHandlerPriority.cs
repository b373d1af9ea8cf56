namespace GalsaNia.Quatatia.Modules.Enclosures
{
    /// <summary>
    /// Defines the Priority in which needs are handled
    /// </summary>
    public enum EnclosureNeedHandlerPriority
    {
        /// <summary>
        /// High is declared first, so it has the lowest numeric value, 0.
        /// </summary>
        High,
        Medium,
        Low
    }
}
