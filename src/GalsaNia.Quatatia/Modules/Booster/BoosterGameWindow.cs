/*
 * Runs the booster chest minigame. A closed chest opens into a shuffled grid of items, the player
 * reveals several for free and more by spending keys, and then redeems the revealed items.
 * SetState moves the window through Chest, Open and Overview. Open runs a coroutine that waits
 * until _waitingForValidation is cleared by an OpenBoosterValidatedMessage before it enters
 * Overview. Reveals, key counts and redemption go through IBoosterManager, and _usingKey blocks
 * further input while a key animation plays. LateInit and DeInit swap the music loop, and a
 * screenshot of the result can be shared.
 */
using System;
using System.Collections;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.ManagerHelper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PhotoShare;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Booster
{
    public class BoosterGameWindow : BaseWindow<BoosterGameWindowAction>
    {
        public Transform WaitingForServer;
        public HintViewModel Hint;

        [Header("Chest View")]
        public Transform ChestView;
        public Image ChestIcon;
        public Image HandIcon;
        /// <summary>
        /// Particle effect attached to the chest icon; it is removed when LateInit runs again and
        /// when the chest opens.
        /// </summary>
        private ParticleVisualEffect _chestEffect;

        [Header("Item Overview")]
        public Transform ItemOverview;
        public ListConfig OverviewList;

        [Header("Items")]
        public Transform ItemsView;
        public ListConfig ItemList;
        public Button ButtonRedeem;
        public Button ButtonPhotoShare;

        [Header("Keys")]
        public Transform KeysView;
        public Text KeysAmount;

        private IBooster _booster;
        private ListProvider<IBoosterItem, BoosterItemViewModel> _overviewProvider;
        private ListProvider<IBoosterItem, BoosterItemViewModel> _itemProvider;
        /// <summary>
        /// Gates OpenChest, which only acts in the Chest state.
        /// </summary>
        private State _currentState;
        /// <summary>
        /// Number of reveals allowed before each further reveal costs a key; read from a constant
        /// in LateInit.
        /// </summary>
        private int _freeCards;
        private IBoosterManager _boosterManager;
        /// <summary>
        /// True while the server has not yet confirmed the opening; PlayOpenAnimation polls it
        /// before showing the overview.
        /// </summary>
        private bool _waitingForValidation;
        private IProductManager _productManager;
        /// <summary>
        /// Set while a key flies to an item, and cleared at the end of RevealItem. Item clicks, key
        /// buying and redeeming return early while it is set.
        /// </summary>
        private bool _usingKey;
        private IMusicManager _musicManager;
        /// <summary>
        /// The last screenshot, kept so OnShareClick can share it and destroyed before the next
        /// capture.
        /// </summary>
        private Texture2D _texture;
        private IFriendVisitManager _friendVisitManager;

        protected override void registerServices()
        {
            base.registerServices();
            _boosterManager = _serviceLocator.GetService<IBoosterManager>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _musicManager = _serviceLocator.GetService<IMusicManager>();
            _friendVisitManager = _serviceLocator.GetService<IFriendsManager>().Visits;
        }

        protected override void Init()
        {
            base.Init();

            // Providers are created only once, so a later Init reuses them.
            if (_overviewProvider == null)
            {
                _overviewProvider = new ListProvider<IBoosterItem, BoosterItemViewModel>(OverviewList)
                {
                    UpdateDelegate = UpdateOverviewItem
                };
            }

            if (_itemProvider == null)
            {
                _itemProvider = new ListProvider<IBoosterItem, BoosterItemViewModel>(ItemList)
                {
                    UpdateDelegate = UpdateItem
                };
            }
        }

        protected override void LateInit()
        {
            base.LateInit();

            // Without an action there is no booster to show, so the window closes right away.
            if (_windowAction == null)
            {
                OnCloseClicked();
                return;
            }

            _booster = _windowAction.Booster;
            // The window waits only if the caller asked and the server has not yet responded. With
            // WaitForValidation true but ServerResponded already true, no wait and no subscription
            // happen.
            _waitingForValidation = _windowAction.WaitForValidation && !_booster.ServerResponded;

            if (_waitingForValidation)
            {
                // Registered for cleanup so the handler is dropped with the window.
                AddSubscribtionForCleanup(_bus.Subscribe<OpenBoosterValidatedMessage>(OnOpenValidated));
            }

            var rand = new System.Random();
            // Shuffles only the displayed order by sorting on random keys from 0 to 99; equal keys
            // keep their source order. _booster.Items itself is untouched, so the overview list
            // shows the unshuffled order.
            _itemProvider.UpdateData(_booster.Items.OrderBy(s => rand.Next(0, 100)));

            _freeCards = (int)Const.Get("booster_free_cards_amount");

            if (ChestIcon != null)
            {
                ChestIcon.sprite = IconUtils.GetIcon(_boosterManager.GetTemplate(_booster.TemplateId).Icon);
            }

            // Start a particle effect
            if (_chestEffect != null)
            {
                _chestEffect.Remove();
                _chestEffect = null;
            }

            _chestEffect = new ParticleVisualEffect(Vector3.zero, Vector3.zero, "effect_" + _booster.TemplateId.Value, ChestIcon.transform);
            _bus.Publish(new EffectMessage(this, _chestEffect));

            // Always starts in the Chest state, which also schedules the hand hint.
            SetState(State.Chest);

            // Change Music to take pressure off the user :)
            _musicManager.SetSoundLoop("booster_game", 0.5f);
        }

        protected override void DeInit()
        {
            base.DeInit();

            // Cancels the pending hand hint and hides the hand before the window goes away.
            HideHand();

            // Restore last minigame music
            if (_friendVisitManager != null)
            {
                _friendVisitManager.ReloadMinigameFinishedNotification();
            }

            // Returns to the normal game loop after the booster loop set in LateInit.
            _musicManager.SetSoundLoop(SoundList.BG_GAME, 0.5f);
        }

        private void OnOpenValidated(OpenBoosterValidatedMessage msg)
        {
            // Compares references, so a confirmation for any other booster is ignored.
            if (msg.Booster == _booster)
            {
                _waitingForValidation = false;
            }
        }

        private void RefreshOverview()
        {
            _overviewProvider.UpdateData(_booster.Items);
        }

        enum State
        {
            Chest,
            Open,
            Overview
        }

        private void SetState(State state)
        {
            _currentState = state;
            // Runs on every transition, so a hand hint scheduled in Chest never appears in a later
            // state.
            HideHand();

            switch (state)
            {
                case State.Chest:
                    ItemOverview.gameObject.SetActive(false);
                    ItemList.gameObject.SetActive(false);
                    ChestView.gameObject.SetActive(true);
                    WaitingForServer.gameObject.SetActive(false);
                    KeysView.gameObject.SetActive(false);

                    MayClose = false;

                    // The hand hint appears if the chest is still unopened after 10 seconds.
                    Invoke("ShowHand", 10f);

                    Hint.Config = new HintConfig("booster_game_state_open", Loca.Get("booster_game_open_chest_hint"));
                    Hint.Refresh();

                    break;

                case State.Open:
                    ItemList.gameObject.SetActive(true);

                    // Relies on the effect that LateInit created for the chest.
                    _chestEffect.Remove();
                    _chestEffect = null;

                    // The coroutine finishes the transition into Overview; closing stays blocked
                    // until then.
                    StartCoroutine(PlayOpenAnimation());
                    MayClose = false;
                    break;

                case State.Overview:
                    ItemOverview.gameObject.SetActive(true);
                    ItemList.gameObject.SetActive(true);
                    ChestView.gameObject.SetActive(false);

                    MayClose = false;

                    RefreshOverview();

                    // Activates every item view model so items become clickable in the overview.
                    foreach (var item in _itemProvider.DataProvider)
                    {
                        item.Activate();
                    }

                    RefreshRedeemButton();
                    RefreshKeys();
                    break;
            }
        }

        private void HideHand()
        {
            if (IsInvoking("ShowHand"))
            {
                CancelInvoke("ShowHand");
            }

            if (HandIcon != null)
            {
                HandIcon.gameObject.SetActive(false);
            }
        }

        private void ShowHand()
        {
            if (HandIcon != null)
            {
                HandIcon.gameObject.SetActive(true);
            }
        }

        public void OpenChest()
        {
            // Taps outside the Chest state are ignored, so the opening animation cannot restart.
            if (_currentState != State.Chest)
            {
                return;
            }

            SetState(State.Open);
        }

        public void RedeemItems()
		{
            if (_usingKey)
            {
                return;
            }

            // The manager redeems first; the loop after it only plays drop effects from the screen
            // position of each opened item's view model.
            _boosterManager.RedeemItems(_booster);

            foreach (var item in _booster.Items)
            {
                if (!item.Opened)
                {
                    continue;
                }

                var viewModel = _itemProvider.DataProvider.First(i => i.Item == item);
                EffectsHelper.PlayDropProduct(_bus, item.Product, viewModel.transform.position);
            }

			MayClose = true;
            // MayClose is set first so the window is allowed to close.
            OnClosed();
        }

        /// <summary>
        /// Hides every item, then shows them one by one 0.2 s apart. Six items take 1.2 s, followed
        /// by a 0.4 s pause. It then polls every 0.2 s until validation arrives and finally
        /// switches to Overview.
        /// </summary>
        private IEnumerator PlayOpenAnimation()
        {
            foreach (var vm in _itemProvider.DataProvider)
            {
                vm.Hide();
            }

            foreach (var vm in _itemProvider.DataProvider)
            {
                vm.PlayShow();
                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(0.4f);

            if (WaitingForServer != null)
            {
                WaitingForServer.gameObject.SetActive(_waitingForValidation);
            }

            while (_waitingForValidation)
            {
                // Keeps the chest hidden during the wait.
                ChestView.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.2f);
            }

            if (WaitingForServer != null)
            {
                WaitingForServer.gameObject.SetActive(false);
            }

            SetState(State.Overview);
        }

        public void OnItemClicked(BoosterItemViewModel item)
        {
            if (_waitingForValidation || _usingKey)
            {
                return;
            }

            var useKey = false;

            // Reveals beyond the free count need a key. With _freeCards 3 and three items open,
            // the fourth click costs a key; if the player has no key, the buy popup opens instead.
            if (_booster.Items.Count(i => i.Opened) >= _freeCards)
            {
                var keyAmount = _boosterManager.GetKeyAmount();

                if (keyAmount == 0)
                {
                    OnBuyKeys();
                    return;
                }

                useKey = true;
            }

            if (useKey)
            {
                _usingKey = true;

                // The reveal happens only when the key animation ends, and _usingKey stays set
                // until then.
                EffectsHelper.PlayMove(
                    _bus,
                    "icon_product_booster_key_small",
                    1,
                    KeysView.transform.position,
                    item.transform.position,
                    () => RevealItem(item));
            }
            else
            {
                RevealItem(item);
            }
        }

        private void RevealItem(BoosterItemViewModel item)
        {
            // The manager is told first, then both the grid item and its overview entry are
            // updated. The overview entry may be missing, hence FirstOrDefault.
            _boosterManager.RevealItem(_booster, item.Item);

            Sounds.PlaySound("neues_quest");

            item.Reveal();
            var overview = _overviewProvider.DataProvider.FirstOrDefault(i => i.Item == item.Item);

            if (overview != null)
            {
                overview.Reveal();
            }

            RefreshRedeemButton();
            RefreshKeys();

            _usingKey = false;
        }

        public void OnBuyKeys()
        {
            if (_usingKey)
            {
                return;
            }

            var product = _boosterManager.GetKeyProduct();
            // The key product's shop data fills the purchase popup.
            var item = product.GetExtensionData<IShopItem>();

            _bus.Publish(new ShowPopupMessage(this, typeof(BuyItemNotification),
                null,
                new BuyItemNotificationData
                {
                    BasicPrice = item.Price,
                    Item = item,
                    MaxBuyAmount = 999,
                    UseProductView = true,
                    Title = Loca.Get("buy_booster_keys_title"),
                    LockedState = ShopItemLockedReason.Unlocked,
                    BuyCommandAddedCallback = (bought) =>
                    {
                        // After a purchase, a key flies to the key panel and the count refreshes
                        // when the flight ends.
                        if (bought)
                        {
                            EffectsHelper.PlayMove(_bus, "icon_product_booster_key_small", 1,
                                new Vector3(0.5f, 0.5f), KeysView.transform.position, RefreshKeys);
                        }
                    },
                }));
        }

        private void RefreshKeys()
        {
            // KeysView is optional; without it neither the count nor the item locks are refreshed.
            if (KeysView == null)
            {
                return;
            }

            var amount = _boosterManager.GetKeyAmount();
            var revealed = _booster.Items.Count(i => i.Opened);

            // The key panel and the locks on the items appear only after the free reveals are used
            // up. For example, with _freeCards 3 and two items revealed, the panel stays hidden.
            KeysView.gameObject.SetActive(revealed >= _freeCards);
            KeysAmount.text = amount + string.Empty;

            if (revealed >= _freeCards)
            {
                foreach (var item in _itemProvider.DataProvider)
                {
                    item.ShowLock();
                }
            }
        }

        private void RefreshRedeemButton()
        {
            // Redeem becomes available once as many items are revealed as there are free cards.
            ButtonRedeem.gameObject.SetActive(_booster.Items.Count(i => i.Opened) >= _freeCards);
            ButtonPhotoShare.gameObject.SetActive(false);

            // Reads back the active state just set, and picks the photo-share button and the hint
            // from it.
            if (ButtonRedeem.IsActive())
            {
                Hint.Config = new HintConfig("booster_game_state_redeem", Loca.Get("booster_game_redeem_hint"));
                ButtonPhotoShare.gameObject.SetActive(true);
            }
            else
            {
                Hint.Config = new HintConfig("booster_game_state_overview", Loca.Get("booster_game_overview_hint"));
            }

            Hint.Refresh();
        }

        private void UpdateItem(BoosterItemViewModel comp, IBoosterItem data)
        {
            comp.SetData(data);
        }

        private void UpdateOverviewItem(BoosterItemViewModel comp, IBoosterItem data)
        {
            comp.SetData(data);
        }

        public void OnScreenshotButtonClicked()
        {
            // Started on MobileNativeBehaviour.instance rather than on this window.
            MobileNativeBehaviour.instance.StartCoroutine(CaptureScreenshot());
        }

        IEnumerator CaptureScreenshot()
        {
            // ReadPixels has to run after rendering finishes, so the capture waits for the end of
            // the frame.
            yield return new WaitForEndOfFrame();

            int width = Convert.ToInt32(Math.Round(Screen.width * 0.5));
            int height = Convert.ToInt32(Math.Round(Screen.height * 0.5));

            if (_texture != null)
            {
                Destroy(_texture);
            }
            // Captures the full screen without mipmaps, into a texture that OnShareClick later
            // shares.
            _texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            _texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            _texture.Apply();

            // The sprite covers the whole texture with a centered pivot, for display in the share
            // popup.
            var _img = Sprite.Create(_texture, new Rect(0.0f, 0.0f, _texture.width, _texture.height), new Vector2(0.5f, 0.5f));

            var notificationType = typeof(PhotoShareNotification);
            var buttons = new[]
            {
                new NotificationButton(Loca.Get("photo_share_title_text"), OnShareClick,
                    NotificationButtonType.Positive)
            };
            var notificationData = new PhotoShareNotificationData()
            {
                _sprite = _img,
                _booster = true,
                _helpText = Loca.Get("booster_share_help_text")
            };

            var config = new NotificationConfig(notificationType, buttons, notificationData);
            _bus.Publish(new ShowPopupMessage(this, config));

            yield return 0;
        }

        private void OnShareClick(INotification notification)
        {
            // Shares nothing until a screenshot exists.
            if (_texture != null)
            {
                MobileNative.ShareImage(_texture, null);
            }
        }
    }
}
