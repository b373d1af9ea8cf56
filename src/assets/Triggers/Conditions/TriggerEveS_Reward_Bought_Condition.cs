/*
 * Task condition that tracks how many of one event reward the user has bought. Progress starts
 * from the BuyAmount of the matching entry in the event manager's event shop. It then grows with
 * each ShopItemBoughtMessage whose item id equals RewardId. The text and icon come from the
 * reward's shop template, which is looked up through the shop manager and cached. A click opens
 * the popup of the first current event whose template is a currency collection event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Assets.WonderlandEditor;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Events;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    [Description("Can be used to check whether a specific event reward has been bought (e.g. 'Buy X').")]
    public class EventRewardBoughtCondition : VOTaskCondition
    {
        // Private Properties:

        [NonSerialized]
        private VOEventRewardTemplate _template;

        // Constructor:

        public EventRewardBoughtCondition()
        {
        }

        // Public Methods:
        [JsonProperty("reward_id"),
        TypeConverter(typeof(global::Assets.WonderlandEditor.EventRewardConverter))]
        public string RewardId { get; set; }

        private VOEventRewardTemplate Template
        {
            get
            {
                if (_template == null)
                {
                    // The template is cached after the first successful lookup. The cast yields
                    // null if the shop item is not a VOEventRewardTemplate, and the lookup repeats
                    // on later reads while the cache stays null.
                    _template = ServiceLocator.Instance.GetService<IShopManager>().GetItem((MongoId)RewardId) as VOEventRewardTemplate;
                }
                return _template;
            }
        }

        // Protected Methods:
        protected override void Init()
        {
            Subscribe(_bus.Subscribe<ShopItemBoughtMessage>(OnItemBought));
        }

        private void OnItemBought(ShopItemBoughtMessage obj)
        {
            if (obj.Item.Id == RewardId)
            {
                // Adds the bought amount, so a progress of 2 plus a purchase of 3 gives 5.
                Progress += (int)obj.Amount;
            }
        }

        protected override int CalcProgress()
        {
            var eventMgr = ServiceLocator.Instance.GetService<IEventManager>();
            var reward = eventMgr.EventShop.FirstOrDefault(e => e.RewardId == RewardId);
            // No entry for the reward means nothing has been bought yet, so progress is 0.
            if (reward != null)
            {
                return (int)reward.BuyAmount;
            }
            return 0;
        }

        public override string GetTaskText()
        {
            return Loca.Get("task_event_reward_bought_text",
                "reward", Template.Translation);
        }

        public override Sprite GetIcon()
        {
            return Template.Icon;
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            var eventMgr = ServiceLocator.Instance.GetService<IEventManager>();
            // Only the first matching current event is used; if none is running, a click does
            // nothing.
            var eventt = eventMgr.CurrentEvents.FirstOrDefault(e => e.Template is ICurrencyCollectionEvent);
            if (eventt != null)
            {
                eventMgr.GetEventWizard(eventt.Template).OpenEventPopup();
            }
        }
    }
}
