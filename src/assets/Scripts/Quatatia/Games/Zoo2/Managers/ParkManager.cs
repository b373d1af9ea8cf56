/*
 * Turns a complete park response into game entities spread over several frames. HandleCompletePark
 * starts a coroutine that runs the base handler, spawns each package of park objects in
 * time-sliced batches and then spawns waste. It then publishes ParkMessage and runs the callback,
 * and after the next end of frame it publishes CompleteParkHandledMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Waste;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Util;
using UnityEngine;

namespace GalsaNia.Quatatia.Games.Zoo2
{
    public class ParkManager : BaseParkManager
    {
        /// <summary>
        /// Time budget in seconds (50 ms) of spawning work between yields in SpawnObjects.
        /// </summary>
        private const float MAX_BLOCKING_TIME = 0.05f;
        /// <summary>
        /// Static, so it is shared by every ParkManager instance, including friend parks. Each
        /// SpawnObjects call resets it when it starts.
        /// </summary>
        private static float _lastFrameTime;

        public ParkManager(IMessageBus messageBus, ParkService parkService, IEntityManager entityManager, IUserManager userManager) : base(messageBus, parkService, entityManager, userManager)
        {
        }

        protected override void HandleCompletePark(GetCompleteParkOfUserResponse response, Action callback)
        {
            // Unity runs a started coroutine immediately up to its first yield, so the base
            // handler completes before this method returns. The rest continues on later frames.
            ServiceLocator.Instance.GetService<ICoroutineStarter>().StartCoroutine(HandleCompleteParkCoroutine(response, callback));
        }

        private IEnumerator HandleCompleteParkCoroutine(GetCompleteParkOfUserResponse response, Action callback)
        {
            base.HandleCompletePark(response, callback);
            yield return null;

            // ToArray takes the package list once, before any spawning starts.
            var parkObjects = response.park.GetAllObjectsPackageWise().ToArray();
            foreach (var each in parkObjects)
            {
                foreach (var coroutineReturn in SpawnObjects(each))
                {
                    yield return coroutineReturn;
                }
            }

            SpawnWaste(response.park.Waste);

            _bus.Publish(new ParkMessage(this, ParkData));
            if (callback != null)
            {
                callback();
            }

            yield return new WaitForEndOfFrame();

            _bus.Publish(new CompleteParkHandledMessage(this));

            yield return null;
        }

        /// <summary>
        /// Whenever more than MAX_BLOCKING_TIME has passed since the last flush, adds the entities
        /// built so far to the EntityManager and yields until end of frame. For example, if elapsed
        /// time first passes 0.05 s after the 40th object, the check before the 41st flushes those
        /// 40, yields and restarts the clock. The check comes before each creation, so at least one
        /// object is built per slice, and a final flush adds the rest.
        /// </summary>
        protected IEnumerable SpawnObjects(IEnumerable<VOParkObject> parkObjects)
        {
            var entities = new List<GameEntity>();
            int count = 0;

            _lastFrameTime = Time.realtimeSinceStartup;
            GalsaNia.Core.Utils.Logger.ResetTime();
            var enumerator = parkObjects.GetEnumerator();
            Type type = null;
            while (enumerator.MoveNext())
            {
                if (Time.realtimeSinceStartup - _lastFrameTime > MAX_BLOCKING_TIME)
                {
                    _entityManager.AddEntities(entities, "GameObject");
                    entities.Clear();

                    _lastFrameTime = Time.realtimeSinceStartup;
                    yield return new WaitForEndOfFrame();
                }

                entities.Add(FactoryManager.CreateEntity(enumerator.Current));
                count++;
                type = enumerator.Current.GetType();
            }

            _entityManager.AddEntities(entities, "GameObject");

            yield return null;
        }

        /// <summary>
        /// Builds one entity per waste item through the WasteFactory taken from the definition
        /// repositories and reports each item to the waste manager with a fixed 100. All the
        /// entities are then added in one batch, with no time slicing.
        /// </summary>
        protected virtual void SpawnWaste(IEnumerable<VOWaste> waste)
        {
            var wasteManager = ServiceLocator.Instance.GetService<IWasteManager>();
            var wasteFactory = FactoryManager.GetFactory<WasteFactory>();
            var entities = new List<GameEntity>();

            foreach (var each in waste)
            {
                entities.Add(wasteFactory.CreateEntity("waste", each));
                wasteManager.WasteSpawned(100);
            }

            _entityManager.AddEntities(entities, "GameObject");
        }

    }
}
