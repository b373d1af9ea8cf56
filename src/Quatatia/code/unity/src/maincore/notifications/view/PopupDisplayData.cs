/*
 * Holds one value line for a popup: its kind, the value text and a description.
 */
namespace GalsaNia.Quatatia.Modules.Notifications.Scripts
{
    public class PopupDisplayData
    {
        public enum ValueTypes
        {
            Money,
            Premium,
            Xp,
            BreedingChance
        }

        public ValueTypes ValueType { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
