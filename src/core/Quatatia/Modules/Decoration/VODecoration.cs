/*
 * Park decoration value object and its custom JSON reader. ReadJson loads the whole token into a
 * JObject, and Create walks its properties by name, copying the recognised ones onto a new
 * VODecoration. Property names it does not list are skipped, so extra fields do not fail the read.
 * TemplateId links a placed decoration to its template through decoration_id.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.ValueObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GalsaNia.Quatatia.Modules.Decoration
{
	public class VODecoration : VOParkObject
	{
		public string decoration_id { get; set; }
		/// <summary>
		/// Returns decoration_id, so a decoration that has none yet gives a null template id.
		/// </summary>
		public override string TemplateId { get { return decoration_id; } }
		/// <summary>
		/// The converter below matches this name by hand rather than through the attribute.
		/// </summary>
		[JsonProperty("water_time")]
		public EpochTime WaterTime { get; set; }
		[JsonProperty("event_currency_drop_time")]
		public EpochTime EventCurrencyDropTime { get; set; }
	}

	public class VODecorationConverter : JsonCreationConverter<VODecoration>
	{
        /// <summary>
        /// existingValue is ignored, so every read builds a new object.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);
            VODecoration target = Create(objectType, jObject);
            return target;
        }

		protected override VODecoration Create(Type objectType, JObject jObject)
		{
			VODecoration deco = new VODecoration();

            // Property order does not matter, and a property that appears twice keeps its last
            // value.
            foreach (JProperty item in jObject.Properties())
            {
                if (item.Name == "_id")
                {
                    // ToString reads the id as text whatever its JSON token type.
                    deco.Id = item.Value.ToString();
                }
                else if (item.Name == "cell_x")
                {
                    // ToObject throws when a value cannot be converted to the target type, which
                    // fails the whole read.
                    deco.cell_x = item.Value.ToObject<int>();
                }
                else if (item.Name == "cell_y")
                {
                    deco.cell_y = item.Value.ToObject<int>();
                }
                else if (item.Name == "cell_z")
                {
                    deco.cell_z = item.Value.ToObject<int>();
                }
                else if (item.Name == "scale")
                {
                    deco.Scale = item.Value.ToObject<float>();
                }
                else if (item.Name == "rotation")
                {
                    deco.Rotation = item.Value.ToObject<float>();
                }
                else if (item.Name == "decoration_id")
                {
                    deco.decoration_id = item.Value.ToString();
                }
                else if (item.Name == "water_time")
                {
                    deco.WaterTime = item.Value.ToObject<EpochTime>();
                }
                else if (item.Name == "event_currency_drop_time")
                {
                    deco.EventCurrencyDropTime = item.Value.ToObject<EpochTime>();
                }
            }

			return deco;
		}
	}
}
