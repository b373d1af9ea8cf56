/*
 * One node of a dialogue tree: speaker, side, animation names and child texts. The derived fields
 * (text key, depth path, template, parent, read flag) are JSON-ignored and filled in by the
 * template converter. On the ISerializable path, GetObjectData and the SerializationInfo
 * constructor carry the speaker as its name, the animations, the text key, the depth path, the
 * read flag and the children. Position, the hide flag, the template and the parent are not in that
 * set, so they come back as defaults.
 */
namespace GalsaNia.Quatatia.Modules.Dialogues
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Core.Util;

	[JsonObject]
	public class VODialogueText : IDialogueText, ISerializable
	{
		/// <summary>
		/// Despite NonSerialized, the children are written and read explicitly through
		/// GetObjectData and the serialization constructor.
		/// </summary>
		[NonSerialized]
		public List<VODialogueText> texts;

		public VODialogueText()
		{

		}

		public VODialogueText(SerializationInfo info, StreamingContext context)
		{
			// The speaker is stored as its enum name and converted back from that string.
			speaker = EnumConverter<SpeakerName>.Convert(info.GetString("speaker"), true);
			animation = info.GetString("animation");
			animation_state = info.GetString("animation_state");
			text = info.GetString("text");
			depthIndexText = info.GetString("depthIndexText");
			read = info.GetBoolean("read");
			texts = (List<VODialogueText>)info.GetValue("texts", typeof(List<VODialogueText>));
		}

		public SpeakerName speaker { get; set; }
		public SpeakerPosition position { get; set; }
		public bool hide_speaker_when_finished { get; set; }
		[Description("The animation being played by the spseaker when this text is displayed")]
		public string animation { get; set; }

		[Description("The animation state that should be transitioned into when this text is displayed")]
		public string animation_state { get; set; }

		[JsonIgnore]
		[Browsable(false)]
		public string text { get; set; }

		[JsonIgnore]
		[Browsable(false)]
		public string depthIndexText { get; set; }

		[Browsable(false)]
		[JsonIgnore]
		public IDialogueTemplate DialogueTemplate { get; set; }
		[Browsable(false)]
		[JsonIgnore]
		public IDialogueText parent { get; set; }
		[JsonIgnore]
		[Browsable(false)]
		public bool read { get; set; }
		[Browsable(false)]
		[JsonIgnore]
		[IgnoreDataMember]
		IEnumerable<IDialogueText> IDialogueText.texts
		{
			get
			{
				if (texts == null)
				{
					return null;
				}
				else
				{
					// Cast gives a lazy sequence over the same list.
					return texts.Cast<IDialogueText>();
				}
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("speaker", speaker.ToString());
			info.AddValue("animation", animation);
			info.AddValue("animation_state", animation_state);
			info.AddValue("text", text);
			info.AddValue("depthIndexText", depthIndexText);
			info.AddValue("read", read);
			info.AddValue("texts", texts);
		}
	}
}
