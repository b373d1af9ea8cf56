/*
 * One category button in the tip window, which toggles a list of that category's tips open and
 * closed. Through UpdateTipCategory, TipWindow assigns the button's Category, the shared tip
 * ListConfig and a reference to itself. Setting Category refreshes the icon and the localized
 * title. OnClick flips _showTips and then either asks the window to hide the other categories and
 * fills the list with this category's tips, or restores all titles and empties the list.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipCategoryViewModel : ViewModelBehavior
    {
        public Image Icon;
        public Text TitleName;

        public GameObject Title;
        public Toggle ButtonToggle;
        public ListConfig Tips;
        
        private ListProvider<ITip, TipSelectionViewModel> _tipsProvider;
        private ITipManager _manager;

        public TipWindow TipWindow;

        public string Sound = "button";

        private TipCategory _category;

        /// <summary>
        /// True while this category's tips are listed; TipWindow clears it through SetVisibility
        /// when another category opens.
        /// </summary>
        private bool _showTips;

        public TipCategory Category
        {
            get { return _category; }
            set
            {
                _category = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<ITipManager>();
        }

        public void OnClick()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Sound);
            _showTips = !_showTips;
            if (_tipsProvider == null)
            {
                // Created on first click, by which time TipWindow has assigned the shared Tips
                // list through UpdateTipCategory.
                _tipsProvider = new ListProvider<ITip, TipSelectionViewModel>(Tips);
                _tipsProvider.UpdateDelegate = UpdateTip;
            }

        if(_showTips)
        {
            TipWindow.ShowCategoryTips(this);
            // Narrows the manager's full tip list to the tips whose Category matches this button.
            _tipsProvider.UpdateData(_manager.GetTips().Where(e => e.Category == Category));
        } else {
            TipWindow.ShowAllCategoryTitles();
            _tipsProvider.UpdateData(Enumerable.Empty<ITip>());
        }
        }

        private void UpdateTip(TipSelectionViewModel comp, ITip data)
        {
            comp.Tip = data;
        }

        /// <summary>
        /// Called by TipWindow when the window closes; clears the tip list if one was ever created
        /// and hides this entry.
        /// </summary>
        public void Reset()
        {
            if(_tipsProvider != null) {
            _tipsProvider.UpdateData(Enumerable.Empty<ITip>());
            }
            gameObject.SetActive(false);
        }

        public void SetVisibility(bool visible)
        {
            Title.SetActive(visible);
            _showTips = visible;
        }

        private void Refresh()
        {
            // None is set by the window's reset delegate and is also one of the enum values
            // listed, so it hides the entry.
            if (Category == TipCategory.None)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);
            // A category named Foo would give the localization key tip_category_foo_name.
            var key = Category.ToString().ToLower();
            Icon.sprite = IconUtils.GetIcon(Icons.GetIconForTipCategory(Category));
            TitleName.text = Services.Loca.Get(string.Format("tip_category_{0}_name", key));
        }
    }
}
