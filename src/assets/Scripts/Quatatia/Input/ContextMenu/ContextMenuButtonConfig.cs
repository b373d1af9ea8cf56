/*
 * Plain data bag describing one context menu button, with public fields read by other code;
 * ContextButtonToolTipTrigger, for example, reads ToolTip and shows nothing when it is null or
 * empty.
 */
using GalsaNia.Quatatia.Modules.Dialogues;
using GalsaNia.Quatatia.Input.Scripts;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextMenuButtonConfig
	{
		public string Label;
		public string Icon;
		public ContextMenuButton.ContextMenuButtonClicked ClickDelegate;
		public ContextMenuButton.ContextMenuButtonClicked ClickWhileDisabledDelegate;
		/// <summary>
		/// Enabled and CloseOnClick default to true; every other field starts at zero or null.
		/// </summary>
		public bool Enabled = true;
		public string ToolTip;
		public int NewItemsCount;
		public bool CloseOnClick = true;
		public ContextMenuButtonColor Color;
		public int MaxAmount;
		public int CurrentAmount;
		public long RemainingSeconds;
		public IDialogueText DialogueText;
		public float Priority;
        public int RequiredLevel;
	}
}
