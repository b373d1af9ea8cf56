/*
 * Button whose label is the first Text found among its children at Awake, which replaces any Text
 * assigned in the inspector. Without a Text, reads return empty and writes are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
public class ButtonWithText : Button {
	public Text Text;

	protected override void Awake()
	{
		base.Awake();
		Text = gameObject.GetComponentInChildren<Text>();
	}

	public string text
	{
		get {
			return Text != null ? Text.text : string.Empty;
		}
		set {
			if(Text != null)
			{
				Text.text = value;
			}
		}
	}
}
}
