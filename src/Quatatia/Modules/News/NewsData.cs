using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Park.Entity;

namespace GalsaNia.Quatatia.Modules.News
{
    public class NewsData : BackendNotificationData
    {
        public UnityEngine.Texture2D Background { get; set; }
        public string AnimalId { get; set; }
    }
}
