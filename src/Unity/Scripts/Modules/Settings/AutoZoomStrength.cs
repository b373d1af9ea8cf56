/*
 * Strength levels for placement auto zoom, from Disabled at 0 to Full at 3.
 */
namespace GalsaNia.Quatatia.Modules.Settings
{
    public enum AutoZoomStrength
    {
        Disabled, Low, Medium, Full
    }
}
