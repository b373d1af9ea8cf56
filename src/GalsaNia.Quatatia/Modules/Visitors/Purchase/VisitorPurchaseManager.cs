/*
 * Turns visitor counts into purchase wishes per store type. Each simulation tick raises each
 * type's Value, where 100 equals one purchase, and RefreshPurchases keeps one wish object in a
 * shared list per full 100. Visitor modules claim free wishes with AssignPurchaseWish and hand
 * them back with UnassignPurchaseWish; PerformPurchase completes a purchase, and RemovePurchase
 * takes a wish out and spends 100 of its type's Value. Purchase data comes from the first
 * ParkMessage, so that message has to arrive before a tick or any value query. When the park was
 * offline, accumulated value is spent directly as money on eligible stores instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Buildings.Stores;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Park.Simulation;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Visitors.Purchase
{
    public class VisitorPurchaseManager : InitializableService, IVisitorPurchaseManager
    {
        public VisitorPurchaseManager(IMessageBus messageBus, IVisitorManager visitorManager) : base(messageBus)
        {
            _visitorManager = visitorManager;
        }

        /// <summary>
        /// Registers both message handlers for cleanup, fetches the instance manager that the
        /// offline branch needs, and starts with an empty wish list.
        /// </summary>
        protected override void InitializeSelf()
        {
            AddSubscribtionForCleanup(_bus.Subscribe<SimTickMessage>(OnSimulationTick));
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkReceived));
            _instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            _visitorPurchases = new List<VOVisitorPurchase>();
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            // Clearing the data lets the next ParkMessage supply purchase info again.
            _purchaseInfo = null;
        }

        private void OnParkReceived(ParkMessage msg)
        {
            // Only the first ParkMessage is used while data is held. The held object is the park's
            // own PurchaseInfo, so every Value change below is made on that object.
            if (_purchaseInfo != null)
                return;

            _purchaseInfo = msg.Park.PurchaseInfo;
        }

        public IVisitorPurchase AssignPurchaseWish(VisitorData visitor)
        {
            // Hands out the first wish with no visitor; since RefreshPurchases shuffles the list,
            // the type handed out varies. Returns null when every wish is taken or the list is
            // empty.
            var unassigned = _visitorPurchases.FirstOrDefault(d => d.Visitor == null);

            if (unassigned != null)
            {
                unassigned.Visitor = visitor;
                return unassigned;
            }

            return null;
        }

        public void UnassignPurchaseWish(VisitorData visitor)
        {
            // Frees the visitor's wish for reuse without removing it or changing any Value.
            var unassigned = _visitorPurchases.FirstOrDefault(d => d.Visitor == visitor);

            if (unassigned != null)
                unassigned.Visitor = null;
        }

        public float GetPurchaseValue(StoreType purchaseType)
        {
            // First throws when no entry has the given type.
            return _purchaseInfo.PurchaseTypes.First(t => t.Type == purchaseType).Value;
        }

        public void RemovePurchase(VisitorData visitor)
        {
            // Only the first wish matching the visitor is handled.
            var purchase = _visitorPurchases.FirstOrDefault(d => d.Visitor == visitor);

            if (purchase != null)
            {
                // Dispose lets the owning visitor module see on its next update that the wish is
                // gone; subtracting 100 removes the value this wish stood for, so wish count and
                // Value stay matched.
                purchase.Visitor = null;
                purchase.Dispose = true;
                _visitorPurchases.Remove(purchase);
                _purchaseInfo.PurchaseTypes.First(t => t.Type == purchase.PurchaseType).Value -= 100f;
            }
        }

        public void PerformPurchase(VisitorData visitor, StoreModule atStore)
        {
            var purchase = _visitorPurchases.FirstOrDefault(d => d.Visitor == visitor);

            // A purchase only goes ahead while its type still holds at least one full purchase,
            // that is 100, of value.
            if (purchase != null && GetPurchaseValue(purchase.PurchaseType) >= 100)
            {
                var command = new PerformPurchaseCommand(purchase, visitor, this, atStore);
                command.Execute();
            }
        }

        private void OnSimulationTick(SimTickMessage msg)
        {
            var debug = new System.Text.StringBuilder();
            debug.AppendLine("current visitors: " + _visitorManager.CurrentVisitors);

            // Online ticks scale with current visitors and cap the value; offline catch-up uses
            // the maximum visitor count and pays stores directly.
            if (!msg.ParkState.WasOffline)
            {
                foreach (var purchaseType in _purchaseInfo.PurchaseTypes)
                {
                    // Increase per tick is the type's per-hour constant times the park's base
                    // increase times visitors times 100, divided by 3600. Example: constant 1,
                    // base 1 and 36 visitors give 3600/3600 = 1.
                    float purchaseIncrease = Const.Get("purchase_type_" + purchaseType.Type.ToString().ToLower() + "_per_hour_per_visitor") * msg.ParkState.ParkStateData.BasePurchaseIncreasePerVisitor * (_visitorManager.CurrentVisitors * 100) / 3600f; // 1/3600 = per second , 1/36 not needed as cap is 100 instead of 1
                    // The cap allows one purchase per started group of four visitors: 10 visitors
                    // gives ceil(2.5) = 3, so at most 300.
                    purchaseType.Value = Math.Min(purchaseType.Value + purchaseIncrease, (float)Math.Ceiling(_visitorManager.CurrentVisitors / 4f) * 100f);
                    debug.AppendLine("[SimTick] cap: " + (float) Math.Ceiling(_visitorManager.CurrentVisitors / 4f) * 100f);
                    debug.AppendLine("[SimTick] increase for " + purchaseType.Type.ToString().ToLower() + ": " + purchaseIncrease + " value is " + purchaseType.Value);
                }

                RefreshPurchases();
            }
            else
            {
                var maxVisitors = _visitorManager.CalcMaxVisitors();
                // Buildings are walked in reverse of the entity manager's order, so later entries
                // are served first.
                var buildings = _instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS).Reverse();

                debug.AppendLine("[Offline] base purchase increase: " + msg.ParkState.ParkStateData.BasePurchaseIncreasePerVisitor);
                foreach (var purchaseType in _purchaseInfo.PurchaseTypes)
                {
                    float purchaseIncrease = Const.Get("purchase_type_" + purchaseType.Type.ToString().ToLower() + "_per_hour_per_visitor") * msg.ParkState.ParkStateData.BasePurchaseIncreasePerVisitor * (maxVisitors * 100) / 3600f; // 1/3600 = per second
                    debug.AppendLine("[Offline] after simulation value before increase for " + purchaseType.Type.ToString().ToLower() + ": value is " + purchaseType.Value);
                    // No cap yet; the surplus is spent on stores first and capped afterwards.
                    purchaseType.Value = purchaseType.Value + purchaseIncrease;
                    debug.AppendLine("[Offline] increase for " + purchaseType.Type.ToString().ToLower() + ": " + purchaseIncrease + " value is " + purchaseType.Value);

                    // Full passes over the buildings repeat while 100 or more remains and the last
                    // pass paid at least one store, so a pass that pays nobody ends the loop and
                    // the value may stay at 100 or above.
                    bool loop = true;

                    while (purchaseType.Value >= 100 && loop != false)
                    {
                        loop = false;

                        foreach (var building in buildings)
                        {
                            if (purchaseType.Value < 100)
                                break;

                            // A store qualifies when it sells this type, its money is below its
                            // cap, it is not under construction, none of its current upgrades is
                            // unfinished, and it is connected to the path network.
                            var storeModule = building.GetModule<StoreModule>();
                            if (storeModule == null) continue;
                            if (!storeModule.StoreTemplate.StoreTypes.Contains(purchaseType.Type)) continue;
                            if (storeModule.StoreData.Money >= storeModule.StoreData.MoneyCap) continue;
                            var constructModule = building.GetModule<Quatatia.Modules.Construction.Entities.EntityConstructionModule>();
                            if (constructModule != null && constructModule.UnderConstruction) continue;
                            var upgradeModule = building.GetModule<Quatatia.Modules.Upgrades.UpgradeModule>();
                            if (upgradeModule != null)
                            {
                                var underUpgrade = false;

                                foreach(var upgrade in upgradeModule.CurrentUpgrades)
                                {
                                    if (!upgrade.Finished)
                                    {
                                        underUpgrade = true;
                                        break;
                                    }
                                }

                                if (underUpgrade) continue;
                            }
                            var pathnetworkConnectionModule = building.GetModule<Quatatia.Modules.PathNetwork.PathNetworkConnectionModule>();
                            if (!pathnetworkConnectionModule.IsConnected) continue;

                            // Each payment adds the template's MoneyIncrease, clipped to MoneyCap,
                            // and spends 100. Example: Value 250 with two qualifying stores pays
                            // both, leaves 50, and the loop stops.
                            storeModule.StoreData.Money = Math.Min((float)storeModule.StoreData.MoneyCap, storeModule.StoreData.Money +  storeModule.StoreTemplate.MoneyIncrease);
                            purchaseType.Value -= 100;

                            loop = true;
                        }
                    }
                }

                foreach (var purchaseType in _purchaseInfo.PurchaseTypes)
                {
                    // After distribution each value is capped as in online ticks, but by
                    // ceil(maxVisitors / 4) * 100.
                    purchaseType.Value = Math.Min(purchaseType.Value, (float)Math.Ceiling(maxVisitors / 4f) * 100f);
                }

                RefreshPurchases();
            }
        }

        /// <summary>
        /// Makes each type's wish count equal floor(Value / 100). The first loop removes while
        /// count*100 exceeds Value: 4 wishes and Value 250 removes two, at 400 and 300. The second
        /// adds while count*100 is below Value rounded down to 100: 2 wishes and Value 350 adds
        /// one.
        /// </summary>
        private void RefreshPurchases()
        {
            foreach (var purchaseType in _purchaseInfo.PurchaseTypes)
            {
                for(var i = _visitorPurchases.Count(d => d.PurchaseType == purchaseType.Type) * 100; i > purchaseType.Value; i -= 100)
                {
                    var purchase = _visitorPurchases.First(d => d.PurchaseType == purchaseType.Type);
                    // The removed wish is the first of that type, assigned or not; Dispose and the
                    // cleared visitor let its visitor module drop it.
                    purchase.Dispose = true;
                    purchase.Visitor = null;
                    _visitorPurchases.Remove(purchase);
                }

                for (var i = _visitorPurchases.Count(d => d.PurchaseType == purchaseType.Type) * 100; i < purchaseType.Value - (purchaseType.Value % 100f); i += 100)
                {
                    var newPurchase = new VOVisitorPurchase(purchaseType.Type);
                    _visitorPurchases.Add(newPurchase);
                }
            }

            var rand = new System.Random();
            // Random sort keys mix the order of types, which decides what AssignPurchaseWish hands
            // out first.
            _visitorPurchases = _visitorPurchases.OrderBy(p => rand.Next(0,100)).ToList();
        }
        
        IVisitorManager _visitorManager;
        /// <summary>
        /// Store-type values in units of 100 per purchase; null until the first ParkMessage and
        /// after DeInitializeSelf.
        /// </summary>
        VOPurchaseInfo _purchaseInfo;
        /// <summary>
        /// Pool of wish objects, one per full 100 of each type's value after a refresh; entries
        /// with no visitor are free.
        /// </summary>
        List<VOVisitorPurchase> _visitorPurchases;
        IInstanceManager _instanceManager;
    }
}
