/*
 * Holds a dialogue id, read from the JSON key "dialogue_id", and whether that dialogue has been
 * read.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using Newtonsoft.Json;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Mongo;

	public class VODialogue : IDialogue
	{
		[JsonProperty("dialogue_id")]
		public MongoId Id
		{
			get;
			set;
		}

		public bool read { get; set; }
	}
}
