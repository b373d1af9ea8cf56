/*
 * Keeps the player's boosters and the booster templates, and rolls the items inside a booster.
 * Templates come back through GetRequest's callback. The user's boosters come from
 * UserDataReceivedMessage and are linked to product templates on arrival. Opening a booster runs
 * OpenBoosterCommand and shows BoosterGameWindow as an overlay, and only one opened but unredeemed
 * booster may exist at a time. Revealed item ids are also stored in PlayerPrefs. When the loading
 * screen hides, reveals missing from the received user data are replayed and any unfinished
 * booster game is shown again. As a product template extender, it reads each product's
 * "in_booster" list, which RollBoosterItems uses to decide which products a booster may hold.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterManager : InitializableService, ITemplateRequester, IBoosterManager, IProductTemplateExtender
    {
        private const string PLAYER_PREFS_BOUGHT_BOOSTERS = "bought_boosters";
        private const string PLAYER_PREFS_REVEALED_ITEMS = "revealed_booster_items";

        /// <summary>
        /// Product id of the key item. GetKeyAmount counts it in the warehouse, and
        /// ResendRevealedItems buys one when none is left.
        /// </summary>
        private const string PRODUCT_ID_BOOSTER_KEY = "product_booster_key";

        private VOBoosterTemplate[] _boosterTemplates;
        private IUserLevelProvider _levelProvider;
        private List<VOBooster> _userBoosters;
        private IShopManager _shopManager;
        private IProductManager _productManager;
        private IPaymentManager _paymentManager;

        public BoosterManager(IMessageBus messageBus, IUserLevelProvider levelProvider, IProductManager productManager, IPaymentManager paymentManager, IShopManager shopManager) : base(messageBus)
        {
            _levelProvider = levelProvider;
            _productManager = productManager;
            _paymentManager = paymentManager;
            _userBoosters = new List<VOBooster>();
            _shopManager = shopManager;
            // Subscribed in the constructor rather than in InitializeSelf, so user data is taken
            // in even before this service is initialized.
            _bus.Subscribe<UserDataReceivedMessage>(OnUserReceived);

            productManager.RegisterProductInfoHandler(this);
        }

        public IEnumerable<IBoosterTemplate> Templates
        {
            get { return _boosterTemplates; }
        }

        protected override void InitializeSelf()
        {
            // Registered for cleanup, so the subscription is released together with the service's
            // other cleanup subscriptions.
            AddSubscribtionForCleanup(_bus.Subscribe<LoadingScreenHiddenMessage>(OnLoadingScreenHidden));

            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }

        public int GetBoosterAmount(string templateId)
        {
            // Counts only unopened boosters of the given template.
            return _userBoosters.Count(b => b.TemplateId == templateId && !b.Opened);
        }

        public IBoosterTemplate GetTemplate(string templateId)
        {
            return Templates.FirstOrDefault(t => t.Id == templateId);
        }

        /// <summary>
        /// Adds the booster locally with a fresh MongoId and the player's current level, then tells
        /// listeners that booster counts changed. BuyBoosterRequest calls this.
        /// </summary>
        public IBooster AddBooster(string templateId)
        {
            VOBooster booster = new VOBooster
            {
                Id = MongoId.CreateNew(),
                Opened = false,
                TemplateId = templateId,
                UserLevel = _levelProvider.Level.Level
            };

            _userBoosters.Add(booster);

            _bus.Publish(new BoosterAmountChangedMessage(this));

            return booster;
        }
        
        public int GetKeyAmount()
        {
            return _productManager.GetWarehouse().GetProductCount(PRODUCT_ID_BOOSTER_KEY);
        }

        public IProductTemplate GetKeyProduct()
        {
            return _productManager.GetTemplate(PRODUCT_ID_BOOSTER_KEY);
        }

        public void OpenBooster(string templateId)
        {
            // Refuses while any booster is opened but not yet redeemed, so only one booster game
            // can run at a time.
            if(_userBoosters.Any(b => b.Opened && !b.Redeemed))
            {
                // only one booster at a time
                return;
            }

            // Takes the first unopened, unredeemed booster of this template. When there is none,
            // nothing happens.
            VOBooster booster = _userBoosters.FirstOrDefault(b => b.TemplateId == templateId && !b.Opened && !b.Redeemed);

            if(booster == null)
            {
                return;
            }
            
            OpenBoosterCommand cmd = new OpenBoosterCommand(booster, this);
            cmd.Execute();

            // Passes true for waitForValidation here. OnLoadingScreenHidden reopens a pending game
            // with false.
            ShowBoosterGame(booster, true);

            _bus.Publish(new BoosterAmountChangedMessage(this));
        }

        private void ShowBoosterGame(VOBooster booster, bool waitForValidation)
        {
            _bus.Publish(new Navigate(this, typeof(BoosterGameWindow), NavigateAction.Show, WindowMode.ShowOverlay, new BoosterGameWindowAction(booster, waitForValidation)));
        }

        /// <summary>
        /// Builds exactly 8 items. For each slot it picks a rarity, then a product of that rarity
        /// from the allowed pool.
        /// </summary>
        public IEnumerable<VOBoosterItem> RollBoosterItems(int level, string templateId)
        {
            // The pool allows products up to "booster_level_range" levels above the given level.
            // For example, level 10 with a range of 3 admits products with MinLevel up to 13.
            int range = (int)Const.Get("booster_level_range");

            List<IProductTemplate> possibleItems = new List<IProductTemplate>();
            foreach(IProductTemplate product in _productManager.GetTemplates())
            {
                VOBoosterProductInfo boosterInfo;

                // A product counts only if its booster extension data lists this template id,
                // which comes from the "in_booster" array parsed in GetExtensionData.
                if(product.HasExtensionData(out boosterInfo) && boosterInfo.InBooster.Contains(templateId) && product.MinLevel <= level + range)
                {
                    possibleItems.Add(product);
                }
            }
            
            IBoosterTemplate template = GetTemplate(templateId);

            // Counts, per rarity, how many slots have already been forced to at least that rarity.
            // Every enum value starts at 0.
            Dictionary<ProductRarity, int> fixedRarities = new Dictionary<ProductRarity, int>();
            foreach (ProductRarity rarity in Enum.GetValues(typeof(ProductRarity)))
            {
                fixedRarities.Add(rarity, 0);
            }

            List<VOBoosterItem> items = new List<VOBoosterItem>();
            for (int i = 0; i < 8; i++)
            {
                // Takes the first template rarity, in the template's own order, whose FixedAmount
                // has not been reached yet, and uses it as the floor for this slot's roll. Once
                // every FixedAmount is used up, rolls are unconstrained.
                IBoosterRarity minRarity = template.Rarities.FirstOrDefault(r => r.FixedAmount > fixedRarities[r.Rarity]);
                if(minRarity != null)
                {
                    fixedRarities[minRarity.Rarity] = fixedRarities[minRarity.Rarity] + 1;
                }

                ProductRarity rarity = RollRarity(template.Rarities, minRarity);

                IProductTemplate chosen = null;

                // If the template boosts items of the rolled rarity and UpRand.Get(2) returns 0,
                // one of those boosted items is chosen instead of the general pool.
                if (template.Boosted != null && template.Boosted.Any(b => b.ItemTemplate.Rarity == rarity) && UpRand.Get(2) == 0)
                {
                    IEnumerable<IBoostedItem> possibleBoostedItems = template.Boosted.Where(b => b.ItemTemplate.Rarity == rarity);
                    int possibles = possibleBoostedItems.Count();
                    int random = UpRand.Get(possibles);

                    chosen = possibleBoostedItems.ElementAt(random).ItemTemplate;
                }

                // Reached when no boosted item was chosen. It searches the pool for the rolled
                // rarity and steps down one enum value at a time while that rarity has no
                // products, stopping at common.
                if(chosen == null)
                {
                    bool findTopDown = false;
                    IEnumerable<IProductTemplate> templates;
                    do
                    {
                        templates = possibleItems.Where(p => p.Rarity == rarity);
                        if(templates.Count() == 0)
                        {
                            if(rarity != ProductRarity.common)
                            {
                                rarity -= 1;
                            }
                            else
                            {
                                findTopDown = true;
                            }
                        }
                    } while (templates.Count() == 0 && !findTopDown);

                    int possibles = templates.Count();
                    int random = UpRand.Get(possibles);
                    chosen = templates.ElementAt(random);
                }

                VOBoosterItem item = new VOBoosterItem
                {
                    Id = MongoId.CreateNew(),
                    ProductId = chosen.Id,
                    Product = chosen
                };
                items.Add(item);
            }

            return items;
        }
        
        /// <summary>
        /// Walks rarities from lowest to highest, adding up their Chance values. It returns the
        /// first allowed rarity whose running total reaches the 0–99 roll. Rarities below minRarity
        /// are skipped, but their chance still counts toward the total, so a floor pushes low rolls
        /// up to the floor. For example, with common 70, rare 25, epic 5 and a roll of 80, common
        /// fails (80 &gt; 70) and rare passes (80 ≤ 95). With a rare floor, a roll of 10 also gives
        /// rare. If nothing matches, the result is common.
        /// </summary>
        private ProductRarity RollRarity(IEnumerable<IBoosterRarity> rarities, IBoosterRarity minRarity = null)
        {
            int random = UpRand.Get(100);

            float chance = 0;
            foreach (IBoosterRarity rarity in rarities.OrderBy(r => r.Rarity))
            {
                if(minRarity == null || minRarity.Rarity <= rarity.Rarity)
                {
                    if(random <= rarity.Chance + chance)
                    {
                        return rarity.Rarity;
                    }
                }

                chance += rarity.Chance;
            }

            return ProductRarity.common;
        }

        public void RevealItem(IBooster booster, IBoosterItem item)
        {
            RevealItem(booster, item, true);
        }

        public void RevealItem(IBooster booster, IBoosterItem item, bool saveInPrefs)
        {
            // Looks up the stored booster by id, so the command works on this manager's own
            // instance rather than the caller's object.
            VOBooster userBooster = _userBoosters.FirstOrDefault(b => b.Id == (string)booster.Id);

            // freeCard is true once the number of already opened items reaches the
            // "booster_free_cards_amount" constant. The flag goes to RevealItemCommand.
            bool freeCard = userBooster.Items.Count(i => i.Opened) >= Const.Get("booster_free_cards_amount");

            RevealItemCommand cmd = new RevealItemCommand(userBooster, userBooster.Items.First(i => i.Id == (string)item.Id), this, freeCard);
            cmd.Execute();

            // Replays from ResendRevealedItems pass false, so restoring reveals does not rewrite
            // the stored list while it is being walked.
            if (saveInPrefs)
            {
                SaveReaveledItems();
            }
        }

        public void RedeemItems(IBooster booster)
        {
            VOBooster userBooster = _userBoosters.FirstOrDefault(b => b.Id == (string)booster.Id);

            RedeemItemsCommand cmd = new RedeemItemsCommand(userBooster);
            cmd.Execute();
        }

        /// <summary>
        /// Saves the ids of all opened items in opened boosters as one comma-separated string. This
        /// list is what ResendRevealedItems later compares against.
        /// </summary>
        private void SaveReaveledItems()
        {
            List<string> items = new List<string>();
            foreach (VOBooster userBooster in _userBoosters)
            {
                if (!userBooster.Opened)
                {
                    continue;
                }

                items.AddRange(userBooster.Items.Where(i => i.Opened).Select(item => item.Id.Value));
            }

            string data = string.Join(",", items.ToArray());
            PlayerPrefs.SetString(PLAYER_PREFS_REVEALED_ITEMS, data);
        }

        /// <summary>
        /// Replays any reveal that is stored in PlayerPrefs but not marked opened in the current
        /// user data.
        /// </summary>
        private void ResendRevealedItems()
        {
            if (!PlayerPrefs.HasKey(PLAYER_PREFS_REVEALED_ITEMS))
            {
                return;
            }

            string cache = PlayerPrefs.GetString(PLAYER_PREFS_REVEALED_ITEMS);
            string[] itemIds = cache.Split(',');

            foreach (VOBooster userBooster in _userBoosters)
            {
                if (!userBooster.Opened)
                {
                    continue;
                }

                foreach (VOBoosterItem item in userBooster.Items)
                {
                    if (itemIds.Contains(item.Id.Value) && !item.Opened)
                    {
                        IProductTemplate shopItem = GetKeyProduct();
                        IUserProduct userItem = _productManager.GetWarehouse().GetProduct(shopItem.Id, null, false);
                        
                        // Buys a single key without confirmation when the warehouse holds none,
                        // before replaying the reveal.
                        if(userItem.Count == 0)
                        {
                            _shopManager.BuyItem(shopItem.GetExtensionData<ProductShopInfo>(), 1, null, null, false);
                        }

                        RevealItem(userBooster, item, false);
                    }
                }
            }
        }

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<List<VOBoosterTemplate>>(OnGetBoosterTemplatesResult, "booster", "getBoosterTemplates");
        }

        /// <summary>
        /// Resolves each boosted item's ItemId to its product template so that rolling can read
        /// ItemTemplate.Rarity. It does this the same way whether the result came from cache or
        /// not.
        /// </summary>
        private void OnGetBoosterTemplatesResult(List<VOBoosterTemplate> result, bool loadedFromCache)
        {
            result.ForEach(t =>
            {
                if (t.Boosted != null)
                {
                    foreach (VOBoostedItem item in t.Boosted)
                    {
                        item.ItemTemplate = _productManager.GetTemplate(item.ItemId);
                    }
                }
            });

            _boosterTemplates = result.ToArray();
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            // Replaces the whole local list, dropping any booster added locally before this
            // message.
            _userBoosters = msg.UserData.Boosters.ToList();

            _userBoosters.ForEach(b =>
            {
                if (b.Items != null)
                {
                    foreach (VOBoosterItem item in b.Items)
                    {
                        // Links every item to its product template by ProductId. Boosters without
                        // items are skipped.
                        item.Product = _productManager.GetTemplate(item.ProductId);
                    }
                }
            });

            _bus.Publish(new BoosterAmountChangedMessage(this));
        }

        private void OnLoadingScreenHidden(LoadingScreenHiddenMessage msg)
        {
            // Replays stored reveals first, so a reopened booster game shows them as revealed.
            ResendRevealedItems();

            VOBooster booster = _userBoosters.FirstOrDefault(b => b.Opened && !b.Redeemed);
            if (booster != null)
            {
                ShowBoosterGame(booster, false);
            }
        }

        /// <summary>
        /// Returns booster info only when the product's JSON has "in_booster". Each entry of that
        /// array is stored as a string. Products without the key get null, meaning no booster data.
        /// </summary>
        public IProductTemplateExtension GetExtensionData(IProductTemplate template, JToken data)
        {
            if(data["in_booster"] != null)
            {
                VOBoosterProductInfo info = new VOBoosterProductInfo();

                List<string> boosters = new List<string>();
                foreach(JToken jtoken in data["in_booster"].ToArray())
                {
                    boosters.Add(jtoken.ToString());
                }
                
                info.InBooster = boosters.ToArray();

                return info;
            }

            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, JToken data)
        {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template)
        {
            return null;
        }

        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }
    }
}
