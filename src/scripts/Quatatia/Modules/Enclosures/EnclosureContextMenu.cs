/*
 * Fills an enclosure's context menu with its name, icons, popularity, animal and deco figures.
 * Init needs base.Init to have set _entity and OnAwake to have fetched the construction manager.
 * It resolves the display template through the construction plan for the enclosure's template id,
 * then reads the contained objects of the owner's EnclosureContainerModule for each figure.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
    public class EnclosureContextMenu : ContextMenuBase
    {
        public Text Name;
        public Image Icon;

        public Image EnclosureType;
        public Text AnimalType;
        public Text Popularity;
        public Text AnimalCount;
        public Text DecoCount;

        public override bool UseOverlay
        {
            get 
            {
                return false;
            }
        }

        protected override bool FocusCenterCell
        {
            get
            {
                return false;
            }
        }

        protected EnclosureDataProvider _dataProvider;
        private IConstructionManager _constructions;

        protected override void OnAwake()
        {
            base.OnAwake();
            _constructions = ServiceLocator.Instance.GetService<IConstructionManager>();
        }

        public override void Init()
        {
            base.Init();

            _dataProvider = _entity.GetModule<EnclosureDataProvider>();

            // The shown name and icon come from the construction plan's product template, not from
            // the enclosure template itself.
            IProductTemplate template = _constructions.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;

            Name.text = ProductUtils.GetTranslation(template.Id);

            Icon.sprite = template.GetProductImageSprite();
            // The icon key is built from the lowercased enclosure type name.
            EnclosureType.sprite = IconUtils.GetIcon("icon_category_" + _dataProvider.Template.Type.ToString().ToLower());

            UpdatePopularity();
            UpdateAnimalsInfo();
            UpdateDecoInfo();
        }

        /// <summary>
        /// Adds the Popularity of each contained park object that has an IPopularityGranter;
        /// objects without one add nothing.
        /// </summary>
        private void UpdatePopularity()
        {
            EnclosureContainerModule containerModule = _dataProvider.Owner.GetModule<EnclosureContainerModule>();
            var containedEntities = containerModule.GetContainedObjectsByModule<ParkObjectDataProvider>();
            int popularity = 0;
            foreach (GameEntity entityContained in containedEntities)
            {
                IPopularityGranter granter = entityContained.GetModule<IPopularityGranter>();
                if (granter != null)
                {
                    popularity += granter.Popularity;
                }
            }
            this.Popularity.text = popularity.ToString();
        }

        private void UpdateAnimalsInfo()
        {

            EnclosureContainerModule containerModule = _dataProvider.Owner.GetModule<EnclosureContainerModule>();
            var containedEntities = containerModule.GetContainedObjectsByModule<AnimalDataProvider>();


            // Only the first contained animal's template is used for the type name and the limits.
            if (containedEntities.Any())
            {
                AnimalDataProvider nextEntity = containedEntities.First().GetModule<AnimalDataProvider>();
                IProductTemplate template = _constructions.GetPlanForObject(nextEntity.Template.Id).ProductTemplate;
                this.AnimalType.text = ProductUtils.GetTranslation(template.Id);
                // The space figure is the smaller of Space divided by the animal's NeededSpace in
                // whole numbers and MaxMates; e.g. Space 100, NeededSpace 30, MaxMates 5 gives
                // min(3, 5) = 3.
                this.AnimalCount.text = Loca.Get("animal_count_info", "current", containedEntities.Count().ToString(), "space", Math.Min(_dataProvider.Data.Space / nextEntity.Template.NeededSpace, nextEntity.Template.MaxMates).ToString(), "max", nextEntity.Template.MaxMates.ToString());
            }
            else
            {
                this.AnimalType.text = Loca.Get("no_animal_in_enclosure");
                this.AnimalCount.text = "0";
            }


        }

        /// <summary>
        /// Shows the summed NeededSpace of the contained deco items against the enclosure's
        /// DecoSpace, e.g. "6/10".
        /// </summary>
        private void UpdateDecoInfo()
        {
            EnclosureContainerModule containerModule = _dataProvider.Owner.GetModule<EnclosureContainerModule>();
            var containedEntities = containerModule.GetContainedObjectsByModule<EnclosureDecoDataProvider>();
            int usedSpace = 0;
            foreach (GameEntity entityContained in containedEntities)
            {
                usedSpace += entityContained.GetModule<EnclosureDecoDataProvider>().Template.NeededSpace;
            }
            DecoCount.text = usedSpace + "/" + _dataProvider.DecoSpace;
        }

    }
}
