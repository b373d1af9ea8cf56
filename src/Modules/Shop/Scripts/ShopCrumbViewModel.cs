/*
 * Shows a breadcrumb that can display an arrow before itself, and reports clicks as
 * OnBreadCrumbClicked instead of OnCategoryClicked.
 */
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
	/// <summary>
	/// Represents one breadcrumb entry of the shop category navigation
	/// </summary>
	public class ShopCrumbViewModel : ShopCategoryViewModel
	{
		public Image Arrow;
		public bool ShowPreArrow { get; set; }

		protected override void Refresh()
		{
			base.Refresh();
			// Base Refresh has already hidden the object when no button is set, so the arrow is
			// left alone.
			if (_button == null)
			{
				return;
			}

			if (Arrow != null)
				Arrow.gameObject.SetActive(ShowPreArrow);

		}

		public override void OnClick()
		{
			SendMessageUpwards("OnBreadCrumbClicked", _button);
		}
	}
}
