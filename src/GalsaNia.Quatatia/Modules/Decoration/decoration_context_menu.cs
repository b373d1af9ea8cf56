/*
 * A context menu for a decoration entity. Init takes the entity's DecorationDataProvider, finds
 * the construction plan for its template id, and fills in the name, icon and popularity from the
 * plan's product template and the decoration template.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Decoration {

	public class DecorationContextMenu : ContextMenuBase {
		public Text Name;
		public Text Popularity;
		public Image Icon;
		protected DecorationDataProvider _dataProvider;

		public override void Init() {
			base.Init();
			// Runs after base.Init. The rest of the method needs the entity to carry a
			// DecorationDataProvider and needs a construction plan to exist for its template id.
			_dataProvider = _entity.GetModule<DecorationDataProvider>();
			IConstructionManager construction = ServiceLocator.Instance.GetService<IConstructionManager>();
			IConstructionPlan plan = construction.GetPlanForObject(_dataProvider.Template.Id);
			Name.text = plan.ProductTemplate.Translation;
			Icon.sprite = ProductUtils.GetProductImageSprite(plan.ProductTemplate);
			Popularity.text = _dataProvider.Template.Popularity.ToString();
		}
	}
}
