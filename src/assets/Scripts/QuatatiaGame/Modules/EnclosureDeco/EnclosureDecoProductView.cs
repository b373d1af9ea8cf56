/*
 * Product view for an enclosure decoration that adds the template's popularity on top of the base
 * product view.
 */
namespace GalsaNia.Quatatia.Modules.EnclosureDeco
{
    #region

    using GalsaNia.Scripts.UI;
    using GalsaNia.Quatatia.Modules.Construction;
    using GalsaNia.Quatatia.Modules.Items.Products;

    #endregion

    public class EnclosureDecoProductView : BaseProductView
    {
        #region Fields

        public ImageText Popularity;

        #endregion

        #region Public Methods and Operators

        protected override bool Refresh()
        {

            var doRefresh = base.Refresh();

            // When the base refresh returns false, this returns false too and leaves the
            // popularity untouched.
            if (!doRefresh)
            {
                return false;
            }

            // The plan's template is cast to the decoration template type. The Popularity widget
            // is optional and is only filled when assigned.
            var constructionProductTemplate = _factoryManager.GetTemplateByPlan(_plan) as VOEnclosureDecoTemplate;

            if (Popularity != null)
            {
                Popularity.Text.text = constructionProductTemplate.Popularity.ToString();
            }
            return true;
        }

        protected override ConstructionCategory GetConstructionCategory()
        {
            return ConstructionCategory.EnclosureDeco;
        }

        #endregion
    }
}
