/*
 * Builds the breadcrumb trail by putting an All entry in front of the given categories and feeding
 * them to a list of crumb views. Every crumb after the first shows a leading arrow.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Shop.Scripts
{
	public class ShopCrumbs : ViewModelBehavior
	{
		public ListConfig ListConfig;

		private ListProvider<ShopCategoryButton, ShopCrumbViewModel> _listContentProvider;

		private List<ShopCategoryButton> _crumbs;

		public void UpdateCrumbs(IEnumerable<ShopCategoryButton> crumbs)
		{
			// The input is copied into a new list, so inserting All does not change the caller's
			// sequence.
			_crumbs = crumbs.ToList();
			_crumbs.Insert(0, new ShopCategoryButton(){Category = ShopCategory.All});

			// The provider is created once and reused, with UpdateItem receiving each crumb's
			// index.
			_listContentProvider = _listContentProvider ?? new ListProvider<ShopCategoryButton, ShopCrumbViewModel>(ListConfig) {UpdateWithIndexDelegate = UpdateItem};
			_listContentProvider.UpdateData(_crumbs);
		}

		private void UpdateItem(ShopCrumbViewModel vm, ShopCategoryButton data, int index)
		{
			vm.ShowPreArrow = index > 0;
			vm.SetData(data);
		}
	}
}
