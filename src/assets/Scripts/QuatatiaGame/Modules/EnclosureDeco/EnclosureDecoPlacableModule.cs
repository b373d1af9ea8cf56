/*
 * Decides whether an enclosure decoration may be placed into a target enclosure and records which
 * enclosure it ends up in. EnclosureAcceptsEntity runs three checks: a matching enclosure type, no
 * active need, and enough deco space. Each failing check adds its own reason. HasActualSpaceFor
 * sums the needed space of the other decorations already inside. PlacementCommit then writes the
 * chosen enclosure's id into the decoration's data.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using System.Linq;

    using GalsaNia.Core.Game.Entities;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Modules.Enclosures;
    using GalsaNia.Quatatia.Payment;

    #endregion

    public class EnclosureDecoPlacableModule : ContainedEntityPlacableModule
    {
        #region Constructors and Destructors

        public EnclosureDecoPlacableModule(GameEntity entity, IMessageBus messageBus, IBalanceProvider balanceProvider) :
            base(entity, messageBus, true, balanceProvider)
        {
        }

        #endregion

        #region Properties

        protected override EnclosureType RequiredEnclosureType
        {
            get
            {
                return _entity.GetModule<EnclosureDecoDataProvider>().Template.AllowedEnclosureType;
            }
        }

        #endregion

        #region Methods

        protected override bool EnclosureAcceptsEntity(EnclosureContainerModule targetEnclosure)
        {
            // Every check runs even after an earlier one fails, so the reasons list names all
            // problems, not only the first.
            var acceptsEntity = true;

            // check if this decoration fits into the enclosure-type
            if (targetEnclosure.Owner.GetModule<EnclosureDataProvider>().Template.Type != _entity.GetModule<EnclosureDecoDataProvider>().Template.AllowedEnclosureType)
            {
                _reasons.Add(NotPlacableReason.GetNoEnclosureReason(_entity.GetModule<EnclosureDecoDataProvider>().Template.AllowedEnclosureType));
                acceptsEntity = false;
            }

            // check if current enclosure has an active need
            if (targetEnclosure.Owner.GetModule<EnclosureDataProvider>().HasActiveNeed)
            {
                _reasons.Add(NotPlacableReason.EnclosureHasNeed);
                acceptsEntity = false;
            }

            // check if there is enough space for this deco
            if (!HasActualSpaceFor(targetEnclosure))
            {
                _reasons.Add(NotPlacableReason.NotEnoughPlace);
                acceptsEntity = false;
            }

            return acceptsEntity;
        }

        private bool HasActualSpaceFor(EnclosureContainerModule enclosure)
        {
            var containedObjects = enclosure.GetContainedObjectsByModule<EnclosureDecoDataProvider>();

            // Excluding this entity matters when it is already contained in the enclosure, because
            // its own NeededSpace is added separately below and would otherwise be counted twice.
            var containedObjectsExcludingMe = containedObjects.Except(new[] { _entity });

            var occupiedSpace = 0;
            foreach (var child in containedObjectsExcludingMe)
            {
                occupiedSpace += child.GetModule<EnclosureDecoDataProvider>().Template.NeededSpace;
            }

            // check how much space the enclosure has in total
            var totalDecoSpace = enclosure.Owner.GetModule<EnclosureDataProvider>().DecoSpace;

            // check what we have seen so far inside the enclosure
            if ((occupiedSpace + _entity.GetModule<EnclosureDecoDataProvider>().Template.NeededSpace) > totalDecoSpace)
            {
                // Fails when the others' space plus this deco's needs exceed DecoSpace. With
                // DecoSpace 10 and 7 used, a deco needing 3 reaches exactly 10 and fits, while one
                // needing 4 reaches 11 and is rejected.
                return false;
            }
            return true;
        }

        public override void PlacementCommit()
        {
            base.PlacementCommit();

            // The stored EnclosureInstanceId links the decoration's saved data to the enclosure it
            // was placed in.
            GameEntity enclosure = GetValidContainer();
            _entity.GetModule<EnclosureDecoDataProvider>().Data.EnclosureInstanceId = enclosure.GetModule<EnclosureDataProvider>().Id;
        }

        #endregion
    }
}
