/*
 * Shows a popup for a selected animal, with its type name, level, icon, gender icon and
 * popularity, plus live countdowns. Init reads the animal's data provider, its enclosure and its
 * construction plan, and fills in the static fields once. It then starts UpdateTime through
 * Unity's InvokeRepeating, so growth and enclosure need timers refresh every second. DeInit
 * cancels that repetition.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Commands;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Popularity;
using GalsaNia.Core.Service;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Animals.Input
{
    /// <summary>
    /// Context menu for animals
    /// </summary>
    public class AnimalContextMenu : ContextMenuBase
    {
        public Text AnimalTypeName;
        public Text Name;
        public Text Level;
        public Image Icon;
        public Image GenderIcon;

        public GameObject BabyInfoRoot;
        public Text AdultTime;

        public Text Popularity;

        public Text FoodTime;
        public Text PlayTime;
        public Text CareTime;

        /// <summary>
        /// This field and _enclosure are set in Init and read by UpdateTime on every tick, so Init
        /// must run before the first tick.
        /// </summary>
        protected AnimalDataProvider _dataProvider;
        private EnclosureDataProvider _enclosure;

        public override void Init()
        {
            base.Init();

            _dataProvider = _entity.GetModule<AnimalDataProvider>();
            _dataProvider.PlaySound();
            // Requires the animal to have an enclosure entity with an EnclosureDataProvider.
            // UpdateTime reads its timers without a null check.
            _enclosure = _dataProvider.EnclosureEntity.GetModule<EnclosureDataProvider>();

            IConstructionManager conMana = ServiceLocator.Instance.GetService<IConstructionManager>();
            // The displayed product comes from the construction plan for the animal template's id,
            // not from the entity itself.
            IProductTemplate product = conMana.GetPlanForObject(_dataProvider.Template.Id).ProductTemplate;

            AnimalTypeName.text = ProductUtils.GetTranslation(product.Id);
            Name.text = string.Empty;

            Level.text = _dataProvider.Data.Level.ToString();
            
            Icon.sprite = ProductUtils.GetProductImageSprite(product);
            
            Popularity.text = _dataProvider.Owner.GetModule<IPopularityGranter>().Popularity.ToString();

            GenderIcon.sprite = IconUtils.GetIcon(_dataProvider.Data.Gender.GetBrownIcon());

            // The method is looked up by its name string, with no delay and then every second.
            // Renaming UpdateTime stops the refresh without any compile error.
            InvokeRepeating("UpdateTime", 0f, 1f);
        }

        protected override void DeInit()
        {
            base.DeInit();
            // Without this the repeating UpdateTime would keep running after the menu closes.
            CancelInvoke();
        }

        private void UpdateTime()
        {
            // The baby section is visible only while AdultTime exists and still has seconds left.
            // A null AdultTime, which GrowAnimalCommand sets, hides it.
            if (_dataProvider.Data.AdultTime != null && _dataProvider.Data.AdultTime.GetRemainingSeconds() > 0)
            {
                AdultTime.text = DateUtils.timeSpanString(_dataProvider.Data.AdultTime.GetRemainingSeconds());
                BabyInfoRoot.gameObject.SetActive(true);
            }
            else
            {
                BabyInfoRoot.gameObject.SetActive(false);
            }

            // When the food or play timer is null, the text keeps its previous value. A null care
            // timer instead shows "-".
            if (_enclosure.Data.FoodTime != null)
            {
                FoodTime.text = DateUtils.timeSpanString(_enclosure.Data.FoodTime.GetRemainingSeconds());
            }
            if (_enclosure.Data.PlayTime != null)
            {
                PlayTime.text = DateUtils.timeSpanString(_enclosure.Data.PlayTime.GetRemainingSeconds());
            }
            if (_enclosure.Data.CareTime != null)
            {
                CareTime.text = DateUtils.timeSpanString(_enclosure.Data.CareTime.GetRemainingSeconds());
            }
            else
            {
                CareTime.text = "-";
            }
        }
    }
}
