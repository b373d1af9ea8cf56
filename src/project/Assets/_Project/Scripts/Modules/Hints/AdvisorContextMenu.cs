/*
 * Context menu opened on the advisor. It fills the title and greeting from localized text and
 * anchors the menu at the world position of the advisor's mesh instance. Init assumes the entity's
 * renderer is a MeshRenderModule.
 */
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.RewardCalendar;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Systemlog.Scripts;
using GalsaNia.Quatatia.Modules.Tasks.Scripts;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Hints
{
	public class AdvisorContextMenu : ContextMenuBase
	{
		public Text TitleText;
		public Text GreetingText;

		public override void Init()
		{
			base.Init();
			TitleText.text = Loca.Get("advisor_context_title");
			GreetingText.text = Loca.Get("advisor_context_text");
			WorldPosition = (_entity.Renderer as MeshRenderModule).PrefabInstance.transform.position;
		}
	}
}
