/*
 * Collects popup previews from registered handlers and tells listeners over the message bus when
 * they change. Handlers are added with RegisterPreviewHandler and dropped on de-initialization.
 * GetPreviews joins every handler's previews into a new list in registration order. UpdatePreviews
 * publishes PopupPreviewsChangedMessage so listeners call GetPreviews again.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Notifications.Preview
{
    public class PopupPreviewManager : InitializableService, IPopupPreviewManager
    {
        private readonly List<IPopupPreviewHandler> _handlers = new List<IPopupPreviewHandler>();

        public PopupPreviewManager(IMessageBus messageBus) : base(messageBus)
        {
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            _handlers.Clear();
        }

        public void RegisterPreviewHandler(IPopupPreviewHandler handler)
        {
            // Duplicates are not checked, so a handler registered twice has its previews listed
            // twice.
            _handlers.Add(handler);
        }

        public IEnumerable<IPopupPreview> GetPreviews()
        {
            var previews = new List<IPopupPreview>();
            foreach (var handler in _handlers)
            {
                previews.AddRange(handler.GetPreviews());
            }
            return previews;
        }

        public void UpdatePreviews()
        {
            _bus.Publish(new PopupPreviewsChangedMessage(this));
        }
    }
}
