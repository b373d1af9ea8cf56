/*
 * Tooltip view for a shop item. SetData copies the item's title, description and price into its
 * own properties and then hands itself to InfoDisplay as the data source. The error text is chosen
 * either from the lock reason or from a balance check.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.ToolTips.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Requests;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Shop.ToolTip
{
  public class ShopItemToolTip : BaseToolTipView<ShopItemToolTipConfig>, IBasicToolTipInfoProvider
  {
    public BasicToolTipInfo InfoDisplay;

    public string Title { get; set; }
    public string Description { get; set; }

    public string ErrorMessage { get; set; }
    public IBasePrice Price { get; set; }

    public override void SetData(ShopItemToolTipConfig data)
    {
      var item = data.Item.Item;

      Title = item.Translation;
      Description = item.DescriptionTranslation;
      SetErrorMessage(data.Item);
      Price = item.Price;

      // Assigned last, so the display sees the filled title, description, error and price.
      InfoDisplay.Data = this;
    }

    private void SetErrorMessage(ShopItemViewModel item)
    {
      // A locked item never reaches the balance check. Only the MinLevel reason produces text, and
      // other reasons leave ErrorMessage unchanged.
      if (item.Locked)
      {
        var shopItemLockedReason = item.LockedReason;
        switch (shopItemLockedReason)
        {
          case ShopItemLockedReason.MinLevel:

            ErrorMessage = Loca.Get("shop_item_locked_min_level", "level", item.Item.MinLevel.ToString());
            break;
        }
        return;
      }

      // Any result other than None selects a localization key built from the failure value's name.
      var hasSufficientBalance = ServiceLocator.Instance.GetService<IBalanceProvider>().HasSufficientBalance(item.Item.Price);
      if (hasSufficientBalance != PaymentFailure.None)
      {
        ErrorMessage = Loca.Get("payment_failure_message_" + hasSufficientBalance);
      }
    }
  }
}
