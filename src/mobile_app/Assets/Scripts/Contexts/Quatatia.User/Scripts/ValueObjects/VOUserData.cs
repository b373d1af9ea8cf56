/*
 * Deserialized user entry with id, name and UUid, as listed by the getAllUsers call.
 */
namespace GalsaNia.Quatatia.User
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.ValueObjects.ExtensionData;
	using Newtonsoft.Json;

	public class VOUserData
	{
		[JsonProperty("user_id")]
		public string UserId { get; set; }
		public string Username { get; set; }
		public string UUid { get; set; }
	}
}
