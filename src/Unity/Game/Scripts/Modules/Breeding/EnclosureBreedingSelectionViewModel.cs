/*
 * List item for one enclosure in a breeding selection. Assigning Enclosure redraws the icon at
 * once, and a click forwards the enclosure to a parent object. The icon shows the product image of
 * the first animal found in the enclosure, looked up through IConstructionManager. It is drawn
 * with the grayscale material whenever IBreedingManager's validation reports a reason breeding
 * cannot happen. Services come from registerServices, so Enclosure should only be set after they
 * are registered.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class EnclosureBreedingSelectionViewModel : ViewModelBehavior, ITextToolTipProvider
    {
        public Image Icon;

        public Material GrayScaleMat;

        private IBreedingManager _breedingManager;
        private IConstructionManager _constructionManager;

        private EnclosureContainerModule _enclosure;

        public EnclosureContainerModule Enclosure
        {
            get
            {
                return _enclosure;
            }
            set
            {
                _enclosure = value;
                Refresh();
            }
        }

        public string ToolTipText { get; private set; }

        public string ToolTipTitle { get; private set; }

        /// <summary>
        /// Does nothing for an empty item. Otherwise Unity's SendMessageUpwards calls an
        /// EnclosureSelected method on this object or its parents, with the enclosure as argument.
        /// </summary>
        public void OnClick()
        {
            if (Enclosure == null)
            {
                return;
            }

            SendMessageUpwards("EnclosureSelected", Enclosure);
        }

        protected override void registerServices()
        {
            base.registerServices();
            _constructionManager = _serviceLocator.GetService<IConstructionManager>();
            _breedingManager = _serviceLocator.GetService<IBreedingManager>();
        }

        private void Refresh()
        {
            if (Enclosure == null)
            {
                Icon.gameObject.SetActive(false);
            }
            else
            {
                // Only the first contained animal decides the icon. An enclosure with no animals
                // hides it, the same as a null enclosure.
                var animal = Enclosure.GetContainedObjectsByModule<AnimalDataProvider>().FirstOrDefault();
                
                if (animal != null)
                {
                    Icon.gameObject.SetActive(true);
                    var animalProvider = animal.GetModule<AnimalDataProvider>();
                    var plan = _constructionManager.GetPlanForObject(animalProvider.Template.Id);
                    Icon.sprite = plan.ProductTemplate.GetProductImageSprite();
                    var enclosureData = Enclosure.Owner.GetModule<EnclosureDataProvider>();
                    BreedingImpossibleReason reason = _breedingManager.ValidationHelper.IsBreedingPossible(enclosureData);
                    // If GrayScaleMat is not assigned, the icon keeps whatever material it had
                    // before.
                    if (reason != BreedingImpossibleReason.None)
                    {
                        if (GrayScaleMat != null)
                        {
                            Icon.material = GrayScaleMat;
                        }
                    }
                    else
                    {
                        Icon.material = null;
                    }
                }
                else
                {
                    Icon.gameObject.SetActive(false);
                }
            }
        }
    }
}
