using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Known keys map to properties, and every other key is kept in ExtensionInfoToken for
    /// extension data.
    /// </summary>
    [Serializable]

    // This converter converts each token in the json object individually (with the ExtensionConverter) instead of beein id different object types is deserialized
    [JsonConverter(typeof(VOProductTemplateConverter))]
    public class VOProductTemplate : AbstractExtensionDataProvider<IProductTemplateExtension>, IProductTemplate
    {
        #region constants and members

        public const string ICON_MATERIAL_MISSING = "icon_missing_materials";

        #endregion

        #region ExtensionInfo

        /// <summary>
        /// Holds the JSON properties the converter does not recognise. Not written back when
        /// serializing.
        /// </summary>
        [NonSerialized, JsonIgnore]
        public JObject ExtensionInfoToken = new JObject();

        #endregion

        public MongoId Id { get; set; }

        /// <summary>
        /// The categories for which the product appears in the shop
        /// </summary>
        public List<ProductCategory> Categories { get; set; }

        /// <summary>
        /// The skin of the product. Some skins do not appear
        /// in the shop directly but only in the sale dialogue
        /// </summary>
        public string Skin { get; set; }

        /// <summary>
        /// The minimum level which is required to use this
        /// product
        /// </summary>
        [JsonProperty("min_level")]
        public int MinLevel { get; set; }

        /// <summary>
        /// Rarity of the product
        /// </summary>
        [JsonProperty("rarity")]
        public ProductRarity Rarity { get; set; }

        /// <summary>
        /// Defines if this product can be gifted to a friends zoo.
        /// </summary>
        [JsonProperty("in_friend_gift")]
        public bool InFriendGift { get; set; }

        #region Adding Extension Data

        /// <summary>
        /// Overridden to also set the product template
        /// </summary>
        /// <param name="data"></param>
        public override void AddExtensionData(IProductTemplateExtension data)
        {
            // Null is ignored. Otherwise the back-reference is set before the base stores the
            // extension.
            if (data == null)
                return;

            data.ProductTemplate = this;
            base.AddExtensionData(data);
        }

        #endregion

        #region IProductTemplate members

        private string _translation;
        public string Translation
        {
            get
            {
                if (_translation == null)
                {
                    // Cached on the first non-null result, so a null translation is fetched again
                    // next time.
                    _translation = ProductUtils.GetTranslation(Id);
                }
                return _translation;
            }
        }

        private string _descriptionTranslation;
        public string DescriptionTranslation
        {
            get
            {
                if (_descriptionTranslation == null)
                {
                    _descriptionTranslation = ProductUtils.GetDescriptionTranslation(Id);
                }
                return _descriptionTranslation;
            }
        }

        #endregion
    }

    #region Converter

    // This converter converts each token in the json object individually (with the ExtensionConverter) instead of beein id different object types is deserialized
    internal class VOProductTemplateConverter : JsonCreationConverter<VOProductTemplate>
    {
        /// <summary>
        /// Always builds a new instance; existingValue is ignored.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);
            VOProductTemplate target = Create(objectType, jo);
            return target;
        }

        protected override VOProductTemplate Create(Type objectType, JObject jObject)
        {
            var result = new VOProductTemplate();

            foreach (JProperty property in jObject.Properties())
            {
                if (property.Name == "_id")
                {
                    // The id is taken as the plain string value.
                    result.Id = property.Value.ToString();
                }

                else if (property.Name == "categories")
                {
                    // Left null when the key is absent. Each entry goes through EnumConverter.
                    result.Categories = new List<ProductCategory>();
                    foreach (string category in property.Value.Values<string>())
                    {
                        result.Categories.Add(EnumConverter<ProductCategory>.Convert(category));
                    }

                }

                else if (property.Name == "skin")
                {
                    result.Skin = property.Value.ToString();
                }

                else if (property.Name == "in_friend_gift")
                {
                    // Parsing the string form accepts the JSON booleans (True or False) and throws
                    // on other text.
                    result.InFriendGift = bool.Parse(property.Value.ToString());
                }

                else if (property.Name == "min_level")
                {
                    // Throws on non-integer values.
                    result.MinLevel = int.Parse(property.Value.ToString());
                }

                else if (property.Name == "rarity")
                {
                    result.Rarity = EnumConverter<ProductRarity>.Convert(property.Value.ToString());
                }

                else
                {
                    // Any unrecognised key, including misspelt known ones, ends up here instead of
                    // failing.
                    result.ExtensionInfoToken.Add(property);
                }
            }

            return result;
        }
    }

    #endregion
}
