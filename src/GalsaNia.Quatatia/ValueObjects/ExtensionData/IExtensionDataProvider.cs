namespace GalsaNia.Quatatia.ValueObjects.ExtensionData
{
    /// <summary>
    /// A value object carrying extension data, looked up by type (AbstractExtensionDataProvider).
    /// </summary>
    public interface IExtensionDataProvider
    {
        bool HasExtensionData<T>();
        bool HasExtensionData<T>(out T extensionData);
        T GetExtensionData<T>();
    }
}
