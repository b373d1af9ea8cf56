using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Events
{
    /// <summary>
    /// Handles a given EventTemplate and the event that is connected with the template.
    /// </summary>
    public interface IEventWizard
    {
        /// <summary>
        /// Sets the event template and adds a ui instance to the HUD
        /// if the event is indefinite.
        /// </summary>
        /// <param name="template">The new template.</param>
        void SetTemplate(IEventTemplate template);

        /// <summary>
        /// Activates the event.
        /// This method should be used to collect event start rewards and present the user with
        /// ui that informs the user that a new event has been started.
        /// If the event is an infinity event no NewEvent-Ui should be displayed.
        /// If the method returns null the event got activated correctly.
        /// If the method return a dictionary then the there is been an error with the activation.
        /// The reason of the error and how the method should be used is described in the following list:
        /// * key: NO_REWARD_POOLS, value: JSON-Array (string) with a list of Pools without rewards.
        /// </summary>
        /// <returns>Returns a Dictionary with errors or null if there was no error.</returns>
        Dictionary<string, string> ActivateEvent();

        /// <summary>
        /// Deactivates a events.
        /// This method should be used to collect event end rewards.
        /// </summary>
        void DeactivateEvent();

        /// <summary>
        /// Removes an event.
        /// This method is called once the remove date of the event is passed.
        /// This method should be used to remove eventual instances from the HUD.
        /// </summary>
        void RemoveEvent();

        /// <summary>
        /// Opens an event popup to start and make use of an event.
        /// </summary>
        void OpenEventPopup();
    }
}
