/*
 * Runs the hunt-crows minigame. Up to five crows are spawned, each placed on a free cell of an
 * enclosure and registered as contained there, and each CrowHuntedMessage advances the progress
 * with a collect effect. The game is valid only while the park has at least one enclosure, which
 * SpawnCrows relies on to place crows. Crows are tracked in _crows for acceleration and in the
 * inherited ToFind list, which shrinks as crows are hunted.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Scripts.Motion;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Enclosures.Modules;
using GalsaNia.Quatatia.Modules.Interaction;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalsaNia.Quatatia.Modules.Minigames.HuntCrows
{
    public class HuntCrowsGame : AbstractMinigame
    {
        private IFactoryManager _factoryManager;
        private IInstanceManager _instanceManager;
        private IUnlockManager _unlockManager;

        public HuntCrowsGame(IMessageBus messageBus, IFactoryManager factoryManager,
            IInstanceManager instanceManager, IUnlockManager unlockManager,
            ICoroutineStarter coroutineStarter) : base(messageBus, coroutineStarter)
        {
            _factoryManager = factoryManager;
            _instanceManager = instanceManager;
            _unlockManager = unlockManager;
        }

        public override MinigameType Type
        {
            get { return MinigameType.HuntCrows; }
        }

        /// <summary>
        /// Valid as soon as any enclosure exists; the crow count then adapts to how many there are.
        /// </summary>
        public override bool ValidateConditions()
        {
            return _instanceManager.Current.EntityManager
                .GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Any();
        }

        protected override void OnStart()
        {
            SpawnCrows();
            AddSubscriptionForCleanup(_bus.Subscribe<CrowHuntedMessage>(OnCrowHunted));
        }

        /// <summary>
        /// Counts the job, drops the crow from ToFind and sends a collect effect from the crow's
        /// screen position to ProgressEffectTarget.
        /// </summary>
        private void OnCrowHunted(CrowHuntedMessage obj)
        {
            JobsDone++;
            ToFind.Remove(obj.Crow);

            var pos = WorldGUIUtils.World2UIPosition(obj.WorldPos);
            var effect = new CollectEffect(IconUtils.GetIcon("icon_level"), pos,
                ProgressEffectTarget, 1, true, "FriendPointCollectEffect");
            _bus.Publish(new EffectMessage(this, effect));
        }

        private List<GameEntity> _crows = new List<GameEntity>();

        private void SpawnCrows()
        {
            var entityFactory = _factoryManager.GetFactory<SimpleEntityFactory>();
            var entities = _instanceManager.Current.EntityManager
                .GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES)
                .ToList();

            // One crow per enclosure, capped at five; with three enclosures, TotalJobs is 3.
            TotalJobs = 5;
            if (entities.Count < 5)
            {
                TotalJobs = entities.Count;
            }

            for (var i=0; i<TotalJobs; i++)
            {
                var clone = entityFactory.CreateEntity("minigame_crow");

                clone.AddModule(new StagePathBlockerModule(null));
                clone.AddModule(new EntityInteractionModule(clone, _bus, _instanceManager, _unlockManager));
                // These services come from the ServiceLocator, not from the constructor.
                var crowModule = new CrowModule(_bus, ServiceLocator.Instance.GetService<IStageManager>(),
                    ServiceLocator.Instance.GetService<Sound.ISoundManager>());
                clone.AddModule(crowModule);

                // Random starting enclosure for this crow's placement search.
                var index = Random.Range(0, entities.Count);

                // Walks the enclosures cyclically from the random start, trying each once. With
                // four enclosures and start 2, the order is 2, 3, 0, 1, and the first with a free
                // cell takes the crow.
                for (var k = 0; k < entities.Count; k++)
                {
                    var enclosureEntity = entities.ElementAt(index);
                    index++;
                    if (index == entities.Count)
                    {
                        index = 0;
                    }

                    if(crowModule.MoveToFreeSpace(enclosureEntity))
                    {
                        // Registering the crow with the enclosure's container module ties it to
                        // the enclosure it was moved into.
                        enclosureEntity.GetModule<EnclosureContainerModule>().RegisterContainedEntity(clone);
                        break;
                    }
                }

                // The crow is added, tracked and counted whether or not a free cell was found.
                _instanceManager.Current.EntityManager.AddEntity(clone);
                _crows.Add(clone);
                ToFind.Add(clone);
            }
        }

        /// <summary>
        /// Accelerates every live crow, which removes each through its final click and so publishes
        /// one CrowHuntedMessage per crow.
        /// </summary>
        protected override void OnAccelerateConfirmed()
        {
            foreach (var crow in _crows)
            {
                if (!crow.Disposed)
                {
                    crow.GetModule<CrowModule>().Accelerate();
                }
            }
        }

        /// <summary>
        /// Only clears the tracking list; the crow entities are not removed here.
        /// </summary>
        protected override void OnCleanup()
        {
            _crows.Clear();
        }
    }
}
