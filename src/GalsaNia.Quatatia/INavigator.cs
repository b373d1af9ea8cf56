namespace GalsaNia.Quatatia
{
    /// <summary>
    /// Shows and closes the game's windows on <see cref="Navigate"/> messages.
    /// </summary>
    public interface INavigator
    {
        /// <summary>
        /// The navigation of the window shown now, null when no window is open.
        /// </summary>
        Navigate CurrentNavigate { get; }
    }
}
