/*
 * Command named "getNotifications" that adds no transfer fields and has an empty ExecuteCommand.
 * When ActionDone gets non-null result data, it renders the data as compact JSON and populates a
 * GetNotificationsResponse list from it through RemoteServices.Converter. It then publishes that
 * list in a NotificationsReceivedMessage; with null data, nothing is published.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Notifications.Commands
{
    using Core.WebServices;

    public class GetNotificationsCommand : AbstractCommand
	{
		public override string CommandName { get { return "getNotifications"; } }

		protected override void AddTransferData (Dictionary<string, object> data)
		{
		}

		protected override void ExecuteCommand ()
		{
		}

        public override void ActionDone(ExecutionBatchResult result)
		{
			base.ActionDone (result);
            if (result.data != null)
            {
                var notifications = new GetNotificationsResponse();
                RemoteServices.Converter.PopulateObject(notifications, result.data.ToString(Formatting.None), false);
                _messageBus.Publish(new NotificationsReceivedMessage(this, notifications));
            }
        }
	}
}
