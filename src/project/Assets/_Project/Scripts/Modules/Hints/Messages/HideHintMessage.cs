/*
 * Message asking the hint display to hide the hint with the given type key. The input modes send
 * it with the same key they used in their ShowHintMessage.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class HideHintMessage : MessageBase
	{
		public HideHintMessage(object sender, string hintType) : base(sender)
		{
			HintType = hintType;
		}

		public string HintType { get; private set; }
	}
}
