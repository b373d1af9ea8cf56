/*
 * Runs the tip browser window, which moves between a category list and the detail view of a single
 * tip. Init builds the category provider once and shows the categories. If the window was opened
 * with a TipWindowAction, Init jumps straight to that tip. Category buttons call ShowCategoryTips
 * and ShowAllCategoryTitles, and tip entries reach ShowTip through SendMessageUpwards. ShowTip
 * routes to an image swipe list or a paged text list, and _currentState decides whether the close
 * button steps back to the categories or closes the window.
 */
using System;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipWindow : BaseWindow<TipWindowAction>
    {
        /// <summary>
        /// List shared by every category button; UpdateTipCategory passes it to each
        /// TipCategoryViewModel, so all categories fill the same tip list.
        /// </summary>
        public ListConfig Tips;
        public SwipeListConfig TipCategories;
        public HintViewModel Hint;

        private SwipeListContentProvider<TipCategoryViewModel, TipCategory> _categoriesProvider;

        public SwipeListConfig ImageTipConfig;
        private SwipeListContentProvider<TipViewModel, VOTipStep> _imageTipProvider;

        public PagedListConfig TextTipConfig;
        private PagedListProvider<VOTipStep, Text> _textTipProvider;

        public Text TextTipTitle;
        public Text ActiveTipCategoryTitle;

        public GameObject CategoryRoot;
        public GameObject ImageTipRoot;
        public GameObject TextTipRoot;

        private TipCategory[] _categories;

        /// <summary>
        /// Categories while the category list is shown, TipDetail while a tip is open;
        /// OnCloseClicked reads it to choose what closing does.
        /// </summary>
        private TipWindowState _currentState;

        /// <summary>
        /// Category button whose tips are currently listed, kept so its toggle can be switched off
        /// when another category opens or the window closes.
        /// </summary>
        private TipCategoryViewModel _activeButton;

        protected override void Init()
        {
            base.Init();

            // The provider outlives repeated Init calls, so the delegates are attached only once.
            if (_categoriesProvider == null)
            {
                _categoriesProvider = new SwipeListContentProvider<TipCategoryViewModel, TipCategory>(TipCategories);
                _categoriesProvider.UpdateDelegate = UpdateTipCategory;
                _categoriesProvider.ResetDelegate = ResetTipCategory;
            }

            ImageTipRoot.SetActive(false);
            TextTipRoot.SetActive(false);
            CategoryRoot.SetActive(true);

            ShowTipCategories();

            // A tip id the manager does not know yields null and leaves the window on the
            // categories.
            if (_windowAction != null)
            {
                var tip = ServiceLocator.Instance.GetService<ITipManager>().GetTip(_windowAction.TipId);
                if (tip != null)
                {
                    ShowTip(tip);
                }
            }
        }

        private void ResetTipCategory(TipCategoryViewModel comp, int index)
        {
            comp.Category = TipCategory.None;
        }

        /// <summary>
        /// Closing happens in two stages. From a tip detail it only returns to the category view.
        /// From the categories it untoggles the active button, resets every category entry (which
        /// empties its tip list and hides it) and closes the window.
        /// </summary>
        public override void OnCloseClicked()
        {
            switch (_currentState)
            {
                case TipWindowState.TipDetail:
                    ImageTipRoot.SetActive(false);
                    TextTipRoot.SetActive(false);
                    CategoryRoot.SetActive(true);
                    _currentState = TipWindowState.Categories;
                    break;
                default:
                    if (_activeButton != null)
                    {
                        _activeButton.ButtonToggle.isOn = false;
                    }
                    _activeButton = null;
                    _categoriesProvider.GetComponents().ForEach(c => c.Reset());
                    base.OnCloseClicked();
                    break;
            }
        }

        public void ShowTip(ITip tip)
        {
            _currentState = TipWindowState.TipDetail;
            CategoryRoot.SetActive(false);
            // Any type other than Image is shown as paged text.
            if (tip.Type == TipType.Image)
            {

                ShowImageTip(tip);
            }
            else
            {
                ShowTextTip(tip);
            }
        }

        private void ShowImageTip(ITip tip)
        {
            if (_imageTipProvider == null)
            {
                _imageTipProvider = new SwipeListContentProvider<TipViewModel, VOTipStep>(ImageTipConfig);
                _imageTipProvider.UpdateDelegate = UpdateImageTip;
                _imageTipProvider.ResetDelegate = ResetImageTip;
            }

            ImageTipRoot.SetActive(true);
            // Each VOTipStep becomes one swipe page rendered by a TipViewModel.
            _imageTipProvider.UpdateData(tip.Steps);
            ImageTipConfig.UpdateDataProvider(_imageTipProvider);
        }

        private void UpdateImageTip(TipViewModel comp, VOTipStep data, int index)
        {
            comp.Tip = data;
        }

        private void ResetImageTip(TipViewModel comp, int index)
        {
            comp.Tip = null;
        }

        private void ShowTextTip(ITip tip)
        {
            if (_textTipProvider == null)
            {
                _textTipProvider = new PagedListProvider<VOTipStep, Text>(TextTipConfig);
                _textTipProvider.UpdateDelegate = UpdateTextTip;
                _textTipProvider.ResetDelegate = ResetTextTip;
            }

            TextTipRoot.SetActive(true);
            TextTipTitle.text = tip.Name;
            _textTipProvider.UpdateData(tip.Steps, false);
        }

        private void UpdateTextTip(Text comp, VOTipStep data)
        {
            comp.text = data.Description;
        }

        private void ResetTextTip(Text comp)
        {
            comp.text = string.Empty;
        }

        private void ShowTipCategories()
        {
            _currentState = TipWindowState.Categories;
            // The category array is built from the enum once and reused on later calls.
            if (_categories == null)
            {
                // Enum.GetValues includes TipCategory.None; TipCategoryViewModel hides an entry
                // whose category is None, so it takes no visible slot.
                var values = Enum.GetValues(typeof(TipCategory));
                _categories = new TipCategory[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    _categories[i] = (TipCategory)values.GetValue(i);
                }
            }
            _categoriesProvider.UpdateData(_categories);
            TipCategories.UpdateDataProvider(_categoriesProvider);

            // The hint is shown only on the category view; ShowCategoryTips clears it.
            Hint.Config = new HintConfig("hint_window_hint", Loca.Get("hint_window_hint"));
            Hint.Refresh();
        }

        private void UpdateTipCategory(TipCategoryViewModel comp, TipCategory data, int index)
        {
            comp.Category = data;
            comp.Tips = Tips;
            comp.TipWindow = this;
        }

        /// <summary>
        /// Called by a category button when it opens. It clears the hint, untoggles the previous
        /// button, moves the button's title into the header and hides the titles of all other
        /// categories.
        /// </summary>
        public void ShowCategoryTips(TipCategoryViewModel show)
        {
            Hint.Config = null;
            Hint.Refresh();
            
            if (_activeButton != null)
            {
                _activeButton.ButtonToggle.isOn = false;
            }
            _activeButton = show;

            show.Title.SetActive(false);
            ActiveTipCategoryTitle.text = show.TitleName.text;
            foreach (var model in _categoriesProvider.GetComponents().Where(e => e != show))
            {
                // SetVisibility(false) also resets their _showTips flag, so a later click on one
                // of them opens its tips instead of closing them.
                model.SetVisibility(false);
            }
        }

        /// <summary>
        /// Called when a category closes again; empties the header and brings back every category
        /// title.
        /// </summary>
        public void ShowAllCategoryTitles()
        {
            ActiveTipCategoryTitle.text = string.Empty;
            foreach (var model in _categoriesProvider.GetComponents())
            {
                model.Title.SetActive(true);
            }
        }
    }
}
