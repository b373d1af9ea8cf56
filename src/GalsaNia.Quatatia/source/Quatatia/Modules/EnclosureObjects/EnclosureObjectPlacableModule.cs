/*
 * Placement rules for enclosure objects. EnclosureAcceptsEntity records every failed rule in
 * _reasons: the enclosure type must match the template, and each object type may appear once per
 * enclosure. A lair cannot leave an enclosure with an active breeding, and a toy must match the
 * first animal's play need. GetUserConfirmation asks before an object with a charge module moves
 * to a different enclosure. PlacementCommit stores the new enclosure id, interrupts the animals
 * there, repositions any that overlap the object, and sends a shock wave through the enclosure
 * stage.
 */
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using Horde;
using Assets.Scripts.Motion;
using UnityEngine;
using Horde.Game.Influence.External;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;

namespace GalsaNia.Quatatia.Modules.EnclosureObjects
{
    public class EnclosureObjectPlacableModule : ContainedEntityPlacableModule
    {
        private IBreedingManager _breedingManager;

        public EnclosureObjectPlacableModule(GameEntity entity, IMessageBus messageBus, IBreedingManager breedingManager, IBalanceProvider balanceProvider)
            : base(entity, messageBus, true, balanceProvider)
        {
            _breedingManager = breedingManager;
        }

        /// <summary>
        /// True when any breeding slot is breeding in the enclosure stored on this object; false
        /// when no slot has a current breeding.
        /// </summary>
        public bool IsBreeding
        {
            get
            {
                foreach (var breedingSlot in _breedingManager.BreedingSlots)
                {
                    // Matches by enclosure id only, so it is true for any object in that
                    // enclosure, not just the lair.
                    if (breedingSlot.CurrentBreeding != null && breedingSlot.CurrentBreeding.EnclosureId == _entity.GetModule<EnclosureObjectDataProvider>().Data.EnclosureInstanceId)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        protected override EnclosureType RequiredEnclosureType
        {
            get { return _entity.GetModule<EnclosureObjectDataProvider>().Template.AllowedEnclosureType; }
        }

        protected override bool EnclosureAcceptsEntity(EnclosureContainerModule targetEnclosure)
        {
            var my = _entity.GetModule<EnclosureObjectDataProvider>();
            bool valid = true;
            // A lair may still be moved within its own enclosure during breeding; only a different
            // target is refused.
            if (my.Template.Type == EnclosureObjectType.Lair && targetEnclosure.Owner != my.EnclosureEntity && IsBreeding)
            {
                _reasons.Add(NotPlacableReason.NeededForBreeding);
                valid = false;
            }
            if (targetEnclosure.Owner.GetModule<EnclosureDataProvider>().Template.Type != my.Template.AllowedEnclosureType)
            {
                _reasons.Add(NotPlacableReason.GetNoEnclosureReason(my.Template.AllowedEnclosureType));
                valid = false;
            }

            // The loop skips the object itself, so re-placing it in its current enclosure does not
            // count as a duplicate.
            var cont = targetEnclosure.GetContainedObjectsByModule<EnclosureObjectDataProvider>();
            foreach (var contained in cont)
            {
                if (contained == _entity)
                {
                    continue;
                }
                EnclosureObjectDataProvider other = contained.GetModule<EnclosureObjectDataProvider>();
                if (other.Template.Type == my.Template.Type)
                {
                    _reasons.Add(NotPlacableReason.AlreadyPlaced);
                    valid = false;
                    // One duplicate is enough, so the reason is added once.
                    break;
                }
            }
            // Skipped when the enclosure has no animals.
            if (my.Template.Type == EnclosureObjectType.Toy && targetEnclosure.ContainsAnimals)
            {
                AnimalDataProvider animal = targetEnclosure.GetContainedModules<AnimalDataProvider>().First();
                // First throws if the animal template has no Play need, so animals in toy
                // enclosures must define one.
                if (animal.Template.Needs.First(n => n.NeedType == NeedType.Play).ToyIdentifier != (string)my.Template.Id)
                {
                    _reasons.Add(NotPlacableReason.WrongPlayground);
                    valid = false;
                }
            }
            // All rules run before returning, so several reasons can be collected at once.
            return valid;
        }

        public override void GetUserConfirmation(PlacementConfirmed confirmed)
        {
            var container = GetValidContainer();
            var my = _entity.GetModule<EnclosureObjectDataProvider>();
            // A first placement, with an empty stored id, or a move within the same enclosure,
            // goes straight to the base confirmation.
            if (!string.IsNullOrEmpty(my.Data.EnclosureInstanceId) && my.Data.EnclosureInstanceId != container.GetModule<EnclosureDataProvider>().Id && _entity.HasModule<EnclosureObjectChargeModule>())
            {
                _messageBus.Publish(new ShowTextMessage(this, Loca.Get("move_enclosure_object_content"), Loca.Get("move_enclosure_object_title"),
                                                        "icon_attention", new[] { new Notifications.NotificationButton(Loca.Get("alert_button_yes"),
                                                                              delegate
                                                                              { confirmed(true); }, Notifications.NotificationButtonType.Standard) }));
            }
            else
            {
                base.GetUserConfirmation(confirmed);
            }
        }

        public override void PlacementCommit()
        {
            // Base commit runs first, so GetValidContainer still gives the target enclosure used
            // below.
            base.PlacementCommit();

            GameEntity enclosure = GetValidContainer();
            // Storing the new id makes IsBreeding and later move prompts refer to this enclosure.
            _entity.GetModule<EnclosureObjectDataProvider>().Data.EnclosureInstanceId = enclosure.GetModule<EnclosureDataProvider>().Id;
            var animals = enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>();
            foreach (var animal in animals)
            {
                AgentModule animalAgent = animal.GetModule<AgentModule>();
                // Busy animals drop their job; idle ones stop their animation immediately.
                if (animalAgent.HasActiveJob)
                {
                    animal.GetModule<AgentModule>().CancelCurrentJob();
                }
                else
                {
                    animalAgent.Controller.AbortCurrentAnimation(0f);
                }
                // Only animals whose occupied cells overlap the new object are moved away.
                if (animal.Spatial.OccupiedCells.Intersects(_entity.Spatial.OccupiedCells))
                {
                    animal.GetModule<AnimalMotionModule>().Reposition();
                }
            }

            {
                // The barycenter of the occupied cells gives the object's centre, at height 0, as
                // the origin of the wave.
                float baryX, baryZ;
                _entity.Spatial.OccupiedCells.CalcBarycenter(out baryX, out baryZ);
                Vector3 exactPosition = new Vector3(baryX, 0.0f, baryZ);
                enclosure.GetModule<EnclosureStageModule>().Stage.AddInfluence(new RadialShockWave(new StaticPosition(exactPosition.V2()), 20000f, 2f, 2f));
            }
        }
    }
}
