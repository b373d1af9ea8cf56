/*
 * Dialogue definition: id, type, repeating and auto-progress flags, topic, text, icon and a
 * non-essential flag.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using GalsaNia.Quatatia.Modules.Mongo;

	public interface IDialogueTemplate
	{
		MongoId Id { get; set; }

		DialogueType type{ get; set; }

		bool repeating { get; set; }

		string topic { get; set; }

		VODialogueText text { get; set; }

		bool auto_progress { get; set; }
		
		string icon { get; }
		
		bool NonEssential{ get; }
	}
}
