using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Newtonsoft.Json;

namespace GalsaNia.Core.WebServices
{
    /// <summary>
    /// The JSON converter of the web services, over Json.NET. Members the server leaves out or sends as null
    /// keep their values. The game's own converters read its prices (a shop price by its type, a balance price)
    /// and building types wherever they stand in the data.
    /// </summary>
    public class JsonDotNetConverter : IJsonConverter
    {
        private static readonly IList<JsonConverter> Converters = new List<JsonConverter>
        {
            new ShopPriceConverter(), new PriceConverter(), new BuildingTypeConverter()
        };

        private readonly JsonSerializerSettings _settings;

        public JsonDotNetConverter()
        {
            _settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                Converters = Converters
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
                ObjectCreationHandling = replaceCollections ? ObjectCreationHandling.Replace : ObjectCreationHandling.Auto,
                Converters = Converters
            };
            JsonConvert.PopulateObject(json, target, settings);
        }
    }
}
