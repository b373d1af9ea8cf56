/*
 * Keeps a pool of visitor desire slots, sized so that categories the player has built little of
 * attract more desires. Four templates each pair a desire type with shop categories and a
 * threshold. RecalcAllPercentages counts, per template, the items the player's level allows and
 * how many are already built. RefreshDesires then turns each built percentage into a slot count
 * scaled by the visitor count. Visitor modules claim free slots with AssignDesire and release them
 * with UnassignDesire, while slots cut by a refresh are flagged Disposing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Visitors.Mood;
using GalsaNia.Quatatia.Modules.Visitors.Movement;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Modules.Notifications;

namespace GalsaNia.Quatatia.Modules.Visitors.Desires
{
    /// <summary>
    /// responsible to assign the desires models based on the current avaible shop and buildings in the park
    /// </summary>
    public class VisitorDesireManager : InitializableService, IVisitorDesireManager 
    {
        private IInstanceManager _instanceManager;
        /// <summary>
        /// A fixed set built in the constructor. Each threshold is the built share at or above
        /// which its template gets no slots.
        /// </summary>
        private List<VOVisitorDesireTemplate> _desireTemplates;
        /// <summary>
        /// The desire slots, where a slot with a null Visitor is free. Refreshes add and remove
        /// slots per template.
        /// </summary>
        private List<VOVisitorDesire> _visitorDesires = new List<VOVisitorDesire>();
        private IShopManager _shopManager;
        private IUserLevelProvider _userLevelProvider;
        private IVisitorManager _visitorManager;



        public VisitorDesireManager(IMessageBus bus, IShopManager shopManager, IUserLevelProvider userLevelProvider, IVisitorManager visitorManager, IInstanceManager instanceManager) : base(bus)
        {
            _shopManager = shopManager;
            _userLevelProvider = userLevelProvider;
            _visitorManager = visitorManager;
            _instanceManager = instanceManager;

            _desireTemplates = new List<VOVisitorDesireTemplate>()
            {
                new VOVisitorDesireTemplate(VisitorDesireType.Animals, new[]{ ShopCategory.Animal }, 0.9f),
                new VOVisitorDesireTemplate(VisitorDesireType.Decorations, new[]{ ShopCategory.Decoration }, 0.5f),
                new VOVisitorDesireTemplate(VisitorDesireType.Stores, new[]{ ShopCategory.Shop }, 0.9f),
                new VOVisitorDesireTemplate(VisitorDesireType.Toilets, new[]{ ShopCategory.Toilet }, 0.5f)
            };
        }

        protected override void InitializeSelf()
        {
            // Subscriptions go through the base class so they are cleaned up with it. The first
            // full recount waits for AllInitializedMessage.
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityBuiltMessage>(OnEntityBuilt));
            AddSubscribtionForCleanup(_bus.Subscribe<GameEntityRemovedMessage>(OnEntityRemoved));
            AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));
            AddSubscribtionForCleanup(_bus.Subscribe<CurrentVisitorsChangedMessage>(OnVisitorsChanged));
            _visitorDesires = new List<VOVisitorDesire>();

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        #region IVisitorDesireManager

        /// <summary>
        /// Assigns a new random desire to a visitor if possible
        /// </summary>
        /// <param name="visitor"></param>
        /// <returns>the assigned desire or null if no visitor desire available</returns>
        public IVisitorDesire AssignDesire(VisitorData visitor)
        {
            // Hands out the first free slot in list order, without checking whether the visitor
            // already holds one. A null result means no slot is free, so callers retry later.
            var s = _visitorDesires.Count;
            for (var i = 0; i < s; i++)
            {
                var visitorDesire = _visitorDesires[i];
                if (visitorDesire.Visitor == null)
                {
                    visitorDesire.Visitor = visitor;
                    return visitorDesire;
                }
            }

            return null;
        }

        /// <summary>
        /// Get all visitor desire which currently have a visitor assigned    
        /// </summary>
        /// <returns></returns>
        public List<VOVisitorDesire> GetAssignedDesires()
        {
            // Returns a new list, so callers can iterate it while slots change.
            return _visitorDesires.Where(each => each.Visitor != null).ToList();
        }

        /// <summary>
        /// Detaches the given visitor from the desire (if any) so the visitor can claim a new desire
        /// </summary>
        /// <param name="visitor"></param>
        public void UnassignDesire(VisitorData visitor)
        {
            // Finds the slot by its Visitor reference; a visitor without a slot changes nothing.
            var desire = _visitorDesires.FirstOrDefault(d => d.Visitor == visitor);
            if (desire != null)
            {
                desire.Visitor = null;
            }
        }
        #endregion

        #region private
        /// <summary>
        /// recalculates the percentages of built kinds based on the current shop, udpates each desire if the maxVisitors have changed for a desire template
        /// </summary>
        /// <param name="refreshAll">if true each sub percentage for the shop category is recalculated, this can be a COSTLY operation, so use it only when neeeded</param>
        private void RefreshDesires(bool refreshAll=false)
        {
            // update available (based on user level) and built items for templates only if neccesary

            if (refreshAll)
            {
                RecalcAllPercentages();
            }

            // Sets the per-template budget: a quarter of the visitors split evenly over the
            // templates, rounded up. For example, 30 visitors and 4 templates give 30/4 = 7.5,
            // then 7.5/4 = 1.875, so 2. Zero visitors gives 0 and removes every slot.
            var visitorCount = (int) Math.Ceiling((float) _visitorManager.CurrentVisitors / 4 / (float) _desireTemplates.Count);

            foreach (var template in _desireTemplates)
            {
                var maxVisitors = 0;
                // Slots fall linearly from the full budget at 0% built to none at the threshold,
                // and templates above it get none. For example, Decorations at 0.25 built with
                // threshold 0.5 and a budget of 2 gives (1 - 0.5) * 2 = 1 slot.
                if (template.BuiltPercentage <= template.Threshold)
                {
                    maxVisitors = (int)Math.Ceiling((1 - (template.BuiltPercentage / template.Threshold)) * visitorCount);
                }
                
                var currentCount = _visitorDesires.Count(d => d.Template == template);
                
                var i = currentCount;

                // Excess slots are taken from the front of the list even when a visitor holds
                // them. Disposing tells that visitor's module to drop the desire.
                while (i > maxVisitors)
                {
                    
                    var todremove = _visitorDesires.First(d => d.Template == template);
                    todremove.Disposing = true;
                    _visitorDesires.Remove(todremove);
                    currentCount--;
                    i--;
                }

                // Missing slots are added unassigned for AssignDesire to hand out.
                for (var j = currentCount; j < maxVisitors; j++)
                {

                    var desire = new VOVisitorDesire {Template = template};
                    _visitorDesires.Add(desire);
                }
            }
            // Published on every refresh, even when no slot count changed.
            _bus.Publish(new VisitorDesiresChangedMessage(this));
        }

        /// <summary>
        /// recalculates all the percentages (might be costly!)
        /// </summary>
        private void RecalcAllPercentages()
        {
            var currentLevel = _userLevelProvider.Level.Level;

            //categories are unique for the user's level
            var shopItems = _shopManager.GetItems();
            var buildings = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS);
            var animals = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS);
            var decorations = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);

            //reset the counts before recalculating them
            foreach (var template in _desireTemplates)
            {
                template.AvailableItems = 0;
                template.BuiltItems = 0;
            }

            //count possible items for the desire templates
            foreach (var shopItem in shopItems)
            {
                // Only product items that the player's current level already unlocks count as
                // available.
                if (shopItem.MinLevel <= currentLevel && shopItem.Type == ShopItemType.Product)
                {
                    //to be a valid desire the item must have one of the template categories
                    foreach (var template in _desireTemplates.Where(template => shopItem.Categories.Any(c => template.ShopCategories.Contains(c))))
                    {
                        // Available items are summed from buy limits at this level, so
                        // BuiltPercentage measures built copies against the buyable maximum.
                        template.AvailableItems += shopItem.GetCurrentBuyLimit(currentLevel);

                        var item = shopItem as ProductShopInfo;

                        var constructionPlan = item.ProductTemplate.GetExtensionData<IConstructionPlan>();
                        if (constructionPlan != null)
                        {
                            // Animals are checked against animal entities and Stores against
                            // buildings; every other type, including Toilets, is checked against
                            // decorations.
                            var objectsToCheck =
                                template.DesireType == VisitorDesireType.Animals ? animals :
                                template.DesireType == VisitorDesireType.Stores ? buildings :
                                decorations;
                            foreach (var entity in objectsToCheck)
                            {
                                var dataProvider = entity.GetModule<ParkObjectDataProvider>();
                                // An entity counts as built when its park object template id
                                // equals the construction plan's object id.
                                if (dataProvider != null && String.Equals(dataProvider.Template.Id.Value, constructionPlan.ObjectId))
                                {
                                    template.BuiltItems++;
                                }
                            }
                        }
                    }
                }
            }

            //update the percentages
            foreach (var template in _desireTemplates)
            {
                // With no available items the percentage is 0, which yields the full slot budget
                // on the next refresh.
                template.BuiltPercentage = template.AvailableItems > 0 ? (float)template.BuiltItems / (float)template.AvailableItems : 0f;
            }

            // If every template were above its threshold, no slots would exist, so Animals is
            // pinned to 0.5. With threshold 0.9 and a budget of 2, that gives ceil((1 - 0.5/0.9) *
            // 2) = ceil(0.89) = 1 slot.
            if (_desireTemplates.All(t=> t.BuiltPercentage > t.Threshold))
            {
                _desireTemplates.First(t => t.DesireType == VisitorDesireType.Animals).BuiltPercentage = 0.5f;
            }
        }
        #endregion	

        #region eventhandlers

        private void OnEntityBuilt(GameEntityBuiltMessage msg)
        {
            OnEntityCountChanged(msg.GameEntity, +1);
        }

        private void OnEntityRemoved(GameEntityRemovedMessage msg)
        {
            OnEntityCountChanged(msg.GameEntity, -1);
        }

        /// <summary>
        /// Updates incrementally instead of doing a full recount. Only the first template sharing a
        /// category with the entity's shop item is adjusted, and its built count is capped at the
        /// available count. The same all-above-threshold fallback runs before the refresh. Entities
        /// without a ShopEntityModule, or matching no template, change nothing.
        /// </summary>
        private void OnEntityCountChanged(GameEntity entity, int change)
        {
            ShopEntityModule shop_mod;
            if (entity.HasModule<ShopEntityModule>(out shop_mod))
            {
                foreach (var template in _desireTemplates)
                {
                    if (shop_mod.Item.Categories.Any(c => template.ShopCategories.Contains(c)))
                    {
                        template.BuiltItems = Math.Min(template.AvailableItems, template.BuiltItems + change);
                        template.BuiltPercentage = template.AvailableItems > 0 ? (float)template.BuiltItems / (float)template.AvailableItems : 0f;

                        if (_desireTemplates.All(t=> t.BuiltPercentage > t.Threshold))
                        {
                            _desireTemplates.First(t => t.DesireType == VisitorDesireType.Animals).BuiltPercentage = 0.5f;
                        }
                        RefreshDesires();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// the first refresh invoke is here, because all is definetive setup here!
        /// </summary>
        /// <param name="msg"></param>
        private void OnAllInitialized(AllInitializedMessage msg)
        {
            // The full recount runs here because shop, level and entity state are complete only
            // after all services have initialized.
            RefreshDesires(true);
        }

        private void OnVisitorsChanged(CurrentVisitorsChangedMessage obj)
        {
            // A visitor count change only resizes the slots and reuses the existing percentages.
            RefreshDesires();
        }

        #endregion


    }
}
