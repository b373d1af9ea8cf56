/*
 * Load states of a resource definition. The manager treats Loaded, Unloaded and Failed as done.
 */
namespace GalsaNia.Core.Resources
{
    public enum ResourceState
    {
        Pending,
        Loading,
        Handling,
        Loaded,
        Unloaded,
        Failed
    }
}
