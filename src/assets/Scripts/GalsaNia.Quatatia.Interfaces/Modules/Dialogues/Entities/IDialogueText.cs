/*
 * Dialogue texts form a tree. Each has a speaker and a side, text and animation fields, child
 * texts, a parent link, its template and a read flag.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using System.Collections.Generic;

	/// <summary>
	/// Serialized as the lower-case names left and right.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SpeakerPosition
	{
		left,
		right
	}

	public interface IDialogueText
	{
		SpeakerName speaker{ get; set; }

		SpeakerPosition position { get; }
		
		bool hide_speaker_when_finished { get; }
		
		string text{ get; set; }

		string animation { get; set; }

		string animation_state { get; set; }

		IEnumerable<IDialogueText> texts { get; }

		IDialogueTemplate DialogueTemplate { get; set; }

		IDialogueText parent { get; set; }

		bool read{ get; set; }
	}
}
