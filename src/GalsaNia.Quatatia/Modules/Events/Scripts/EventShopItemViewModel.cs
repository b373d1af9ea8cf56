/*
 * Displays one event shop item with its name, price, icon and list of reward actions, and passes a
 * buy tap on to the window. Assigning EventShopItem is what redraws the row. A null item hides the
 * whole game object, and the window's reset relies on this to clear recycled rows. Buy uses
 * SendMessageUpwards, so a parent component such as EventShopWindow receives the item through its
 * BuyEventShopItem method.
 */
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Events.Scripts
{
    public class EventShopItemViewModel : ViewModelBehavior
    {
        public Text Title;
        public Image Icon;
        public PriceDisplayConfig Price;
        public ListConfig ActionListConfig;

        private ListProvider<IVisualizableAction, ActionViewModel> _actionListContentProvider;
        private VOEventShopItem _eventShopItem;

        public VOEventShopItem EventShopItem
        {
            get { return _eventShopItem; }
            set
            {
                _eventShopItem = value;
                Refresh();
            }
        }

        private void Refresh()
        {
            if (_eventShopItem == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // Title, Price and Icon are optional references, and each is filled only when it has
            // been set.
            if (Title != null)
            {
                // The name and icon are looked up by the item id with "_name" appended or "icon_"
                // prepended.
                Title.text = Loca.Get((string)_eventShopItem.Id + "_name");
            }
            if (Price != null)
            {
                Price.Price = _eventShopItem.BasePrice;
            }
            SetRewards();
            if (Icon != null)
            {
                Icon.sprite = IconUtils.GetIcon("icon_" + (string)_eventShopItem.Id);
            }
        }

        private void SetRewards()
        {
            if (_actionListContentProvider == null)
            {
                _actionListContentProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionListConfig)
                {
                    UpdateDelegate = UpdateAction
                };
            }

            // Null actions are dropped and the rest are ordered by SortValue, so rewards with sort
            // values 3, 1 and 2 display as 1, 2, 3.
            _actionListContentProvider.UpdateData(_eventShopItem.Actions.Where(a => a != null).Cast<IVisualizableAction>().OrderBy(e => e.SortValue));

            if (ActionListConfig != null)
            {
                // The reward list object is hidden when no non-null actions remain.
                ActionListConfig.gameObject.SetActive(_actionListContentProvider.DataProvider.Count() > 0);
            }
        }

        private void UpdateAction(ActionViewModel comp, IVisualizableAction data)
        {
            comp.Action = data;
        }

        public void Buy()
        {
            SendMessageUpwards("BuyEventShopItem", _eventShopItem);
        }
    }
}
