/*
 * Shows one shop category button: an icon, a localized label, a tooltip and a new-items indicator,
 * all driven by a ShopCategoryButton. SetData stores the button and refreshes; with no button, the
 * object is hidden. A click is reported upward as OnCategoryClicked and may play a sound for leaf
 * categories.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop {
	/// <summary>
	/// Represents one of the (4) shop category buttons at top left of shop
	/// </summary>
	public class ShopCategoryViewModel : ViewModelBehavior, IBeginDragHandler, IDragHandler, IEndDragHandler, ITextToolTipProvider {
		public Toggle Toggle;
		public Image Icon;
		public bool UseBigIcon = false;
		public Text Text;
		public ShopItemsNewIndicator NewIndicator;

		/// <summary>
		/// Depends on _categoryName, which is only set once Refresh has run with a button.
		/// </summary>
		public string ToolTipTitle { get { return Loca.Get("shop_category_" + _categoryName); } }

		public string ToolTipText { get; private set; }

		protected ShopCategoryButton _button;

		private string _categoryName;

		public ShopCategoryButton Button
		{
			get { return _button; }
		}

		public void SetData(ShopCategoryButton button)
		{
			_button = button;
			Refresh();
		}

		protected virtual void Refresh()
		{
			if (_button == null)
			{
				gameObject.SetActive(false);
				return;
			}

			// Example: ShopCategory.Forest becomes "forest", giving the icon
			// "icon_category_forest" (or "icon_category_forest_big") and the text key
			// "shop_category_forest".
			_categoryName = _button.Category.ToString().ToLower();

			if (Icon != null)
			{
				Sprite icon = null;
				if (UseBigIcon)
				{
					icon = IconUtils.GetIcon("icon_category_" + _categoryName + "_big");
				}

				// The big icon falls back to the normal one when it is missing.
				if (!UseBigIcon || icon == null)
				{
					icon = IconUtils.GetIcon("icon_category_" + _categoryName);
				}

				Icon.sprite = icon;
			}

			if (Text != null) Text.text = Loca.Get("shop_category_" + _categoryName);
			if (NewIndicator != null)
			{
				// A sub-category button reports under its parent with itself as the sub-category;
				// a top-level button uses None.
				if (_button.ParentCategory != null)
				{
					NewIndicator.Category = _button.ParentCategory.Value;
					NewIndicator.SubCategory = _button.Category;
				}
				else
				{
					NewIndicator.Category = _button.Category;
					NewIndicator.SubCategory = ShopCategory.None;
				}
				NewIndicator.Refresh();
			}

			gameObject.SetActive(true);
		}

		public virtual void OnClick()
		{
			// Clicks pass when there is no toggle, or when the toggle is on and a button is set.
			if (Toggle == null || (Toggle.isOn && _button != null))
			{
				// A null SubCategories array plays no sound, the same as a non-empty one.
				if (_button.SubCategories != null && _button.SubCategories.Length == 0)
				{
					_serviceLocator.GetService<ISoundManager>().PlaySound("shop_category_click");
				}

				// Parents receive the button through Unity's SendMessageUpwards;
				// ShopCrumbViewModel overrides this to send OnBreadCrumbClicked.
				SendMessageUpwards("OnCategoryClicked", _button);
			}
		}

		/// <summary>
		/// Even empty, these handlers make this object the drag target in Unity's event system, so
		/// drags starting on it are not passed up to a parent handler.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
		}
	}
}
