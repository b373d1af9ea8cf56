/*
 * Shows a sell-or-free dialog for one animal that is already placed in the park, opened from its
 * context menu. ProcessData takes the animal and its template and builds a user product for the
 * card view. Init subscribes to entity-removal messages, then computes the displayed sell price
 * and free XP. Sell and Free both remove the placed entity first. The removal handler then closes
 * this dialog and opens a yes/no popup: confirming either sells through the shop manager or runs a
 * FreeAnimalCommand on the removed product. _removeType and _removalCommitted carry the chosen
 * action from the button into that handler.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using GalsaNia.Core.Service;

public class SellAnimalFromContextMenuNotification : AbstractNotification<SellAnimalFromContextMenuNotificationData>
{
    public PriceDisplayConfig TotalSellPrice;

    public Text FreeXpText;

    public UserProductCardView ProductCardView;

    public HintViewModel Hint;

    private AnimalDataProvider _animal;

    private ProductShopInfo _shopInfo;

    private IProductTemplate _productTemplate;

    private IShopManager _shopManager;

    private IMessageBus _messageBus;

    private RemoveType _removeType;

    /// <summary>
    /// True only while Sell or Free is inside CommitEntityRemoval, so OnEntityRemoved reacts only
    /// to removal messages delivered during that call and ignores removals raised anywhere else.
    /// </summary>
    private bool _removalCommitted;

    private MessageSubscriptionToken _messageToken;

    protected override void LateInit()
    {
        base.LateInit();

        Hint.Config = new HintConfig("sell_animal_notification", Loca.Get("sell_animal_notification_hint"));
        Hint.Refresh();
    }

    protected override void registerServices()
    {
        base.registerServices();

        _shopManager = _serviceLocator.GetService<IShopManager>();
        _messageBus = _serviceLocator.GetService<IMessageBus>();
    }

    protected override void ProcessData(SellAnimalFromContextMenuNotificationData data)
    {
        _animal = data.Animal;
        _productTemplate = data.Product;
        _shopInfo = _productTemplate.GetExtensionData<ProductShopInfo>();
        // This product exists only for the card: it gets a fresh MongoId rather than the id of a
        // warehouse entry, and selling later uses the id carried by the removal message instead.
        var userProduct = new VOUserProduct
        {
            Id = MongoId.CreateNew(),
            ProductId = (string)_productTemplate.Id,
            ProductTemplate = _productTemplate,
            Info = _animal.GetUserProductInfo(),
        };
        ProductCardView.UserProduct = userProduct;
    }

    protected override void Init()
    {
        base.Init();

        // The token is kept so that Close can unsubscribe explicitly, in addition to the cleanup
        // registration.
        AddSubscribtionForCleanup(_messageToken = _messageBus.Subscribe<GameEntityRemovedMessage>(OnEntityRemoved));

        RefreshTotalPrices();
    }

    public void RefreshTotalPrices()
    {
        if (_shopManager == null)
        {
            return;
        }

        // Relies on ProcessData having set _animal, _shopInfo and _productTemplate. If the info is
        // not animal info, the cast yields null, the unmodified SellPrice is shown and level 1 is
        // used.
        var userProductInfo = _animal.GetUserProductInfo() as GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo.AnimalUserProductInfo;
        var price = new VOPrice
        {
            Amount = _shopInfo.SellPrice,
            Currency = Currency.Default,
            MinLevel = 0
        };
        if (userProductInfo != null)
        {
            price.Amount = userProductInfo.GetModifiedSellPrice(price.Amount);
        }

        TotalSellPrice.Price = price;

        // A level of 0 or below, or missing info, counts as level 1; e.g. Level 0 gives
        // CalcFreeXp(1, PlacementXp).
        var aniamlLevel = userProductInfo == null || userProductInfo.Level <= 0 ? 1 : userProductInfo.Level;
        var freeXp = FreeAnimalCommand.CalcFreeXp(aniamlLevel, _productTemplate.GetExtensionData<IConstructionPlan>().PlacementXp);

        FreeXpText.text = string.Empty + freeXp;
    }

    public void Sell()
    {
        _removeType = RemoveType.Sell;
        _removalCommitted = true;
        // The removal message is expected while the flag is set; the flag is cleared afterwards
        // whether or not the handler ran.
        _animal.CommitEntityRemoval();
        _removalCommitted = false;
    }
    public void Free()
    {
        _removeType = RemoveType.Free;
        _removalCommitted = true;
        _animal.CommitEntityRemoval();
        _removalCommitted = false;
    }

    private void OnEntityRemoved(GameEntityRemovedMessage msg)
    {
        if (!_removalCommitted)
        {
            return;
        }
        // Cleared at once so that a second removal message during the same call does not open
        // another popup.
        _removalCommitted = false;
        if (_removeType == RemoveType.Free)
        {
            // The entity is already removed when this popup appears. The command frees one animal
            // using the product and plan from the message, and it runs only if the player
            // confirms.
            var cmd = new FreeAnimalCommand(_shopInfo, msg.UserProduct.ProductTemplate.GetExtensionData<IConstructionPlan>(), 1, msg.UserProduct);
            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, Loca.Get("free_animal_confirmation_text", "item", _shopInfo.Translation), Loca.Get("free_animal_confirmation_title"), msg.UserProduct.ProductTemplate.Skin, delegate
            {
                cmd.Execute();
            }, null));
        }
        else
        {
            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, Loca.Get("sell_item_confirmation_text", "item", _shopInfo.Translation), Loca.Get("sell_item_confirmation_title"), "icon_shop_orange", delegate
            {
                // Sells a quantity of 1 under the removed product's id; the popup shows the price
                // computed in RefreshTotalPrices.
                _shopManager.SellItem(_shopInfo, 1, msg.UserProduct.Id);
            }, new []
            {
                TotalSellPrice.Price
            }));
        }
        Close();
    }

    public override void Close()
    {
        _messageBus.Unsubscribe(_messageToken);
        base.Close();
    }

    private enum RemoveType
    {
        Sell,
        Free
    }
}
