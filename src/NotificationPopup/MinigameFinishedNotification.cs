/*
 * Fills a minigame-finished popup from a StandardNotificationData with labels, an optional
 * subtitle, icon and avatar, and a list of prices rendered through a ListProvider. ProcessData is
 * the entry point. It keeps the data and its close callback in the inherited fields, and it reuses
 * on later calls the price provider it creates on first use. OnBoosterClaimed closes the popup.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class MinigameFinishedNotification : AbstractNotification<StandardNotificationData>
    {
        public Image Icon;
        public Text TextLabel;
        public Text TitleLabel;
        public Text SubTitle;
        public GameObject DataDisplayPrefab;
        public UIGameEntityView Avatar;
        public GameObject AvatarRoot;

        /// <summary>
        /// List layout the price entries are shown in; when it is unassigned, prices are ignored.
        /// </summary>
        public ListConfig PriceList;
        
        /// <summary>
        /// Created lazily in ProcessData and kept for the popup's lifetime, binding each IBasePrice
        /// to a PriceDisplayConfig through UpdatePrice.
        /// </summary>
        private ListProvider<IBasePrice, PriceDisplayConfig> _priceProvider;
        
        public Animator animator;
        
        protected override void Init()
        {
            base.Init();

        }

        protected override void ProcessData(StandardNotificationData data)
        {
            _data = data;
            _onClose = data.OnClose;

            TitleLabel.text = _data.Title;
            TextLabel.text = _data.Content;

            if (SubTitle != null && !string.IsNullOrEmpty(data.SubTitle))
            {
                SubTitle.text = data.SubTitle;
                SubTitle.gameObject.SetActive(true);
            }
            else if (SubTitle != null)
            {
                SubTitle.gameObject.SetActive(false);
            }

            // Hide the icon first so a reused popup shows no stale sprite when the new data has no
            // icon name.
            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (Icon != null && !string.IsNullOrEmpty(data.Icon))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = IconUtils.GetIcon(data.Icon);
            }

            if (Avatar != null)
            {
                if (data.Avatar != null)
                {
                    Avatar.GameEntity = UIGameEntityRenderer.CreateAvatar(data.Avatar, new Vector3(-20f, 0f));
                }

                // AvatarRoot is only toggled when an Avatar view is assigned, and it is hidden
                // when the data carries no avatar.
                AvatarRoot.SetActive(data.Avatar != null);
            }

            if (PriceList != null)
            {
                if (_priceProvider == null)
                {
                    _priceProvider = new ListProvider<IBasePrice, PriceDisplayConfig>(PriceList)
                    {
                        UpdateDelegate = UpdatePrice
                    };
                }

                // Null prices are turned into an empty array so the list is cleared instead of
                // keeping entries from earlier data.
                if (data.Prices != null)
                {
                    _priceProvider.UpdateData(data.Prices);
                }
                else
                {
                    _priceProvider.UpdateData(new IBasePrice[0]);
                }
            }
            
            // Replaces a null AdditionalData with an empty list on the passed object itself, so
            // later readers can iterate it without a null check.
            if (data.AdditionalData == null)
            {
                data.AdditionalData = new List<PopupDisplayData>();
            }
        }

        private void UpdatePrice(PriceDisplayConfig comp, IBasePrice data)
        {
            comp.Price = data;
        }
        
        public void OnBoosterClaimed()
        {
            Close();
        }
    }
}
