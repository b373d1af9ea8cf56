namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Quatatia.Modules.Mongo;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using System.Collections.Generic;

	/// <summary>
	/// Villager is the only member, so its value is 0 and it is the default.
	/// </summary>
	public enum DialogueProviderType
	{
		Villager
	}

	/// <summary>
	/// Serialized by name; renaming a member breaks existing JSON.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum DialogueType
	{
		Talk,
		Greeting,
		Quest,
		Farewell,
		Ender,
		Debug
	}

	public interface IDialogueProvider
	{
		GameEntity Owner {get; set;}

		void DialogueStarted();
		void DialogueEnded();

		DialogueProviderType DialogueProviderType { get; }

		/// <summary>
		/// Gets the entity's id (in db)
		/// </summary>
		MongoId DialogueProviderId{ get; }

		/// <summary>
		/// Gets the name of the dialogue entry
		/// </summary>
		string DialogueProviderName { get; }

		/// <summary>
		/// Both active lists have setters, so the whole list can be replaced.
		/// </summary>
		List<IDialogueTemplate> ActiveDialogueTemplates { get; set; }

		List<IDialogue> ActiveDialogues { get; set; }
	}
}
