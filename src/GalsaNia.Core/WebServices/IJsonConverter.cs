/*
 * Writes an object, reads a new typed object, or fills an existing object in place.
 */
namespace GalsaNia.Core.WebServices
{
    public interface IJsonConverter
    {
        string SerializeObject(object value);
        T DeserializeObject<T>(string json);
        void PopulateObject(object target, string json, bool replaceCollections);
    }
}
