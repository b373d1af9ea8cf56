/*
 * Carries the event template into EventShopWindow, which reads its shop items from it in Init.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Events.Scripts
{
    public class EventShopWindowAction : BaseWindowAction
    {
        public EventShopWindowAction(IEventTemplate eventTemplate)
        {
            EventTemplate = eventTemplate;
        }

        public IEventTemplate EventTemplate { get; private set; }
    }
}
