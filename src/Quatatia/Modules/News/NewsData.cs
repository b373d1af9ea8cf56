/*
 * Backend notification data for news popups, adding an optional background texture and an animal
 * id.
 */
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.News
{
    public class NewsData : BackendNotificationData
    {
        public UnityEngine.Texture2D Background { get; set; }
        public string AnimalId { get; set; }
    }
}
