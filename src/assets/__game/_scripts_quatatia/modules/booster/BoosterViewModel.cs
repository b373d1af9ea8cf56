/*
 * Shows one booster template in the shop list. It fills icon, texts, level-based price, background
 * and boosted-item preview. It also toggles buy and open buttons from how many of that booster the
 * user holds. Refresh reads the booster manager and level provider resolved in registerServices,
 * so those services must exist before SetData runs. Buy and open clicks go up the hierarchy as
 * messages carrying the template. BoosterWindow defines matching handlers for them. The
 * boosted-items button publishes a popup message on the bus instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;

using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster
{
    /// <summary>
    /// Serializable so that lists of key and sprite pairs can be filled in the Unity inspector.
    /// </summary>
    [Serializable]
    public class KeySpritePair {
        public string Key;
        public Sprite Sprite;
    }
    
    public class BoosterViewModel : ViewModelBehavior
    {
        /// <summary>
        /// Background sprites keyed by booster template id.
        /// </summary>
        public List<KeySpritePair> BackgroundImages;
        
        public Image Icon;
        public Image Background;
        public Text Name;
        public Text Description;
        public Text ContentDescription;

        public PriceDisplayConfig Price;

        public Button ButtonBuy;
        public Button ButtonOpen;
        public GameObject BoostedInfo;

        public ProductViewModel BoosterProduct;
        public Text OpenText;

        public IBoosterTemplate Booster { get; private set; }

        IUserLevelProvider _userLevelProvider;
        IBoosterManager _boosterManager;

        #region View

        protected override void registerServices()
        {
            base.registerServices();

            this._boosterManager = _serviceLocator.GetService<IBoosterManager>();
            this._userLevelProvider = _serviceLocator.GetService<IUserLevelProvider>();
        }

        public void SetData(IBoosterTemplate booster)
        {
            this.Booster = booster;
            this.Refresh();
        }

        /// <summary>
        /// A null booster hides the whole view instead of showing stale data.
        /// </summary>
        private void Refresh()
        {
            if (this.Booster == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);
            // Owned count of this booster type. It decides which action button appears and is
            // shown in the open label.
            int boosterAmount = this._boosterManager.GetBoosterAmount(this.Booster.Id);

            if(this.Icon != null)
                this.Icon.sprite = IconUtils.GetIcon(this.Booster.Icon);
            
            if(this.Description != null)
                this.Description.text = this.Booster.DescriptionTranslation;
            
            if(this.ContentDescription != null)
                this.ContentDescription.text = this.Booster.ContentDescriptionTranslation;

            if(this.Name != null)
                this.Name.text = this.Booster.NameTranslation;

            if (this.Price != null)
                this.Price.Price = this.Booster.GetPrice(this._userLevelProvider.Level.Level);

            if (this.ButtonBuy != null)
                this.ButtonBuy.gameObject.SetActive(boosterAmount == 0);
            
            if (this.ButtonOpen != null)
                this.ButtonOpen.gameObject.SetActive(boosterAmount > 0);

            if (this.OpenText != null)
                this.OpenText.text = Services.Loca.Get("button_open_booster", new []{ "amount", boosterAmount + string.Empty });

            // A null or empty Boosted array counts as having no boosted items.
            var hasBoostedItems = this.Booster.Boosted != null && this.Booster.Boosted.Any();

            if (this.BoosterProduct != null)
                this.BoosterProduct.Template = !hasBoostedItems ? null : this.Booster.Boosted.First().ItemTemplate;

            if (this.BoostedInfo != null)
                this.BoostedInfo.gameObject.SetActive(hasBoostedItems);

            if (this.Background != null)
            {
                // No matching key leaves the background sprite unchanged.
                KeySpritePair borderResource = BackgroundImages.FirstOrDefault(each => each.Key == this.Booster.Id);
                if (borderResource != null)
                {
                    this.Background.sprite = borderResource.Sprite;
                }
            }
        }

        public void OnBuyClicked()
        {
            // SendMessageUpwards calls OnBuyBooster on this object and each ancestor that defines
            // it.
            this.gameObject.SendMessageUpwards("OnBuyBooster", this.Booster);
        }

        public void OnOpenClicked()
        {
            this.gameObject.SendMessageUpwards("OnOpenBooster", this.Booster);
        }

        public void OnOpenBoostedItems()
        {
            // The popup has a single OK button with a null callback and receives the whole Boosted
            // array for display.
            _bus.Publish(new ShowPopupMessage(this, typeof(BoostedItemsNotification),
                                                new[] { new NotificationButton(Loca.Get("alert_button_ok"),
                                                                                null)
                                                        },
                                                new BoostedItemsNotificationData(this.Booster.Boosted)
                                                {
                                                    Content = Loca.Get("popup_boosted_items_text"),
                                                    Title = Loca.Get("popup_boosted_items_title")
                                                }));
        }

        #endregion
    }
}
