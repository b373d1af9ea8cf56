/*
 * Extends the building context menu for stores. After the building header it fills whichever of
 * the income, current money, cap and category widgets are assigned, checking each for null so any
 * of them may be left unassigned. The category list provider is built once and reused on later
 * Init calls.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Park.Buildings.Stores {
    
    public class StoreContextMenu : BuildingContextMenu
    {
        public Text Income;
        public PriceDisplayConfig CurrentMoney;
        public Text MaxMoney;

        public ListConfig Categories;
        private ListProvider<StoreType?, StoreTypeViewModel> _categoriesProvider;

        public override void Init()
        {
            base.Init();

            var store = _entity.GetModule<StoreModule>();

            if (Income != null) {
                Income.text = store.StoreTemplate.MoneyIncrease + "";    
            }
            if (CurrentMoney != null) {
                CurrentMoney.Price = new VOPrice((uint)store.StoreData.Money, Currency.Default);
            }
            if (MaxMoney != null) {
                MaxMoney.text = "/ " + store.StoreData.MoneyCap.FormatNumber();
            }

            if (Categories!=null) {
                if (_categoriesProvider == null) {
                    _categoriesProvider = new ListProvider<StoreType?, StoreTypeViewModel>(Categories);
                    _categoriesProvider.UpdateDelegate = UpdateCategory;
                }
                // StoreTypes are cast to nullable StoreType to match the provider's item type, and
                // each item then reaches its row through UpdateCategory.
                _categoriesProvider.UpdateData(store.StoreTemplate.StoreTypes.Cast<StoreType?>());
            }
        }

        private void UpdateCategory(StoreTypeViewModel comp, StoreType? data) {
            comp.SetData(data);
        }
    }
}
