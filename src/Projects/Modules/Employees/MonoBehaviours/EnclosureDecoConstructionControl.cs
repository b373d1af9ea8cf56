/*
 * Places enclosure decorations and records them against their enclosure.
 * EnclosureDecoConstructionControl.Construct finds the enclosure on the deco's cell and runs
 * CreateEnclosureDecoCommand. That command counts statistics when the user product has XP, runs
 * the base creation, and stores the enclosure's id on the deco. It then registers the deco with
 * the enclosure and, if animals are inside, starts a tracker that makes them play a happy
 * animation once one reaches the deco. UpdateEnclosureDecoCommand moves a deco's registration when
 * its stored enclosure id differs from its current enclosure. Both commands add
 * enclosure_instance_id to their transfer data.
 */
using UnityEngine;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Game.Entities;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Services;
using Vectrics;
using Horde.Game;
using Horde.Game.Tracking;
using Horde.Game.Tracking.Targets;

namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    public class CreateEnclosureDecoCommand : CreateEntityFromInventoryCommand
    {
        EnclosureDecoDataProvider _deco;
        GameEntity _enclosure;

        public CreateEnclosureDecoCommand(IProductTemplate product, EnclosureDecoDataProvider enclosureObject, GameEntity enclosure, IUserProduct userProduct) : base(product, enclosureObject, userProduct)
        {
            _deco = enclosureObject;
            _enclosure = enclosure;
        }

        protected override void ExecuteCommand()
        {
            // Statistics are counted only when the user product has XP. The key uses the
            // lower-cased enclosure type name, so a type named Foo gives enclosure_deco_foo_built.
            if (_userProduct.XpCount > 0)
            {
                _statistics.IncrementStat("enclosure_deco_" + _deco.Template.AllowedEnclosureType.ToString().ToLower() + "_built", 1f);
                _statistics.IncrementStat("enclosure_deco_built", 1f);
            }

            base.ExecuteCommand();
            // Stored in the deco's data, where UpdateEnclosureDecoCommand later compares it with
            // the enclosure the deco is registered in.
            _deco.Data.EnclosureInstanceId = _enclosure.GetModule<EnclosureDataProvider>().Id;
            _enclosure.GetModule<EnclosureContainerModule>().RegisterContainedEntity(_deco.Owner);

            AttractAnimals();
        }

        void AttractAnimals()
        {
            // The attraction starts only when the enclosure contains at least one entity with an
            // animal motion module.
            if (_enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalMotionModule>().Count() > 0)
            {
                // The target area is the bounds of the cells the new entity occupies, widened by
                // Expand so actors next to the deco also count.
                Rectangle2D r = new Rectangle2D(_entity.Owner.Spatial.OccupiedCells.Bounds);
                r.Expand(1f, 1f);
                AreaTrackTarget target = new AreaTrackTarget(r);
                InteriorTrailsTracker tracker = new InteriorTrailsTracker(target, TrailsTracker.Behaviour.Always);
                tracker.InteriorDepth = 0.5f;
                tracker.OnActorReachedTarget += OnActorReachedTrackTarget;
                tracker.OnStopped += OnTrackerStopped;
                tracker.LiveTime = 10;

                // Any tracker already under this key is stopped before the new one is added under
                // the same key.
                _enclosure.GetModule<EnclosureStageModule>().StopTracker("enclosureObjectAdded");
                _enclosure.GetModule<EnclosureStageModule>().AddTracker("enclosureObjectAdded", tracker);
            }
        }

        /// <summary>
        /// Unhooks both handlers when the tracker ends, so it no longer calls into this command.
        /// </summary>
        void OnTrackerStopped(Tracker tracker)
        {
            (tracker as TrailsTracker).OnActorReachedTarget -= OnActorReachedTrackTarget;
            tracker.OnStopped -= OnTrackerStopped;
        }

        void OnActorReachedTrackTarget(TrailsTracker tracker, IMovingObject actor)
        {
            // Only animals end the attraction; other actors reaching the area are ignored and the
            // tracker keeps running.
            if (actor is AnimalMotionModule)
            {
                tracker.OnActorReachedTarget -= OnActorReachedTrackTarget;
                tracker.OnStopped -= OnTrackerStopped;
                // The handlers are removed before stopping, so OnTrackerStopped does not run for
                // this stop.
                _enclosure.GetModule<EnclosureStageModule>().StopTracker("enclosureObjectAdded");

                IEnumerable<GameEntity> animalMotionModules = _enclosure.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalMotionModule>();

                // Every animal in the enclosure plays the animation, not only the one that
                // arrived.
                foreach (var a in animalMotionModules)
                {
                    a.GetModule<AnimationModule>().PlayAnimation("default_happy", null, false);
                }
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // Added after the base data so the creation request also names the enclosure that
            // holds the deco.
            data.Add("enclosure_instance_id", _enclosure.GetModule<EnclosureDataProvider>().Id);
        }
    }

    public class UpdateEnclosureDecoCommand : UpdateEntityCommand
    {
        EnclosureDecoDataProvider _enclosureObject;

        public UpdateEnclosureDecoCommand(string name, EnclosureDecoDataProvider entity) : base(name, entity)
        {
            _enclosureObject = entity;
        }

        protected override void ExecuteCommand()
        {
            base.ExecuteCommand();

            // A mismatch means the deco's data names another enclosure. The deco is unregistered
            // from its current enclosure and registered with the enclosure whose id matches. First
            // throws if no enclosure has that id.
            if (_enclosureObject.Data.EnclosureInstanceId != _enclosureObject.EnclosureEntity.GetModule<ParkObjectDataProvider>().Id)
            {
                _enclosureObject.EnclosureEntity.GetModule<EnclosureContainerModule>().UnregisterContainedEntity(_enclosureObject.Owner);
                var targetEnclosure = _enclosureObject.Owner.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Where(e => e.GetModule<ParkObjectDataProvider>().Id == _enclosureObject.Data.EnclosureInstanceId).First();
                var container = targetEnclosure.GetModule<EnclosureContainerModule>();
                container.RegisterContainedEntity(_enclosureObject.Owner);
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);
            // Sends the id from the deco's data, the same value the move above was based on.
            data.Add("enclosure_instance_id", _enclosureObject.Data.EnclosureInstanceId);
        }
    }

    public class EnclosureDecoConstructionControl : EntityConstructionControl
    {
        public EnclosureDecoConstructionControl(IProductTemplate product, bool buyItem, IUserProduct info = null) : base(product, buyItem, info, true)
        {
        }

        public override void Construct(GameEntity entity)
        {
            // Takes the first non-ground entity on the deco's cell that has an enclosure
            // container. The result is null when there is none.
            GameEntity enclosure = ServiceLocator.Instance.GetService<IInstanceManager>().Current.EntityManager.GetNonGroundEntitiesAt(entity.Spatial.Cell, false).FirstOrDefault(e => e.HasModule<EnclosureContainerModule>());
            CreateEnclosureDecoCommand cmd = new CreateEnclosureDecoCommand(Product, entity.GetModule<EnclosureDecoDataProvider>(), enclosure, _userProduct);
            cmd.Execute();
        }
    }
}
