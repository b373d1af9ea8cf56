/*
 * Movement rules for an enclosure decoration: the generic entity placement behaviour, except that
 * moving is turned off while the containing enclosure has an active need.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using GalsaNia.Core.Game.Input;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Park.EntityModules;

    #endregion

    public class EnclosureDecoPlacementModule : EntityPlacementModule
    {
        #region Fields

        private readonly EnclosureDecoDataProvider _deco;

        #endregion

        #region Constructors and Destructors

        public EnclosureDecoPlacementModule(
            EnclosureDecoDataProvider deco,
            IInputManager manager,
            bool rotatable,
            IMessageBus bus,
            int stepSize = 1) :
            base(manager, rotatable, bus, stepSize)
        {
            _deco = deco;
        }

        #endregion

        #region Properties

        protected override bool MoveEnabled
        {
            get
            {
                // Reads EnclosureEntity without a null check, so the decoration must already be
                // linked to an enclosure when this is queried.
                return !_deco.EnclosureEntity.GetModule<EnclosureDataProvider>().HasActiveNeed;
            }
        }

        #endregion
    }
}
