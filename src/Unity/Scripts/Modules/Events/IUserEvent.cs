using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;

namespace GalsaNia.Quatatia.Modules.Events
{
    /// <summary>
    /// Defines a user event.
    /// </summary>
    public interface IUserEvent
    {
        /// <summary>
        /// Returns the user event id.
        /// </summary>
        string EventId { get; }

        /// <summary>
        /// Gets or sets whether the event is active or not.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Returns the template of the user event.
        /// </summary>
        IEventTemplate Template { get; }
    }
}
