/*
 * Marks the queued spot at a store where visitors buy. Init must run first, because it supplies
 * the store, its construction module and the purchase manager that the other members use. A
 * visitor may interact only while holding a current purchase of a type the store sells, and only
 * while the store is built and below its money cap. The action then queues a BuyAtStoreJob whose
 * callback performs the purchase, calls onDone and dequeues the visitor.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Visitors.Purchase;
using GalsaNia.Quatatia.Park.EntityModules;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Buildings.Stores {
    public class StoreActionSpot : UnorderedQueuedActionSpot {
        private StoreModule _store;
        private IVisitorPurchaseManager _purchaseManager;
        private EntityConstructionModule _constructionModule;
        
        public void Init(StoreModule store, IVisitorPurchaseManager purchaseManager) {
            _store = store;
            _constructionModule = _store.Owner.GetModule<EntityConstructionModule>();
            _purchaseManager = purchaseManager;
        }

        public override float Chance
        {
            get { return 0.0f; }
        }

        public override bool MayInteract(GameEntity entity)
        {
            IVisitorPurchase purchase = entity.GetModule<VisitorPurchaseModule>().GetCurrentPurchase();
            if (purchase == null)
                return false;
            return !_constructionModule.UnderConstruction && _store.StoreTemplate.StoreTypes.Contains(purchase.PurchaseType) &&
                      _store.StoreData.Money < _store.StoreData.MoneyCap;
        }

        public override void ExecuteAction(GameEntity entity, System.Action onDone = null)
        {
            // A full store queues no job, and onDone is not called on this path.
            if (_store.StoreData.Money >= _store.StoreData.MoneyCap)
                return;

            entity.GetModule<AgentModule>().AddBehaviourJob(new BuyAtStoreJob(
                _store, this, _store.StoreTemplate.BuyDuration, () => {
                    // Checked again because the store can reach its cap while the visitor waits.
                    // The visitor is dequeued even when no purchase happens.
                    if (_store.StoreData.Money < _store.StoreData.MoneyCap) {
                        _purchaseManager.PerformPurchase(entity.GetModule<VisitorPurchaseModule>().VisitorData, _store);    
                    }

                    if (onDone!=null)
                        onDone();

                    _visitorQueue.Dequeue();
                }
            ), false);
        }
    }
}
