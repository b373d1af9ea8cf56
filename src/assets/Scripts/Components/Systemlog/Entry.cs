/*
 * Systemlog entry read from JSON with time, type and raw data. Data is ignored by JSON and set
 * separately; GetData casts it to the requested type.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Systemlog
{
	public class Entry : IEntry
	{
		[JsonProperty("time")]
		public EpochTime Time { get; set; }

		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("data")]
		public JToken JsonData { get; set; }

		[JsonIgnore]
		public IEntryData Data { get; set; }

		/// <summary>
		/// Throws InvalidCastException if Data has a different type.
		/// </summary>
		public T GetData<T>() where T : IEntryData
		{
			return (T)Data;
		}
	}
}
