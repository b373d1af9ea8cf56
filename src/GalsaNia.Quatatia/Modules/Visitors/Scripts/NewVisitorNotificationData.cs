/*
 * Data for the new-visitor notification, reporting WindowMode.None for its window.
 */
using GalsaNia.Quatatia.Modules.Notifications;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Visitors.Scripts
{
	public class NewVisitorNotificationData : BaseNotificationData
	{
		public override WindowMode WindowMode { get { return WindowMode.None; } }
	}
}
