/*
 * Context menu for a ground entity, shown without an overlay. Init resolves the ground's template
 * Id to its construction plan and shows the translated product name in the Name text. Every ground
 * template therefore needs a plan in the construction manager.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Core.Service;

using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Grounds
{
    public class GroundContextMenu : ContextMenuBase
    {
        public Text Name;
        

        public override bool UseOverlay { get {
            return false;
        } }
        
        // Use this for initialization
        public override void Init()
        {
            base.Init();

            GroundDataProvider groundDataProvider = _entity.GetModule<GroundDataProvider>();
            IConstructionManager conMng = ServiceLocator.Instance.GetService<IConstructionManager>();
            // The plan is looked up by the template Id, and the product template it carries
            // supplies the Id used for translation.
            IProductTemplate product = conMng.GetPlanForObject(groundDataProvider.Template.Id).ProductTemplate;
            
            this.Name.text = ProductUtils.GetTranslation(product.Id);
        }
    }
}
