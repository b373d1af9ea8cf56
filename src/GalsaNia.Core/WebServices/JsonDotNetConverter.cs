using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The JSON converter of the web services, over Json.NET. Members the server leaves out or sends as null
    /// keep their values.
    /// </summary>
    public class JsonDotNetConverter : IJsonConverter
    {
        private readonly JsonSerializerSettings _settings;

        public JsonDotNetConverter()
        {
            _settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }

        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        public void PopulateObject(object target, string json, bool replaceCollections)
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = _settings.NullValueHandling,
                MissingMemberHandling = _settings.MissingMemberHandling,
                ObjectCreationHandling = replaceCollections ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto
            };
            JsonConvert.PopulateObject(json, target, settings);
        }
    }
}
