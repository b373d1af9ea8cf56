/*
 * Describes a dialogue template loaded from JSON and shown in a property editor. Its converter
 * first lets the base deserialize the object, then derives localization keys. The topic key
 * becomes the id plus "_topic". Each text in the nested tree gets its template, its parent, a
 * depth path and a text key built from the id, the path and "_text".
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Newtonsoft.Json;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Mongo;

	[Serializable]
	[JsonConverter(typeof(IDialogueTemplateConverter))]
	public class VODialogueTemplate : IDialogueTemplate
	{
		[JsonProperty("_id")]
		[ReadOnly(true)]
		public MongoId Id { get; set; }

		public DialogueType type { get; set; }
		[Description("If set to true the dialogue does NOT get deleted automatically after completion.")]
		public bool repeating { get; set; }
		[Description("The topic gets displayed when the user mouse-overs the corresponding context menu button. Can be left empty.")]
		[JsonIgnore]
		public string topic { get; set; }
		[Browsable(false)]
		public string icon { get; set; }
		[Description("Can be set to add this dialogue at game start to this speaker.")]
		[TypeConverter(typeof(GalsaNia.WonderlandEditor.OwnerConverter))]
		[DisplayName("initial owner")]
		public string initial_owner { get; set; }
		[Description("Should the dialogue progress automatically (without clicking)?")]
		[DisplayName("auto progress")]
		public bool auto_progress { get; set; }

		[Browsable(false)]
		[JsonIgnore]
		public bool InitialOwnerSet
		{
			get
			{
				// False for null, for empty and for the literal "none".
				return initial_owner != null && initial_owner != string.Empty && initial_owner != "none";
			}
		}
		[Browsable(false)]
		public VODialogueText text { get; set; }

		[Description("Set this on true to mark this dialogue as non essential, meaning it may be interrupted and may not interrupt other dialogues")]
		[DisplayName("nonessential")]
		public bool NonEssential { get; set; }
		
	}

	class IDialogueTemplateConverter : JsonCreationConverter<VODialogueTemplate>
	{
		protected override VODialogueTemplate Create(Type objectType, Newtonsoft.Json.Linq.JObject jObject)
		{
			// The JSON object is not read here; the properties come from base.ReadJson.
			VODialogueTemplate ret = (VODialogueTemplate)Activator.CreateInstance(objectType);
			return ret;
		}

		private void SetDialogueTemplate(VODialogueTemplate template, List<VODialogueText> texts, VODialogueText parent)
		{
			// Indices restart at 1 for each sibling list. The root's depth path is JSON-ignored
			// and therefore null at first, so the root becomes "_1", its second child "_1_2" and
			// that child's first child "_1_2_1". With id X the last one gets the text key
			// "X_1_2_1_text".
			var index = 1;
			foreach (var dialogueText in texts)
			{
				dialogueText.DialogueTemplate = template;
				dialogueText.parent = parent;
				dialogueText.depthIndexText = parent.depthIndexText + "_" + index;
				dialogueText.text = (string)template.Id + dialogueText.depthIndexText + "_text";
				index++;
				if (dialogueText.texts != null)
				{
					// Recursion follows the children to whatever depth the JSON has.
					SetDialogueTemplate(template, dialogueText.texts, dialogueText);
				}
			}
		}

		override public object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var obj = base.ReadJson(reader, objectType, existingValue, serializer);
			var template = (VODialogueTemplate)obj;
			// Topic is JSON-ignored, so it always comes from this line.
			template.topic = (string)template.Id + "_topic";

			var list = new List<VODialogueText>();
			// The root is wrapped in a list and passed as its own parent so it is numbered like
			// any other node. Its parent ends up being itself.
			list.Add(template.text);
			SetDialogueTemplate(template, list, template.text);

			return obj;
		}

	}
}
