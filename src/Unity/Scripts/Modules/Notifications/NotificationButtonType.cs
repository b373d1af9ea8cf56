/*
 * Notification button styles: standard, positive or negative, with Standard as the default.
 */
namespace GalsaNia.Quatatia.Modules.Notifications
{
	public enum NotificationButtonType
	{
        Standard,
        Positive,
        Negative
    }
}
