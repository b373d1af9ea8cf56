/*
 * Statistic-driven task condition that counts successful breedings, either of all animals or of
 * the one animal named by AnimalId. StatisticField picks the counter: an empty AnimalId reads
 * animals_bred, and zebra reads zebra_bred, the same per-animal keys AnimalVarietyBredCondition
 * counts. The task text and icons branch the same way, using the animal's construction plan for
 * its name and image.
 */
using System.ComponentModel;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
    [System.Serializable]
    [Description("Can be used to check how many times a breeding has been succesfull.")]
    public class AnimalsBredCondition : StatisticChangedCondition
    {
        /// <summary>
        /// Null or empty means any animal. Otherwise the value is also the object id passed to
        /// GetPlanForObject.
        /// </summary>
        [Description("Optional: A specific animal that should be bred")]
        [JsonProperty("animal_id")]
        [ExcelField("Tiere", "identifier", true)]
        [TypeConverter(typeof(ExcelFieldConverter))]
        public string AnimalId { get; set; }

        /// <summary>
        /// Cached plan, not serialized, resolved on first use.
        /// </summary>
        [System.NonSerialized]
        private IConstructionPlan _plan;

        protected override string StatisticField
        {
            get
            {
                if (string.IsNullOrEmpty(AnimalId))
                {
                    return "animals_bred";
                }

                return AnimalId + "_bred";
            }
        }

        /// <summary>
        /// Only reached when AnimalId is set. The lookup through IConstructionManager happens once,
        /// and later calls reuse the cached plan.
        /// </summary>
        private IConstructionPlan GetPlan()
        {
            if (_plan == null)
            {
                _plan = ServiceLocator.Instance.GetService<IConstructionManager>().GetPlanForObject(AnimalId);
            }

            return _plan;
        }

        public override string GetTaskText()
        {
            if (string.IsNullOrEmpty(AnimalId))
            {
                return Loca.Get("task_animals_breeded_text", "amount", Target + string.Empty);
            }
            
            return Loca.Get("task_animal_breeded_text", "animal", ProductUtils.GetTranslation(GetPlan().ProductTemplate.Id), "amount", Target + string.Empty);
        }

        public override Sprite GetIcon()
        {
            if (string.IsNullOrEmpty(AnimalId))
            {
                return IconUtils.GetIcon("icon_achievement_breeding_expert");
            }
            
            return GetPlan().ProductTemplate.GetProductImageSprite();
        }

        public override string GetTooltip()
        {
            return string.Empty;
        }

        public override void OnClick()
        {
            ServiceLocator.Instance.GetService<IBreedingManager>().ShowBreedingSlotsWindow(null);
        }

        /// <summary>
        /// The extra breeding icon appears only for a task about a specific animal.
        /// </summary>
        public override Sprite GetAdditionalIcon()
        {
            if (!string.IsNullOrEmpty(AnimalId))
            {
                return IconUtils.GetIcon("icon_breeding_orange");
            }

            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }
    }
}
