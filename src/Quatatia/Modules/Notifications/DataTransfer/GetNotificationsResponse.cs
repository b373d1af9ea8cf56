/*
 * List of backend notifications that a getNotifications reply is populated into.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications.DataTransfer
{
	public class GetNotificationsResponse : List<VOBackendNotification>
	{
	}
}
