/*
 * Holds the user's state for one product (counts, a timestamp, flags and optional info) together
 * with the extension data attached to it. VOUserProductConverter builds it from JSON one property
 * at a time. Recognized names are parsed into properties, and every other property is kept in
 * ExtensionInfoToken. ProductTemplate is never read from JSON and must be set separately.
 * Extensions added through AddExtensionData get a back-reference to this product.
 */
using System;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using static GalsaNia.Core.WebServices.RemoteServices;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    [JsonConverter(typeof(VOUserProductConverter))]
    public class VOUserProduct : AbstractExtensionDataProvider<IUserProductExtension>, IUserProduct
    {
        #region variables and properties

        /// <summary>
        /// Collects the JSON properties the converter does not recognize; JsonIgnore keeps this
        /// field out of Json.NET serialization.
        /// </summary>
        [JsonIgnore]
        public JObject ExtensionInfoToken = new JObject();
        #endregion

        public MongoId Id { get; set; }

        public string ProductId { get; set; }

        public int Count { get; set; }

        public int XpCount { get; set; }

        public int BuyCount { get; set; }

        public EpochTime LastUpdated { get; set; }

        public bool IsNew { get; set; }      

        public int ExtendedBuyCount { get; set; }

        public IUserProductInfo Info { get; set; }

        public bool ManuallyUnlocked { get; set; }

        #region custom variables and methods

        /// <summary>
        /// Not filled by the converter; whoever creates the product must set it.
        /// </summary>
        public IProductTemplate ProductTemplate { get; set; }

        /// <summary>
        /// Null extensions are ignored; the back-reference is set before the base class stores the
        /// extension.
        /// </summary>
        public override void AddExtensionData(IUserProductExtension data)
        {
            if (data == null)
                return;

            data.UserProduct = this;
            base.AddExtensionData(data);
        }

        /// <summary>
        /// Info may be assigned only once, and a second call throws. A product whose JSON contained
        /// "info" already has Info set by the converter, so SetInfo throws for it.
        /// </summary>
        public void SetInfo(IUserProductInfo info)
        {
            //info should only be set once
            if (Info != null)
                throw new System.Exception("may not override existing info!");
            Info = info;
        }

        #endregion
    }

    #region helper

    internal class VOUserProductConverter : JsonCreationConverter<VOUserProduct>
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields a null product instead of an attempt to load an object.
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jo = JObject.Load(reader);
            VOUserProduct target = Create(objectType, jo);
            return target;
        }

        protected override VOUserProduct Create(Type objectType, JObject jObject)
        {
            var result = new VOUserProduct();

            foreach (JProperty property in jObject.Properties())
            {
                if (property.Name == "_id")
                {
                    // Passes the compact JSON text of the value, not its plain string form, so the
                    // MongoId deserializer sees the original token.
                    result.Id = Converter.DeserializeObject<MongoId>(property.Value.ToString(Formatting.None));
                }
                else if (property.Name == "product_id")
                {
                    result.ProductId = property.Value.ToString();
                }
                else if (property.Name == "count")
                {
                    // int.Parse on the token text throws FormatException for non-integer values;
                    // the other numeric fields behave the same way.
                    result.Count = int.Parse(property.Value.ToString());
                }
                else if (property.Name == "xp_count")
                {
                    result.XpCount = int.Parse(property.Value.ToString());
                }
                else if (property.Name == "buy_count")
                {
                    result.BuyCount = int.Parse(property.Value.ToString());
                }
                else if (property.Name == "last_updated")
                {
                    // The value is parsed as a long and wrapped in EpochTime.
                    result.LastUpdated = new EpochTime(long.Parse(property.Value.ToString()));
                }
                else if (property.Name == "extended_buy_count")
                {
                    result.ExtendedBuyCount = int.Parse(property.Value.ToString());
                }         
                else if (property.Name == "manually_unlocked")
                {
                    // A JSON boolean renders as "True" or "False", which bool.Parse accepts
                    // because it ignores case.
                    result.ManuallyUnlocked = bool.Parse(property.Value.ToString());
                }
                else if (property.Name == "info")
                {
                    // Deserialized through the shared Converter from the compact JSON text,
                    // targeting the IUserProductInfo interface type.
                    result.Info = Converter.DeserializeObject<IUserProductInfo> (property.Value.ToString(Formatting.None));
                }
                else
                {
                    // Unrecognized properties are kept for later handling instead of being
                    // dropped.
                    result.ExtensionInfoToken.Add(property);
                }
            }
            return result;
        }
    }
    #endregion
}
