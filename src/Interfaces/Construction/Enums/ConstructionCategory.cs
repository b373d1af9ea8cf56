/*
 * Categories of constructible things. The StringEnumConverter makes Json.NET read and write them
 * by name, so renaming a member changes the stored text.
 */
namespace GalsaNia.Quatatia.Modules.Construction
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	[JsonConverter (typeof(StringEnumConverter))]
	public enum ConstructionCategory
	{
		Building,
		Enclosure,
		Decoration,
		FriendShop,
		Animal,
		EnclosureObject,
		EnclosureDeco,
		Ground,
		Employee
	}
}
