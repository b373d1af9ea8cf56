namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    /// <summary>
    /// The SelectionType of a EnclosureAnimalListContent
    /// </summary>
    public enum EnclosureAnimalListType
    {
        /// <summary>
        /// Animal is 0, so it is the default selection type.
        /// </summary>
        Animal,
        Place,
        Shop,
        Extend
    }
}
