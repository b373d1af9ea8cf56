/*
 * Base for task conditions whose progress is the number of entities in the main park instance that
 * pass a subclass test. Init resolves the instance manager and subscribes to park, build and
 * removal messages. When the main park's data arrives, a full recount runs through CalcProgress.
 * Builds and removals instead adjust Progress by one. Init must run before CalcProgress or any
 * handler, because they all use the instance manager it sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [Serializable]
    public abstract class BaseInParkCondition : VOTaskCondition
    {
        [NonSerialized] private IInstanceManager _instanceManager;

        /// <summary>
        /// Subclasses decide which entities count; the same test serves the full recount and every
        /// build or removal message, so both paths agree.
        /// </summary>
        protected abstract bool CheckEntityMatch(GameEntity entity);

        /// <summary>
        /// Overridden only to hide the property from the property grid; getter and setter pass
        /// straight through to the base.
        /// </summary>
        [Browsable(false)]
        public override bool CalcStartCount
        {
            get { return base.CalcStartCount; }
            set { base.CalcStartCount = value; }
        }

        protected override int CalcProgress()
        {
            int iCount = 0;
            IEnumerable<GameEntity> entities = _instanceManager.Main.EntityManager.GetEntities();
            foreach (GameEntity entity in entities)
            {
                if (CheckEntityMatch(entity))
                {
                    iCount++;
                }
            }
            return iCount;
        }

        protected override void Init()
        {
            _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

            Subscribe(_bus.Subscribe<ParkMessage>(OnParkReceived));
            Subscribe(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            Subscribe(_bus.Subscribe<EntityRemovingMessage>(OnEntityRemoved));
        }

        /// <summary>
        /// Only messages for the park currently loaded in the main instance trigger a recount;
        /// messages about other parks are ignored.
        /// </summary>
        private void OnParkReceived(ParkMessage msg)
        {
            string parkId = _instanceManager.Main.ParkManager.ParkData.Id;
            if (msg.Park.Id == parkId)
                RefreshProgress();
        }

        private void OnEntityBuilt(GameEntityMessage msg)
        {
            if (CheckEntityMatch(msg.GameEntity))
                Progress++;
        }

        /// <summary>
        /// Mirrors OnEntityBuilt: each matching entity that is being removed lowers progress by
        /// one.
        /// </summary>
        private void OnEntityRemoved(EntityRemovingMessage msg)
        {
            if (CheckEntityMatch(msg.Entity))
                Progress--;
        }
    }
}
