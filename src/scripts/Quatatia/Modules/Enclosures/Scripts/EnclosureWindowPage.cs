/*
 * The two pages of the enclosure window: enclosure info and animal info.
 */
namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    public enum EnclosureWindowPage
    {
        EnclosureInfo,
        AnimalInfo
    }
}
