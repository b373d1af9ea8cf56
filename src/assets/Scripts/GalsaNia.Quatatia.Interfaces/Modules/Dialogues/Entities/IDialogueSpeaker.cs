namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using UnityEngine;

	/// <summary>
	/// Stored by name in JSON; the Advisor variants are separate members, not a flag set.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SpeakerName
	{
		Advisor,
		Mayor,
		Countess,
		Manni,
		Zookeeper,
		Owner,
		AdvisorHappy,
		AdvisorSurprised,
		AdvisorContemplative,
		Photographer,
		Veterinarian,
		Ranger,
		Visitor,
		Garbageman,
		Gardener,
		PolarExplorer,
	}

	public interface IDialogueSpeaker
	{
		/// <summary>
		/// Returns the color which is written in the standard dialogue speaker text
		/// </summary>
		Color SpeakerColor { get; }

		/// <summary>
		/// Returns the name of the dialogue speaker
		/// </summary>
		SpeakerName SpeakerName { get;}
	}
}
