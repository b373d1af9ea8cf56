/*
 * Two-valued gender enum that Json.NET serializes as its name string, not a number.
 */
namespace GalsaNia.Quatatia.Modules.Animals.Park
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	
	[JsonConverter (typeof(StringEnumConverter))]
	public enum Gender
	{
		Male,
		Female
	}
}
