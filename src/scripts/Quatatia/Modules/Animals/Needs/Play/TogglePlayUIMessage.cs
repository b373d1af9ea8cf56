/*
 * Asks the play UI to show or hide for an enclosure; PlayWidget sets the enclosure before
 * toggling.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Enclosures;

namespace GalsaNia.Quatatia.Modules.Animals.Needs.Play
{
    public class TogglePlayUIMessage : MessageBase
    {
        public TogglePlayUIMessage(object sender, bool visible, EnclosureDataProvider enclosure) : base(sender)
        {
            Visible = visible;
            Enclosure = enclosure;
        }

        public EnclosureDataProvider Enclosure { get; private set; }
        public bool Visible { get; private set; }
    }
}
