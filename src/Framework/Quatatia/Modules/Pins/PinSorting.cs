/*
 * Two sorting levels for pins; Normal is zero and so the default.
 */
namespace GalsaNia.Quatatia.Modules.Pins
{
	public enum PinSorting
    {
        Normal,
        High
    }
}
