using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Events
{
    /// <summary>
    /// Handles all open events.
    /// </summary>
    public interface IEventManager
    {
        /// <summary>
        /// Returns a list with all current user events.
        /// </summary>
        List<IUserEvent> CurrentEvents { get; }

        /// <summary>
        /// Returns a list with all event shop items.
        /// </summary>
        List<VOEventReward> EventShop { get; }

        /// <summary>
        /// Returns the EventWizard that is responsible for the given event template.
        /// </summary>
        /// <param name="template">The event template of the wizard.</param>
        /// <returns>Returns an IEventWizard of the given event template.</returns>
        IEventWizard GetEventWizard(IEventTemplate template);

        /// <summary>
        /// Adds a new user event to the user.
        /// </summary>
        /// <param name="userEvent">The new event.</param>
        void AddNewEvent(IUserEvent userEvent);

        /// <summary>
        /// Returns the template for a given id.
        /// </summary>
        /// <param name="id">The event template id.</param>
        /// <returns>Returns the event template or null if there is no template with the given id.</returns>
        IEventTemplate GetEventTemplate(string id);

        /// <summary>
        /// Returns the user event for a given id or null if the user has no event with the given id.
        /// </summary>
        /// <param name="templateId">Returns the user event with the given event template ID.</param>
        /// <returns>The user event.</returns>
        IUserEvent GetUserEvent(string templateId);
    }
}
