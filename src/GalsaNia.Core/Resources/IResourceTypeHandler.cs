using System.Collections;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Takes the loaded data of one type of resource (texture, sound, prefab, manifest...).
    /// </summary>
    public interface IResourceTypeHandler
    {
        IEnumerator Handle(ResourceDefinition def, object data);
    }
}
