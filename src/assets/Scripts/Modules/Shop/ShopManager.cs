/*
 * Central shop service that merges the items of every provider registered per ShopItemType and
 * sends buy, sell, price and construction requests to the provider for each item's type.
 * Initialization subscribes to LevelUp and restores the "new" flags saved in PlayerPrefs as a
 * comma-joined id list. Level-ups and ToggleNew update those flags and save them again. Because
 * LoadNewItemsList reads GetItems during initialization, providers registered before then are the
 * ones that fill the first cache.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Shop.Commands;
using GalsaNia.Quatatia.Modules.Shop.Messages;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Commands;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Messages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Modules.Unlocking;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public class ShopManager : InitializableService, IShopManager
  {
    /// <summary>
    /// PlayerPrefs key holding the comma-separated ids of items flagged as new.
    /// </summary>
    private const string PLAYERPREFS_NEW_ITEMS = "new_shop_items";

    private IPaymentManager _paymentManager;
    /// <summary>
    /// One provider per item type. Every lookup indexes this dictionary directly, so an item whose
    /// type has no provider throws KeyNotFoundException.
    /// </summary>
    private Dictionary<ShopItemType, IShopItemProvider> _providers;

    /// <summary>
    /// Flattened item list built lazily by GetItems.
    /// </summary>
    private List<IShopItem> _cachedItems;

    public ShopManager(IMessageBus bus, IPaymentManager paymentManager, IUnlockManager unlockManager)
      : base(bus)
    {
      _paymentManager = paymentManager;

      _providers = new Dictionary<ShopItemType, IShopItemProvider>();
    }

    public override int PriorityNum
    {
      get { return 9; }
    }

    protected override void InitializeSelf()
    {
      AddSubscribtionForCleanup(_bus.Subscribe<LevelUp>(OnLevelUp));
      LoadNewItemsList();

      IsInitializedSelf = true;
    }

    protected override void DeInitializeSelf()
    {
    }

    public void RegisterShopItemProvider(IShopItemProvider provider, ShopItemType type)
    {
      // A second provider for the same type throws instead of replacing the first.
      if (_providers.ContainsKey(type))
      {
        throw new Exception("Tried to register second price validator for price type: " + type);
      }

      _providers.Add(type, provider);
    }

    public void DeregisterShopItemProvider(IShopItemProvider provider, ShopItemType type)
    {
      // Removes whatever is registered for the type. Items already in the cache stay there.
      _providers.Remove(type);
    }

    private void SaveNewItemsList()
    {
      // Stores only the ids of items currently flagged new. With none, an empty string is saved.
      string newItems = String.Join(",", GetItems().Where(i => i.IsNew).Select(i => i.Id.Value).ToArray());
      PlayerPrefs.SetString(PLAYERPREFS_NEW_ITEMS, newItems);
    }

    private void LoadNewItemsList()
    {
      if (PlayerPrefs.HasKey(PLAYERPREFS_NEW_ITEMS))
      {
        string[] formerNewItemsStringSplit = PlayerPrefs.GetString(PLAYERPREFS_NEW_ITEMS).Split(',');

        foreach (string itemId in formerNewItemsStringSplit)
        {
          // Saved ids with no matching item are skipped.
          var item = GetItem(itemId);
          if (item != null)
          {
            _providers[item.Type].ToggleNew(item, true);
          }
        }
      }
    }

    public IEnumerable<IShopItem> GetItems()
    {
      // The cache is rebuilt only while it is null or empty. Once it holds items, providers
      // registered later are not added.
      if (_cachedItems == null || _cachedItems.Count == 0)
      {
        _cachedItems = new List<IShopItem>();

        foreach (var provider in _providers.Values)
        {
          _cachedItems.AddRange(provider.GetShopItems());
        }
      }

      return _cachedItems;
    }

    /// <summary>
    /// Linear search over the cached items, returning the first one with an equal id, or null.
    /// </summary>
    public IShopItem GetItem(MongoId id)
    {
      foreach (var shopItem in GetItems())
      {
        if (shopItem.Id == id)
        {
          return shopItem;
        }
      }

      return null;
    }

    public void BuyItem(IShopItem item, UInt32 amount, IPrice modifiedPrice = null, BuyHandledCallback onBuyHandled = null, bool showConfirmation = false, string customText = null)
    {
      // The command is built up front so either path below can execute it.
      var cmd = _providers[item.Type].GetBuyCommand(item, amount, modifiedPrice);

      // check if buy should show a confirmation popup
      var price = modifiedPrice ?? item.Price;
      // The confirmation popup appears only when the caller asks for it and the effective price,
      // either the modified one or the item's own, requires confirmation.
      if (showConfirmation && price.UserConfirmationRequired)
      {
        // Set by the confirm callback so the second callback does not also report failure.
        bool bought = false;

        cmd.ShowConfirmationPopup(Loca.Get("buy_shop_item_title"), customText ?? Loca.Get("buy_shop_item_content", "item", item.Translation, "amount", amount.ToString()),
        _ =>
        {
          bought = true;

          // On this path the request runs only after the player confirms, and the method returns
          // before that happens.
          _paymentManager.ExecuteRequest(cmd);

          if (onBuyHandled != null)
          {
            onBuyHandled(true);
          }

          _bus.Publish(new ShopItemBoughtMessage(this, item, amount));
        }, item.Skin, _ =>
        {
          if (!bought && onBuyHandled != null)
          {
            onBuyHandled(false);
          }
        }, "alert_button_yes");

        return;
      }

      // Without a popup, the bought message is published only on success, and before the callback
      // is invoked.
      var purchaseSuccessful = _paymentManager.ExecuteRequest(cmd);
      if (purchaseSuccessful)
      {
        _bus.Publish(new ShopItemBoughtMessage(this, item, amount));
        if (onBuyHandled != null)
        {
          onBuyHandled(true);
        }
      }
      else
      {
        if (onBuyHandled != null)
        {
          onBuyHandled(false);
        }
      }
    }

    public EntityConstructionControl GetConstructionControle(IShopItem item, object draggedItem, bool buyItem)
    {
      var constructionControl = _providers[item.Type].GetConstructionControle(item, draggedItem, buyItem);
      return constructionControl;
    }

    public int GetBuyAmount(IShopItem item)
    {
      var provider = _providers[item.Type];
      return provider.GetBuyAmount(item);
    }

    public IBasePrice GetSellPrice(IShopItem item, MongoId userItemId = null)
    {
      return _providers[item.Type].GetSellPrice(item, userItemId);
    }

    public void SellItem(IShopItem item, UInt32 amount, MongoId userItemId = null)
    {
      var cmd = _providers[item.Type].GetSellCommand(item, amount, userItemId);
      cmd.Execute();
    }

    /// <summary>
    /// Flags as new every item with categories, no unlock requirement, and a MinLevel just reached.
    /// For example, going from level 4 to 5 flags items with MinLevel 5 but not 4 or 6. The list is
    /// saved and the message published even when nothing changed.
    /// </summary>
    private void OnLevelUp(LevelUp msg)
    {
      var shopItems = GetItems();
      foreach (var item in shopItems)
      {
        if (item.Categories.Any() && item.MinLevel > msg.OldLevel && item.MinLevel <= msg.NewLevel.Level && !item.UnlockRequired)
        {
          _providers[item.Type ].ToggleNew(item, true);
        }
      }

      SaveNewItemsList();

      _bus.Publish(new NewShopItemsMessage(this));
    }

    public void ToggleNew(IShopItem item, bool isNew)
    {
      IShopItemProvider provider = _providers[item.Type];
      // The provider reports whether the flag actually changed. Only then is the list saved and
      // listeners notified.
      bool hasChanged = provider.ToggleNew(item, isNew);

      if (hasChanged)
      {
        SaveNewItemsList();
        _bus.Publish(new NewShopItemsMessage(this));
      }
    }

    public void OpenShop(ShopWindowAction windowAction = null)
    {
      // navigate to
      _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, windowAction ?? new ShopWindowAction(null), true, true, true, null, null));
    }
  }
}
