/*
 * Places an enclosure object taken from inventory into a given enclosure, links it to that
 * enclosure and lets the animals living there react to it. ExecuteCommand first adjusts the
 * object's charges, records build statistics when the user product has XP count above zero, and
 * then runs the base creation. After that it stamps the enclosure id into the object's data,
 * registers the object in the enclosure's container, and starts an attraction tracker and
 * need-handler checks. The tracker callbacks detach themselves either when an animal reaches the
 * object or when the tracker stops.
 */
using System.Collections.Generic;
using System.Linq;
using Horde.Game;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Animals.Behaviours;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Animals
{
    public class CreateEnclosureObjectCommand : CreateEntityFromInventoryCommand
    {
        private EnclosureObjectDataProvider _enclosureObject;
        private GameEntity _enclosure;

        public CreateEnclosureObjectCommand(IProductTemplate product, EnclosureObjectDataProvider enclosureObject, GameEntity enclosure, IUserProduct userProduct)
            : base(product, enclosureObject, userProduct)
        {
            _enclosureObject = enclosureObject;
            _enclosure = enclosure;
        }

        protected override void ExecuteCommand()
        {
            // Runs before base.ExecuteCommand, so the warehouse product it reads is looked up
            // before the base creation step runs.
            ValidateCharges();

            if (_userProduct.XpCount > 0)
            {
                // The per-type key is built from the lower-cased enum name, so a Toy object
                // increments "enclosure_object_toy_built" next to the shared total.
                _statistics.IncrementStat("enclosure_object_" + _enclosureObject.Template.Type.ToString().ToLower() + "_built", 1);
                _statistics.IncrementStat("enclosure_object_built", 1);
            }
            base.ExecuteCommand();
            // The id and the container registration come after base.ExecuteCommand, which is the
            // step that creates the object's entity through the base command.
            _enclosureObject.Data.EnclosureInstanceId = _enclosure.GetModule<EnclosureDataProvider>().Id;
            _enclosure.GetModule<EnclosureContainerModule>().RegisterContainedEntity(_enclosureObject.Owner);
            AttractAnimals();
            TriggerNeedHandler();
        }

        /// <summary>
        /// Only objects whose entity carries IEnclosureNeedHandler trigger a check: Drinking
        /// objects go to the care module and Toy objects to the play module, while every other type
        /// does nothing here.
        /// </summary>
        private void TriggerNeedHandler()
        {
            if (_enclosureObject.Owner.HasModule<IEnclosureNeedHandler>())
            {
                switch (_enclosureObject.Template.Type)
                {
                    case EnclosureObjectType.Drinking:
                        _enclosure.GetModule<EnclosureNeedCareModule>().CheckEnclosureNeedHandler();
                        break;
                    case EnclosureObjectType.Toy:
                        _enclosure.GetModule<EnclosureNeedPlayModule>().CheckEnclosureNeedHandler();
                        break;
                }
            }
        }

        /// <summary>
        /// Feeding objects are skipped. For other objects that have a charge module, charges are
        /// filled to the "enclosure_object_charge_gain" constant and the XP factor is set to 1, but
        /// only when the warehouse product's XpCount is above zero; otherwise the charges are left
        /// as they are.
        /// </summary>
        private void ValidateCharges()
        {
            if (_enclosureObject.Template.Type == EnclosureObjectType.Feeding)
            {
                //No Charges. Not needed.
                return;
            }
            var module = _enclosureObject.Owner.GetModule<EnclosureObjectChargeModule>();
            if (module != null)
            {
                var product = _warehouse.GetProduct(_product.Id, null);
                if (product.XpCount > 0)
                {
                    module.SetCharges((int)Services.Const.Get("enclosure_object_charge_gain"));
                    module.SetXpFactor(1);
                }
            }
        }

        /// <summary>
        /// Attract animals to visit newly added EnclosureObject
        /// </summary>
        private void AttractAnimals()
        {
            // Nothing happens unless the enclosure holds at least one entity with an
            // AnimalMotionModule.
            if (_enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalMotionModule>().Count() > 0)
            {
                // The target area is the bounds of the object's occupied cells, grown by Expand(1,
                // 1), so animals count as arriving when they are next to the object.
                var rect = new Vectrics.Rectangle2D(_entity.Owner.Spatial.OccupiedCells.Bounds);
                rect.Expand(1, 1);
                AreaTrackTarget target = new AreaTrackTarget(rect);
                InteriorTrailsTracker tracker = new InteriorTrailsTracker(target, TrailsTracker.Behaviour.Always);
                tracker.InteriorDepth = 0.5f;
                tracker.OnActorReachedTarget += OnActorReachedTrackTarget;
                tracker.OnStopped += OnTrackerStopped;
                tracker.LiveTime = 10f;
                // Any earlier tracker under the "enclosureObjectAdded" key is stopped first, so
                // the enclosure runs only the newest one for this key.
                _enclosure.GetModule<EnclosureStageModule>().StopTracker("enclosureObjectAdded");
                _enclosure.GetModule<EnclosureStageModule>().AddTracker("enclosureObjectAdded", tracker);
            }
        }

        /// <summary>
        /// Removes both handlers so a tracker that ends without an animal arriving no longer calls
        /// back into this command.
        /// </summary>
        private void OnTrackerStopped(Tracker tracker)
        {
            (tracker as TrailsTracker).OnActorReachedTarget -= OnActorReachedTrackTarget;
            tracker.OnStopped -= OnTrackerStopped;
        }

        /// <summary>
        /// Reacts only when the arriving actor is an animal. Both handlers are removed before
        /// StopTracker, so this command is already detached from the tracker when it stops.
        /// </summary>
        private void OnActorReachedTrackTarget(TrailsTracker tracker, IMovingObject actor)
        {
            if (actor is AnimalMotionModule)
            {
                tracker.OnActorReachedTarget -= OnActorReachedTrackTarget;
                tracker.OnStopped -= OnTrackerStopped;
                _enclosure.GetModule<EnclosureStageModule>().StopTracker("enclosureObjectAdded");
                var animals = _enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalMotionModule>();
                // The flag makes only the first animal in enumeration order ForcePlay, while every
                // animal plays "default_happy".
                bool play = false;
                foreach (var animal in animals)
                {
                    animal.GetModule<AnimationModule>().WaitAndPlayAnimation("default_happy");
                    if (!play)
                    {
                        animal.GetModule<AgentModule>().GetBehaviour<AnimalPlayBehaviour>().ForcePlay();
                        play = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the enclosure's id with the command so the receiver can tie the new object to its
        /// enclosure.
        /// </summary>
        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            data.Add("enclosure_instance_id", _enclosure.GetModule<EnclosureDataProvider>().Id);
        }
    }
}
