/*
 * Read view of the logged-in user. Only Username and TutorialFinished can be set; every other
 * member is read-only.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Settings;

namespace GalsaNia.Quatatia.User
{
    /// <summary>
    /// The logged in user's data as the server sends it (GetUserResponse).
    /// </summary>
    public interface IUser
    {
        MongoId Id { get; }
        UserRole Role { get; }
        /// <summary>
        /// Settable so that a name change confirmed by the server can be applied to the user, as
        /// SetLoginPasswordCommand does.
        /// </summary>
        string Username { get; set; }
        ISettings Settings { get; }
        Dictionary<string, float> Statistics { get; }
        long CurrentXp { get; }
        int CurrentLevel { get; }
        bool TutorialFinished { get; set; }
        long PaymentId { get; }
        string SupportId { get; }
        List<string> ExecutedTriggers { get; }
        List<VOUserEvent> Events { get; }
    }
}
