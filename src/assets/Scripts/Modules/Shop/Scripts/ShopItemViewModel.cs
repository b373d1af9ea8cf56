/*
 * Displays one shop entry and lets the player drag it out for placement. Assigning Item runs
 * Refresh, which switches between the empty and filled layouts, fills the icon and texts, shows
 * the bought-versus-limit counter and chooses between the owned-stock counter and the price list.
 * Refresh uses the shop manager and level provider fetched in registerServices, so a non-null Item
 * should only be assigned after that step. Payment-success and product-change messages run Refresh
 * again. Lock and Unlock are called from outside to switch the lock overlays, the greyscale icon
 * and the new badge.
 */
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Payment.Messages;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Items.Products.DragDrop;
using System.Linq;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
  public class ShopItemViewModel : ShopBaseViewModel, IDragObjectDataProvider
  {
    public GameObject EmptyState;
    public GameObject FilledState;
    public LevelLockComponent LevelLock;
    public GameObject QuestLockRoot;

    public Button BuyButton;
    public GameObject CountBase;
    public Text Count;
    public Text Limit;
    public Text LimitRed;
    public GameObject ExtendBuyLimitButton;
    public Image NewIcon;

    public Material GrayScaleMat;

    private bool _locked;
    private ShopItemLockedReason _lockedReason;
    private IShopItem _item;
    private IShopManager _shopManager;
    private IUserLevelProvider _userLevel;
    /// <summary>
    /// Number of this product held in the warehouse, set by UpdateUserCount and zero for entries
    /// that are not products; MayDrag lets held stock bypass the balance and unlock checks.
    /// </summary>
    private int _userCount;

    public bool Locked
    {
      get { return _locked; }
    }

    public ShopItemLockedReason LockedReason
    {
      get { return _lockedReason; }
    }

    public IShopItem Item
    {
      get { return _item; }
      set
      {
        _item = value;
        Refresh();
      }
    }

    public Sprite Sprite
    {
      get { return Item.Icon; }
    }

    public object DragSource
    {
      get { return Item; }
    }

    /// <summary>
    /// The checks run in order: owned stock allows dragging at once, even when the balance is low
    /// or an unlock is required. Otherwise a low balance publishes an insufficient-funds alert and
    /// blocks the drag, and only then is UnlockRequired checked. Other lock reasons do not block
    /// dragging here.
    /// </summary>
    public bool MayDrag
    {
      get
      {
        if (Item == null)
          return false;

        if (_userCount > 0)
          return true;

        var paymentManager = ServiceLocator.Instance.GetService<IPaymentManager>() as IBalanceProvider; // Hack!
        var paymentFailure = paymentManager.HasSufficientBalance(Item.Price, 1);
        if (paymentFailure != PaymentFailure.Success)
        {
          ServiceLocator.Instance.GetService<IMessageBus>().Publish(paymentManager.ShowInsufficientAlert(Item.Price, 1, paymentFailure));
          return false;
        }

        if (_lockedReason == ShopItemLockedReason.UnlockRequired)
          return false;

        return true;
      }
    }

    public Transform DragObjectPosition
    {
      get { return gameObject.transform; }
    }

    /// <summary>
    /// Builds a new control on every access. A construction control from the shop manager is
    /// wrapped in DragProductControl, and without one a plain DragDropControle is used.
    /// </summary>
    public DragDropControle DragControle
    {
      get
      {
        var controle = _shopManager.GetConstructionControle(Item, this, true);
        if (controle == null)
        {
          return new DragDropControle(this);
        }
        return new DragProductControl(this, controle);
      }
    }

    public DragCursorType DragCursorType
    {
      get { return DragCursorType.Default; }
    }

    /// <summary>
    /// SendMessageUpwards calls OnBuyItemClicked on components of this object and each of its
    /// parents.
    /// </summary>
    public void ItemSelected()
    {
      SendMessageUpwards("OnBuyItemClicked", _item);
    }

    protected override void registerServices()
    {
      base.registerServices();
      _shopManager = _serviceLocator.GetService<IShopManager>();
      _userLevel = _serviceLocator.GetService<IUserLevelProvider>();
    }

    protected override void Init()
    {
      base.Init();
      AddSubscribtionForCleanup(_bus.Subscribe<PaymentSuccessMessage>(OnPaymentSuccess));
      AddSubscribtionForCleanup(_bus.Subscribe<ProductsChangedMessage>(OnProductChanged));
    }

    private void OnProductChanged(ProductsChangedMessage obj)
    {
      // Only product entries depend on warehouse contents, so other item types skip the refresh.
      if (Item is ProductShopInfo)
        Refresh();
    }

    private void OnPaymentSuccess(PaymentSuccessMessage msg)
    {
      Refresh();
    }

    protected override void Refresh()
    {
      if (Item == null)
      {
        FilledState.SetActive(false);
        EmptyState.SetActive(true);
        return;
      }

      base.Refresh();

      Icon.sprite = Item.Icon;
      if (Name != null)
      {
        Name.text = Item.Translation;
      }

      if (Description != null)
        Description.text = Item.DescriptionTranslation;

      var buyCount = _shopManager.GetBuyAmount(Item);
      var buyLimit = Item.GetCurrentBuyLimit(_userLevel.Level.Level);
      if (ExtendBuyLimitButton != null)
      {
        // The extend button is hidden first, so a reused entry does not keep it from an earlier
        // item.
        ExtendBuyLimitButton.gameObject.SetActive(false);
      }
      if (Limit != null && LimitRed != null)
      {
        Limit.transform.parent.gameObject.SetActive(buyLimit > 0);
        // A reached limit shows the red label. For example, 3 bought with a limit of 3 gives a red
        // "3/3", and 2 with a limit of 5 gives a normal "2/5". With a limit of 0, 0 >= 0 selects
        // the red label, but its parent was just hidden.
        if (buyCount >= buyLimit)
        {
          Limit.gameObject.SetActive(false);
          LimitRed.gameObject.SetActive(true);
          LimitRed.text = buyCount + "/" + buyLimit;
        }
        else
        {
          Limit.gameObject.SetActive(true);
          LimitRed.gameObject.SetActive(false);
          Limit.text = buyCount + "/" + buyLimit;
        }

        // The extend button appears only for products whose visible limit has been reached and
        // whose construction category is Decoration or EnclosureDeco.
        if (ExtendBuyLimitButton != null && Item is ProductShopInfo && Limit.transform.parent.gameObject.activeSelf && LimitRed.gameObject.activeSelf)
        {
          var category = (Item as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>().Category;
          if (category == ConstructionCategory.Decoration || category == ConstructionCategory.EnclosureDeco)
          {
            ExtendBuyLimitButton.gameObject.SetActive(true);
          }
        }
      }

      UpdateNewIcon();
      UpdateUserCount();

      FilledState.SetActive(true);
      EmptyState.SetActive(false);

      // A selected item gives the buy button focus.
      if (Item.IsSelected)
      {
        BuyButton.Select();
      }
    }


    private void UpdateNewIcon()
    {
      // The new badge is hidden while the entry is locked, so Lock and Unlock call this again
      // after changing Locked.
      if (Item.IsNew && !Locked)
      {
        NewIcon.gameObject.SetActive(true);
      }
      else
      {
        NewIcon.gameObject.SetActive(false);
      }
    }

    private void UpdateUserCount()
    {
      // Reset first so that non-product entries fall through to showing the price list.
      _userCount = 0;

      if (Item is ProductShopInfo)
      {
        _userCount = _serviceLocator.GetService<IProductManager>().GetWarehouse().GetProductCount((string)Item.Id);
      }

      if (_userCount > 0)
      {
        if (CountBase != null)
          CountBase.gameObject.SetActive(true);
        if (Count != null)
          Count.text = _userCount + "x";
        // When the player already owns copies, the count replaces the price, because dragging uses
        // stock instead of paying.
        PriceListConfig.gameObject.SetActive(false);
      }
      else
      {
        if (CountBase != null)
          CountBase.gameObject.SetActive(false);
        PriceListConfig.gameObject.SetActive(true);
      }
    }

    public void Lock(ShopItemLockedReason reason, bool unlockable)
    {
      _locked = true;
      _lockedReason = reason;

      // UnlockRequired shows the quest lock and hides the level lock. Any other reason shows the
      // level lock with the item's MinLevel.
      if (reason == ShopItemLockedReason.UnlockRequired)
      {
        LevelLock.gameObject.SetActive(false);
        LevelLock.Refresh(0, LevelLockState.Unlocked, null);
        QuestLockRoot.SetActive(true);
      }
      else
      {
        LevelLock.gameObject.SetActive(true);
        LevelLock.Refresh(Item.MinLevel, LevelLockState.Locked, null);
        QuestLockRoot.SetActive(false);
      }

      if (GrayScaleMat != null)
      {
        Icon.material = GrayScaleMat;
      }

      UpdateNewIcon();
    }

    /// <summary>
    /// Unlike Lock, this also makes the buy button interactable. Clearing the material restores the
    /// icon's default rendering.
    /// </summary>
    public void Unlock()
    {
      _locked = false;
      _lockedReason = ShopItemLockedReason.Unlocked;
      BuyButton.interactable = true;
      LevelLock.Refresh(0, LevelLockState.Unlocked, null);
      QuestLockRoot.SetActive(false);
      Icon.material = null;

      UpdateNewIcon();
    }

    /// <summary>
    /// A shop item always has a single price, wrapped in a list for the base class.
    /// </summary>
    protected override IEnumerable<IBasePrice> GetPrices()
    {
      var prices = new List<IBasePrice>();
      prices.Add(Item.Price);
      return prices;
    }
  }
}
