/*
 * Food quality tiers with values 0 to 2, which Json.NET serializes by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum FoodType
	{
		Free = 0,
		Normal = 1,
		Premium = 2		
	}
}
