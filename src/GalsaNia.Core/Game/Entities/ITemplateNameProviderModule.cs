namespace GalsaNia.Core.Game.Entities
{
    /// <summary>The module naming what an entity was made from: its type and template.</summary>
    public interface ITemplateNameProviderModule
    {
        GameEntityType GameEntityType { get; }

        string TemplateName { get; }
    }
}
