using System;

namespace GalsaNia.Quatatia.Modules.Settings
{
    /// <summary>
    /// Controls which Popup tigger notifications should be displayed.
    /// </summary>
    [Flags]
    public enum NotificationFilter
    {
        /// <summary>
        /// Flags enum: None must stay 0, and each new member should take a further single bit.
        /// </summary>
        None = 0,

        /// <summary>
        /// Displays new visitor Notifications.
        /// </summary>
        NewVisitor = 1 << 0,
    }
}
