/*
 * Four navigation directions on the path network, numbered 0 to 3 in order.
 */
namespace GalsaNia.Quatatia.Modules.PathNetwork
{
    public enum NavDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
