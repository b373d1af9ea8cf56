/*
 * A trigger action read from JSON, whose "notification_to_show" value picks a predefined
 * notification. Only the ShopRate value has an effect: it asks the rating manager from the service
 * locator to show itself. The global parameters are not read.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Rating;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [System.Serializable]
    public class ShowSpecificNotificationAction : VOAction
    {
        [JsonProperty("notification_to_show")]
        public DefinedNotification NotificationToShow { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            switch (NotificationToShow)
            {
                case DefinedNotification.FacebookLike:
                    break;
                case DefinedNotification.ShopRate:
                    ServiceLocator.Instance.GetService<IRatingManager>().Show();
                    break;
            }
        }
    }
}
