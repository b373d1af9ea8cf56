namespace GalsaNia.Quatatia
{
    public enum NavigateAction
    {
        /// <summary>Shows the window (loading it first if it is not there yet).</summary>
        Show,
        /// <summary>Closes the window, if it may close.</summary>
        Close,
        /// <summary>Asks the menu to open before going to one of its windows.</summary>
        Goto
    }
}
