/*
 * A product view for decorations. After the base refresh succeeds, it looks up the decoration
 * template for the plan and writes its popularity into the optional Popularity field.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Items.Warehouse.Scripts;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class DecorationProductView : BaseProductView {
		public ImageText Popularity;

		#region implemented abstract members of BaseProductView
		protected override bool Refresh() {
			bool baseresult = base.Refresh();
			// If the base refresh fails, the method returns false before the template lookup, and
			// Popularity is left as it was.
			if (!baseresult) {
				return false;
			}
			VODecorationTemplate decoTemplate = _factoryManager.GetTemplateByPlan(_plan) as VODecorationTemplate;
			// Popularity is optional; when it is unassigned, only the refresh result is returned.
			if (Popularity != null) {
				Popularity.Text.text = decoTemplate.Popularity.ToString();
			}

			return true;
		}

		protected override Modules.Construction.ConstructionCategory GetConstructionCategory() {
			return Modules.Construction.ConstructionCategory.Decoration;
		}
		#endregion

	}
}
