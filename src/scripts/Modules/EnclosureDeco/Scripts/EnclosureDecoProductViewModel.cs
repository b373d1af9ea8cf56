/*
 * A product tile for enclosure decoration, extending ProductViewModel. Assigning DecoTemplate runs
 * Refresh, which runs the base refresh first. Two special template ids turn the tile into an
 * action button, "extendEnclosure" for enclosure extension and "gotoDecoShop" for the deco shop,
 * with the deco state and tooltip hidden. Any other template shows its deco state, enables the
 * tooltip, and fills popularity and needed space when those labels exist.
 */
using UnityEngine;
using UnityEngine.UI;

using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.ToolTip;
using GalsaNia.Quatatia.Modules.EnclosureDeco;

	public class EnclosureDecoProductViewModel : ProductViewModel
	{
		public ProductToolTipTrigger ToolTip;
		public Text PopularityText;
        public Text OccpiedSpaceText;
        public GameObject ExtendButton;
        public GameObject ShopButton;
        public GameObject DecoState;

		private VOEnclosureDecoTemplate _decoTemplate;
		public VOEnclosureDecoTemplate DecoTemplate
		{
			get { return _decoTemplate; }
			set 
			{
				_decoTemplate = value;
				Refresh ();
			}
		}

        public void GotoShopClicked()
        {
            this.SendMessageUpwards("GoToShopEnclosure");
        }

        public void ExtendEnclosureClicked()
        {
            this.SendMessageUpwards("GoToEnclosureExtension");
        }

		protected override void Refresh ()
		{

			// Runs before the null check, so the base view refreshes even when this tile is then
			// hidden.
			base.Refresh ();
		    if (this.DecoTemplate == null)
		    {
		        this.gameObject.SetActiveWithCheck(false);
		        return;
		    }

		    this.gameObject.SetActiveWithCheck(true);

		    // Special ids are compared through Id.Value, so a template with one of these ids never
		    // shows popularity or space.
		    if (this.DecoTemplate.Id.Value == "extendEnclosure")
		    {
		        DecoState.SetActiveWithCheck(false);
		        ShopButton.SetActiveWithCheck(false);
                ExtendButton.SetActiveWithCheck(true);
                ToolTip.enabled = false;
		        return;
		    }
            else if (this.DecoTemplate.Id.Value == "gotoDecoShop")
            {
                DecoState.SetActiveWithCheck(false);
                ShopButton.SetActiveWithCheck(true);
                ExtendButton.SetActiveWithCheck(false);
                ToolTip.enabled = false;
                return;
            }

		    // Reached only for regular deco templates; both action buttons are hidden.
		    DecoState.SetActiveWithCheck(true);
		    ShopButton.SetActiveWithCheck(false);
		    ExtendButton.SetActiveWithCheck(false);
            ToolTip.enabled = true;

            if (PopularityText != null)
            {
                PopularityText.text = DecoTemplate.Popularity.ToString();
            }

            if (OccpiedSpaceText != null)
            {
                OccpiedSpaceText.text = DecoTemplate.NeededSpace.ToString();
            }
		}
	}
