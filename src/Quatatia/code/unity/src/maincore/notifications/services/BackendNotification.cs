/*
 * A notification base for popups that come from the backend. ProcessData stores the data and
 * copies its Id. Close first reports that Id as fetched to IBackendNotificationManager and then
 * closes as usual.
 */
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class BackendNotification<T> : AbstractNotification<T> where T : BackendNotificationData
    {
        protected T _data;
        protected IBackendNotificationManager _manager;

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<IBackendNotificationManager>();
        }

        protected override void ProcessData(T data)
        {
            _data = data;
            Id = _data.Id;
        }

        public override void Close()
        {
            SetFetched();
            base.Close();
        }

        /// <summary>
        /// Subclasses can override this to change how the fetched report is made.
        /// </summary>
        protected virtual void SetFetched()
        {
            _manager.SetNotificationFetched(Id);
        }
    }
}
