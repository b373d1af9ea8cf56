/*
 * JSON creation converter for VOPrice that creates a fresh price for any non-empty object and
 * returns null for an empty one such as {}.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Payment
{
    public class PriceConverter : JsonCreationConverter<VOPrice>
    {
        protected override VOPrice Create(Type objectType, JObject jObject)
        {
            if (jObject.Count > 0)
            {
                return new VOPrice();
            }
            return null;
        }

        private bool FieldExists(string fieldName, JObject jObject)
        {
            // A missing or non-object "value" makes the field count as absent.
            var child = jObject["value"];
            if (!(child is JObject))
            {
                return false;
            }
            return !(((JObject)child)[fieldName] == null);
        }
    }
}
