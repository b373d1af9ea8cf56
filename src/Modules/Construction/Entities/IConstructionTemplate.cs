namespace GalsaNia.Quatatia.Modules.Construction.Entities
{
    /// <summary>
    /// ConstructionTime is a duration in whole seconds, e.g. 3600 for one hour.
    /// </summary>
    public interface IConstructionTemplate
    {
        /// <summary>
        /// Gets construction time in seconds
        /// </summary>
        int ConstructionTime { get; }
    }
}
