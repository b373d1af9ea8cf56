/*
 * Game-entity module that gives a placed park object a shop button in its context menu, so the
 * player can buy and place another copy of it. The constructor resolves the object's shop item
 * once. Item and MayBuy then decide whether the button appears and whether it is enabled. Clicking
 * the button starts a construction input mode at the owner's cell.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using System.Linq;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Shop
{
  public class ShopEntityModule : IGameEntityModule, IContextMenuButtonProvider
	{
    private IShopManager _shopManager;
    private IProductManager _productManager;
    private IUserLevelProvider _userLevelProvider;

    private ParkObjectDataProvider _dataProvider;
    private IInputManager _inputManager;
    private IMessageBus _messageBus;
    private IUnlockManager _unlockManager;
    
    public GameEntity Owner { get; set; }

    public IShopItem Item { get; private set; }

    /// <summary>
    /// True when the warehouse still holds this product, or when the buy limit for the player's
    /// level is not yet reached and the item needs no unlock or was unlocked by hand. Example: 0 in
    /// stock, 2 bought, limit 3, no unlock needed gives true; 2 bought with limit 2 gives false.
    /// </summary>
    private bool MayBuy
    {
      get
      {
        if (Item == null)
        {
          return false;
        }

        var rv = _productManager.GetWarehouse().GetProduct(Item.Id);
        var items = rv == null ? 0 : rv.Count;
        var buyAmount = _shopManager.GetBuyAmount(Item);

        // Despite its name, this is true when buying is allowed at all: either no unlock is
        // required or the warehouse product was manually unlocked.
        bool alreadyBought = (!Item.UnlockRequired || (rv != null && rv.ManuallyUnlocked));

        return (items > 0 || (buyAmount >= Item.GetCurrentBuyLimit(_userLevelProvider.Level.Level) ? false : alreadyBought));
      }
    }

    public ShopEntityModule(ParkObjectDataProvider dataProvider, IMessageBus messageBus, IInputManager inputManager,
      IShopManager shopManager, IProductManager productManager, IUserLevelProvider userLevelProvider, IConstructionManager constructionManager,
      IUnlockManager unlockManager)
    {
      _dataProvider = dataProvider;
      _messageBus = messageBus;
      _inputManager = inputManager;
      _shopManager = shopManager;
      _productManager = productManager;
      _userLevelProvider = userLevelProvider;
      _unlockManager = unlockManager;

      // Looks up the construction plan for this object's template, which provides the product
      // template the shop item is derived from.
      var plan = constructionManager.GetPlanForObject(dataProvider.Template.Id);
      var productTemplate = plan.ProductTemplate;

      IShopItem itemExtensionData;
      // Shop item data attached to the product template as extension data takes precedence over
      // the shop manager's catalogue.
      if (productTemplate.HasExtensionData(out itemExtensionData))
      {
        Item = itemExtensionData;
        return;
      }

      // Falls back to the catalogue entry with the product template's id. This can be null, which
      // hides the button and makes MayBuy false.
      Item = _shopManager.GetItem(productTemplate.Id);
    }

    public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
    {
      // The button is yielded only for a resolved item, and only once the shop-button feature is
      // unlocked. Otherwise the sequence is empty.
      if (Item != null && _unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusShopButton))
      {
        yield return new ContextMenuButtonConfig
        {
          ClickDelegate = OnPlace,
          Icon = "icon_shop_orange",
          Enabled = MayBuy,
        };
      }
    }

    private void OnPlace(ContextMenuButton obj)
    {
      // The third argument is true only when the item has at least one category.
      var control = _shopManager.GetConstructionControle(Item, null, Item.Categories.Any());
      _inputManager.StartInputMode(control.CreateConstructionInputMode(_messageBus, Owner.Spatial.Cell, true, true, false, true, 0f, true));
    }
	}
}
