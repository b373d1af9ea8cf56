namespace GalsaNia.Quatatia.Modules.Notifications
{
    /// <summary>
    /// Handler for notification fetch.
    /// </summary>
    public delegate void NotificationFetchedHandler();
}
