/*
 * Animal need kinds with fixed values, written to JSON as names.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Needs
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	[JsonConverter (typeof(StringEnumConverter))]
	public enum NeedType
	{
		Play = 0,
		Food = 1,
		Care = 2	
	}
}
