/*
 * Runs the catch-animals minigame. One animal kind is chosen at random, that many animals are
 * spawned on walkable navigation rects and left to stroll, and each catch reported over the
 * message bus advances the progress. ValidateConditions and SpawnAnimals use the same rect choice,
 * so a game that passes validation has rects to spawn on. Spawned animals are tracked in _animals
 * for acceleration and in the inherited ToFind list, which shrinks as animals are caught.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Scripts;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Behaviours;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Minigames.CatchAnimals
{
    public class CatchAnimalsGame : AbstractMinigame
    {
        private IFactoryManager _factoryManager;
        private IInstanceManager _instanceManager;
        private IUnlockManager _unlockManager;

        public CatchAnimalsGame(IMessageBus messageBus, IFactoryManager factoryManager,
           IInstanceManager instanceManager, IUnlockManager unlockManager,
            ICoroutineStarter coroutineStarter) : base(messageBus, coroutineStarter)
        {
            _factoryManager = factoryManager;
            _instanceManager = instanceManager;
            _unlockManager = unlockManager;
        }

        public override MinigameType Type
        {
            get { return MinigameType.CatchAnimals; }
        }

        public override bool ValidateConditions()
        {
            // Prefers rects inside the park; if there are none, it falls back to strolling rects
            // whose Area.Y is at least 16.
            var pathposIndoor = _instanceManager.Current.PathManager.GetNavRectsInPark().ToList();
            if(pathposIndoor.Count==0)
            {
                pathposIndoor = _instanceManager.Current.PathManager.GetNavRects().Where(e => e.Area.Y >= 16 && e.StrollingArea).ToList();
             }
            return pathposIndoor.Count > 0;
        }

        protected override void OnStart()
        {
            SpawnAnimals();
            // Subscribes after spawning and hands the token to the base class, so the subscription
            // ends with cleanup.
            AddSubscriptionForCleanup(_bus.Subscribe<AnimalCatchedMessage>(OnAnimalCatched));
        }

        /// <summary>
        /// Each caught animal counts one job and leaves ToFind. It also sends a collect effect from
        /// its screen position to ProgressEffectTarget, which MinigameUI sets to its icon.
        /// </summary>
        private void OnAnimalCatched(AnimalCatchedMessage obj)
        {
            JobsDone++;
            ToFind.Remove(obj.Animal);

            var pos = WorldGUIUtils.World2UIPosition(obj.WorldPos);
            var effect = new CollectEffect(IconUtils.GetIcon("icon_level"), pos,
                ProgressEffectTarget, 1, true, "FriendPointCollectEffect");
            _bus.Publish(new EffectMessage(this, effect));
        }

        internal struct CatchAnimalConfig
        {
            public string Name;
            public string Sound;
            public int Amount;
        }

        /// <summary>
        /// One entry is picked per game; Amount becomes TotalJobs and Sound is passed to each
        /// animal's AnimalCatchModule.
        /// </summary>
        private static List<CatchAnimalConfig> AnimalsAndAmount = new List<CatchAnimalConfig>
        {
            new CatchAnimalConfig
            {
                Name = "minigame_goat",
                Sound = "animal_goat",
                Amount = 10
            },
            new CatchAnimalConfig
            {
                Name = "minigame_rabbit",
                Sound = "animal_rabbit",
                Amount = 10
            },
        };

        private List<GameEntity> _animals = new List<GameEntity>();

        private void SpawnAnimals()
        {
            var entityFactory = _factoryManager.GetFactory<SimpleEntityFactory>();
            var pathManager = _instanceManager.Current.PathManager;

            var count = AnimalsAndAmount.Count;
            // The int overload of Random.Range excludes the upper bound, so with two entries the
            // index is 0 or 1.
            var data = AnimalsAndAmount.ElementAt(Random.Range(0, count));

            TotalJobs = data.Amount;

            for(var i=0; i<TotalJobs; i++)
            {
                var clone = entityFactory.CreateEntity(data.Name, "Agent");
                // Nav rects are queried again for every animal, using the same fallback as
                // ValidateConditions.
                var navRectsOutdoor = _instanceManager.Current.PathManager.GetNavRectsInPark().ToList();


                if (navRectsOutdoor.Count==0)
                {
                    navRectsOutdoor = _instanceManager.Current.PathManager.GetNavRects().Where(e => e.Area.Y >= 16 && e.StrollingArea).ToList();
                }
                var rect = navRectsOutdoor[Random.Range(0, navRectsOutdoor.Count - 1)];
                // Keeps the animal one unit inside each edge of the rect; for X 10 and X2 20, the
                // x coordinate is drawn between 11 and 19.
                clone.Spatial.MoveTo(Random.Range(rect.Area.X+1, rect.Area.X2-1), Random.Range(rect.Area.Y+1, rect.Area.Y2-1), 0);

                clone.AddModule(new VisitorMotionModule());
                clone.AddModule(new AnimationModule());
                clone.AddModule(new EntityInteractionModule(clone, _bus, _instanceManager, _unlockManager));

                clone.AddModule(new AnimalCatchModule(_bus, data.Sound));

                // The agent combines staying on the path network with strolling, so animals keep
                // moving along park paths.
                clone.AddModule(new AgentModule(new StayOnPathBehaviour(pathManager), new StrollBehaviour(pathManager)));

                _animals.Add(clone);
                ToFind.Add(clone);
            }

            // All animals are registered with the entity manager in one batch after every one is
            // configured.
            _instanceManager.Current.EntityManager.AddEntities(_animals);
        }

        /// <summary>
        /// Catches each animal that has not been disposed, skipping disposed ones.
        /// </summary>
        protected override void OnAccelerateConfirmed()
        {
            foreach (var animal in _animals)
            {
                if (!animal.Disposed)
                {
                    animal.GetModule<AnimalCatchModule>().Catch();
                }
            }
        }

        /// <summary>
        /// Only clears the tracking list; the animal entities are not removed here.
        /// </summary>
        protected override void OnCleanup()
        {
            _animals.Clear();
        }
    }
}
