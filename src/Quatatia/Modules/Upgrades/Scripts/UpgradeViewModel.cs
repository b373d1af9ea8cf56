/*
 * List cell for one upgrade template. Setting Upgrade refreshes the cell: a null value hides it,
 * and otherwise it shows the template icon with empty plan text. Select sends UpgradeSelected with
 * the template up the object hierarchy, where UpgradeWindow defines a receiver.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.Convertibles;
using GalsaNia.Quatatia.Payment;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Upgrades.Scripts
{
    public class UpgradeViewModel : ViewModelBehavior
    {
        public Image Icon;
        public Text PlanInfo;

        private IProductManager _productManager;
        private VOUpgradeTemplate _upgrade;
        private IProductConverterManager _productConverter;

        public VOUpgradeTemplate Upgrade
        {
            get { return _upgrade; }
            // The setter is the only thing that triggers a refresh, so assigning the same template
            // again still refreshes the cell.
            set
            {
                _upgrade = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _productConverter = _serviceLocator.GetService<IProductConverterManager>();
        }

        private void Refresh()
        {
            if (Upgrade == null)
            {
                gameObject.SetActiveWithCheck(false);
                return;
            }
            gameObject.SetActiveWithCheck(true);
            UpdatePlanInfo();
            Icon.sprite = IconUtils.GetIcon(Upgrade.Icon);
        }

        private void UpdatePlanInfo()
        {
            VOCompositePrice price = (VOCompositePrice) Upgrade.Price;
            PlanInfo.text = string.Empty;
        }

        public void Select()
        {
            // Unity calls UpgradeSelected on this object and on each parent object that defines
            // it.
            SendMessageUpwards("UpgradeSelected", Upgrade);
        }
    }
}
