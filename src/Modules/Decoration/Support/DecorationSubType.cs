/*
 * Decoration sub-kinds, which Json.NET serializes by name through StringEnumConverter.
 */
namespace GalsaNia.Quatatia.Modules.Decoration
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	[JsonConverter (typeof(StringEnumConverter))]
	public enum DecorationSubType
	{
		Flower,
		Bush,
		Tree,
		Special,
		Border,
		Toilet,
		Event
	}
}
