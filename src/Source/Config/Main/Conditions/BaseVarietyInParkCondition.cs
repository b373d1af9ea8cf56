/*
 * Base for task conditions whose progress is the number of distinct TTemplate park object
 * templates found in the main park, restricted to one entity type and a subclass filter. Copies of
 * the same template count only once. Because of that, any matching build or removal triggers a
 * full recount rather than an increment. Init resolves the instance manager and subscribes to
 * park, build and removal messages, and it must run before progress is computed.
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
    public abstract class BaseVarietyInParkCondition<TTemplate> : VOTaskCondition
        where TTemplate : VOParkObjectTemplate
    {
        [NonSerialized]
        private IInstanceManager _instanceManager;

        /// <summary>
        /// Only entities of this type are scanned during a recount.
        /// </summary>
        protected abstract GameEntityType FittingEntityType { get; }

        protected abstract bool CheckTemplateMatch(TTemplate template);

        [Browsable(false)]
        public override bool CalcStartCount
        {
            get { return base.CalcStartCount; }
            set { base.CalcStartCount = value; }
        }

        protected override int CalcProgress()
        {
            // Holds template ids: three entities sharing one template plus one entity of another
            // template give progress 2.
            HashSet<string> uniqueIds = new HashSet<string>();
            IEnumerable<GameEntity> entities = _instanceManager.Main.EntityManager.GetEntitiesOfType(FittingEntityType);
            foreach (GameEntity entity in entities)
            {
                VOParkObjectTemplate template = entity.GetModule<ParkObjectDataProvider>().Template;
                if (CheckMatch(template))
                {
                    uniqueIds.Add(template.Id);
                }
            }
            return uniqueIds.Count;
        }

        protected override void Init()
        {
            _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

            Subscribe(_bus.Subscribe<ParkMessage>(OnParkReceived));
            Subscribe(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            // The removal message carries the template itself, so OnEntityRemoved matches on it
            // directly instead of reading a module from the entity.
            Subscribe(_bus.Subscribe<GameEntityRemovedMessage>(OnEntityRemoved));
        }

        private void OnParkReceived(ParkMessage msg)
        {
            string parkId = _instanceManager.Main.ParkManager.ParkData.Id;
            if (msg.Park.Id == parkId)
                RefreshProgress();
        }

        private void OnEntityBuilt(GameEntityMessage msg)
        {
            if (CheckMatch(msg.GameEntity.GetModule<ParkObjectDataProvider>().Template))
                RefreshProgress();
        }

        private void OnEntityRemoved(GameEntityRemovedMessage msg)
        {
            // Recounts for the same reason: removing one of two copies keeps the template counted.
            if (CheckMatch(msg.Template))
                RefreshProgress();

        }

        private bool CheckMatch(VOParkObjectTemplate template)
        {
            // The is-check rejects templates of other types, and also null, before the cast.
            if (!(template is TTemplate))
                return false;

            return CheckTemplateMatch((TTemplate) template);
        }

    }
}
