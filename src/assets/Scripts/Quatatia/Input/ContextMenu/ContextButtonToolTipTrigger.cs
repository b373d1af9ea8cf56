/*
 * Shows a context menu button's tooltip text, with an empty title, at the given position whenever
 * the base trigger fires; a null or empty tooltip shows nothing, and MayTrigger never blocks.
 */
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.ContextMenu
{
    public class ContextButtonToolTipTrigger : BaseToolTipTrigger
	{
		public Scripts.ContextMenuButton Button;

		protected override bool MayTrigger ()
		{
			return true;
		}

		protected override void CreateToolTip(Vector2 position)
		{
			if (!string.IsNullOrEmpty (Button.Config.ToolTip))
				ToolTipManager.Instance.ShowToolTip (new ToolTipConfig(string.Empty, Button.Config.ToolTip, this), position);
		}
	}
}
