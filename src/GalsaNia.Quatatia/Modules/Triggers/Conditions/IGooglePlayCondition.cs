namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    /// <summary>
    /// Marks a condition whose progress is also an achievement of the platform's games service.
    /// </summary>
    public interface IGooglePlayCondition
    {
    }
}
