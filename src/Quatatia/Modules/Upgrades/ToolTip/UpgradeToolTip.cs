/*
 * Tooltip for an upgrade cell. SetData reads the template from the view model and exposes its
 * title and description through this object as the basic info provider, with no single price.
 * Every part of the composite price is listed in a list whose provider is created once and reused.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.ToolTips.Scripts;
using GalsaNia.Quatatia.Modules.Upgrades.Scripts;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Upgrades.ToolTip
{
    public class UpgradeToolTip : BaseToolTipView<UpgradeToolTipConfig>, IBasicToolTipInfoProvider
    {
        public BasicToolTipInfo InfoDisplay;
        public ListConfig ListConfig;

        public string Title { get; set; }
        public string Description { get; set; }
        public string ErrorMessage { get; set; }
        public IBasePrice Price { get; set; }

        private ListProvider<IBasePrice, PriceDisplayConfig> _pageContentProvider;

        public override void SetData(UpgradeToolTipConfig data)
        {
            VOUpgradeTemplate upgrade = data.Upgrade.Upgrade;

            Title = upgrade.Translation;
            Description = upgrade.DescriptionTranslation;
            // Price stays null because each part of the price is shown as its own list row
            // instead.
            Price = null;

            InfoDisplay.Data = this;
            if (_pageContentProvider == null)
            {
                _pageContentProvider = new ListProvider<IBasePrice, PriceDisplayConfig>(ListConfig)
                {
                    UpdateDelegate = UpdatePrice,
                };
            }
            _pageContentProvider.UpdateData(((VOCompositePrice) upgrade.Price).Prices);
        }

        private void UpdatePrice(PriceDisplayConfig vm, IBasePrice data)
        {
            vm.Price = data;
        }
    }
}
