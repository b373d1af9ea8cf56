namespace GalsaNia.Quatatia.ValueObjects.ExtensionData
{
    /// <summary>
    /// Marks data that extends a value object (product template, user product ...), found by its type.
    /// </summary>
    public interface IExtensionData
    {
    }
}
