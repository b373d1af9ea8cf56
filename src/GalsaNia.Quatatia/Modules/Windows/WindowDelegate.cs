/*
 * A callback type that takes the window it concerns as its only argument.
 */
namespace GalsaNia.Quatatia.Modules.Windows
{
    public delegate void WindowDelegate(BaseWindow window);
}
