/*
 * Popup for selling part of one user product. ProcessData stores the product, finds its template's
 * ProductShopInfo, fills the card and sets up the amount pager from the owned Count. Init
 * refreshes the total, which pairs the per-unit sell price from the shop manager with the pager
 * amount. Sell closes this popup and publishes a yes/no confirmation. Only its yes callback asks
 * the shop manager to sell, using the user product's Id. The shop manager and message bus come
 * from registerServices, so both stay null until it has run.
 */
using GalsaNia.Scripts.Components;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Items.Products.Shop {
public class SellProductNotification : AbstractNotification<SellProductNotificationData> {
    public AmountPager AmountPager;
    public PriceDisplayConfig TotalBuyPrice;
    public ProductCardView ProductCardView;
    private IUserProduct _product;
    private ProductShopInfo _shopInfo;
    private IShopManager _shopManager;

    private IMessageBus _messageBus;

    protected override void registerServices() {
        base.registerServices();
        _shopManager = _serviceLocator.GetService<IShopManager>();
        _messageBus = _serviceLocator.GetService<IMessageBus>();
    }

    protected override void ProcessData(SellProductNotificationData data) {
        _product = data.Product;
        _shopInfo = data.Product.ProductTemplate.GetExtensionData<ProductShopInfo>();
        ProductCardView.SetData(_shopInfo, null, 0);

        AmountPager.Init(1, _product.Count, 1);
    }

    protected override void Init() {
        base.Init();
        RefreshTotalSellPrice();
    }

    public void RefreshTotalSellPrice() {
        // Skips the refresh until registerServices has supplied the shop manager.
        if(_shopManager == null) return;
        
        IBasePrice singlePrice = _shopManager.GetSellPrice(_shopInfo,  _product.Id);
        // Pairs the single-unit price with the current amount. For example, a unit price of 5 and
        // an amount of 3 give PriceAmount(5, 3).
        TotalBuyPrice.Price = new PriceAmount(singlePrice, (uint)AmountPager.CurrentAmount);
    }

    public void Sell() {
        Close();

        // The amount is read again inside the callback when the user confirms, not when the popup
        // is published. The confirmation text reads like "3 x Name".
        _messageBus.Publish<ShowPopupMessage>(new ShowTextMessageYesNo(this, Loca.Get("sell_item_confirmation_text", "item", AmountPager.CurrentAmount + " x " + _shopInfo.Translation), Loca.Get("sell_item_confirmation_title"), "icon_shop_orange", delegate (INotification obj) {
            _shopManager.SellItem(_shopInfo, (uint)AmountPager.CurrentAmount,  _product.Id);
        }, new IBasePrice[] { TotalBuyPrice.Price } ));
    }
}

public class SellProductNotificationData : BaseNotificationData {
    public override WindowMode WindowMode {
        // Combines two window flags, so the popup is shown as an overlay and also displays the
        // balance.
        get { return WindowMode.ShowOverlay | WindowMode.ShowBalance; }
    }

    public IUserProduct Product {
        get;
        set;
    }
}
}
