namespace GalsaNia.Quatatia.Modules.Windows
{
    /// <summary>
    /// What a window is opened for (the item to show, the category, ...), handed to the window by the navigator.
    /// </summary>
    public class BaseWindowAction
    {
    }
}
