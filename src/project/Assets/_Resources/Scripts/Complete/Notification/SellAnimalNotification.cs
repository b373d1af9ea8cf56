/*
 * Shows a sell-and-free dialog for a stack of identical animal products: one pager chooses how
 * many to sell and another how many to free. ProcessData binds the product and sets up both pagers
 * from its count. RefreshTotalPrices recomputes the total sell price and the XP for freeing, and
 * caps each pager so the two amounts together never exceed the stack. Sell closes the dialog and
 * then publishes up to two yes/no popups. One sells through the shop manager and the other runs a
 * FreeAnimalCommand, and each acts only when confirmed.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Scripts.Components;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

public class SellAnimalNotification : AbstractNotification<SellAnimalNotificationData>
{
    public AmountPager AmountPagerSell;

    public AmountPager AmountPagerFree;

    public PriceDisplayConfig TotalSellPrice;

    public Text FreeXpText;

    public UserProductCardView ProductCardView;

    public Button SellButton;

    public HintViewModel Hint;
    

    private IUserProduct _product;

    private ProductShopInfo _shopInfo;
    
    private IShopManager _shopManager;

    private IMessageBus _messageBus;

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

    protected override void ProcessData(SellAnimalNotificationData data)
    {
        _product = data.Product;
        _shopInfo = data.Product.ProductTemplate.GetExtensionData<ProductShopInfo>();

        ProductCardView.UserProduct = _product;
        // Both pagers draw on the same stack count; RefreshTotalPrices narrows their maxima as
        // soon as either one has a nonzero amount.
        AmountPagerSell.Init(0, _product.Count, 0);
        AmountPagerFree.Init(0, _product.Count, 0);
    }

    protected override void Init()
    {
        base.Init();

        RefreshTotalPrices();
    }

    /// <summary>
    /// Public so it can be rerun when the amounts change; it returns early until registerServices
    /// has found the shop manager.
    /// </summary>
    public void RefreshTotalPrices()
    {
        if (_shopManager == null)
        {
            return;
        }

        var price = _shopManager.GetSellPrice(_shopInfo, _product.Id);
        // Combines the per-unit price from the shop manager with the chosen sell amount.
        TotalSellPrice.Price = new PriceAmount(price, (uint)AmountPagerSell.CurrentAmount);

        var userProductInfo = _product.Info as GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo.AnimalUserProductInfo;
        // A level of 0 or below, or info that is not animal info, counts as level 1.
        var aniamlLevel = userProductInfo == null || userProductInfo.Level <= 0 ? 1 : userProductInfo.Level;
        var freeXp = FreeAnimalCommand.CalcFreeXp(aniamlLevel, _product.ProductTemplate.GetExtensionData<IConstructionPlan>().PlacementXp);

        // Multiplies the XP per freed animal by the free amount; e.g. if CalcFreeXp returns 10 and
        // 3 are to be freed, the text shows 30.
        FreeXpText.text = string.Empty + freeXp * AmountPagerFree.CurrentAmount;

        // Each pager's maximum is the stack count minus the other pager's current amount. E.g.
        // with a count of 5 and 2 to sell, free can go up to 3; once free is at 3, sell is held at
        // 2 or less.
        AmountPagerFree.MaxAmount = _product.Count - AmountPagerSell.CurrentAmount;
        AmountPagerSell.MaxAmount = _product.Count - AmountPagerFree.CurrentAmount;

        // With both amounts at zero there is nothing to do, so the button is disabled.
        if (AmountPagerFree.CurrentAmount == 0 && AmountPagerSell.CurrentAmount == 0)
        {
            SellButton.interactable = false;
        }
        else
        {
            SellButton.interactable = true;
        }
    }

    public void Sell()
    {
        // The amounts are read after closing. The sell and free popups are independent, so both
        // can appear and each can be confirmed or declined on its own.
        Close();

        var sellAmount = (uint) AmountPagerSell.CurrentAmount;
        var freeAmount = AmountPagerFree.CurrentAmount;
        
        if (sellAmount > 0)
        {
            _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, Loca.Get("sell_item_confirmation_text", "item", AmountPagerSell.CurrentAmount + " x " + _shopInfo.Translation), Loca.Get("sell_item_confirmation_title"), "icon_shop_orange", delegate
            {
                // Reads the sell pager again at confirm time rather than using the sellAmount
                // local captured above.
                _shopManager.SellItem(_shopInfo, (uint)AmountPagerSell.CurrentAmount, _product.Id);
            }, new[]
            {
                TotalSellPrice.Price
            }));
        }

        if (freeAmount > 0)
        {
            FreeAnimals(freeAmount);
        }
    }

    private void FreeAnimals(int amount)
    {
        // Built before the popup with the requested amount, but executed only when the player
        // confirms.
        var cmd = new FreeAnimalCommand(_shopInfo, _product.ProductTemplate.GetExtensionData<IConstructionPlan>(), amount, _product);
        _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, Loca.Get("free_animal_confirmation_text", "item", AmountPagerFree.CurrentAmount + " x " + _shopInfo.Translation), Loca.Get("free_animal_confirmation_title"), _product.ProductTemplate.Skin, delegate
        {
            cmd.Execute();
        }, null));
    }
}
