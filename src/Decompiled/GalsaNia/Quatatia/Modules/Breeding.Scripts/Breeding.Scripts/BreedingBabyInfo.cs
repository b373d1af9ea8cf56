/*
 * Previews the offspring of a chosen mother and father: breeding chance, expected level, duration,
 * price and product image. Setting either parent calls Refresh, and the panel stays hidden until
 * both are set. Chance, duration, price and image all come from the mother's template.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingBabyInfo : MonoBehaviour
  {
    private AnimalDataProvider _mother;
    private AnimalDataProvider _father;
    public ProgressBar ProgressBar;
    public ProductImage ProductImage;
    public Text Level;
    public Text BreedingDuration;
    public PriceDisplayConfig Price;

    public AnimalDataProvider Mother
    {
      get
      {
        return this._mother;
      }
      set
      {
        this._mother = value;
        this.Refresh();
      }
    }

    public AnimalDataProvider Father
    {
      get
      {
        return this._father;
      }
      set
      {
        this._father = value;
        this.Refresh();
      }
    }

    /// <summary>
    /// Runs after each parent assignment, so it is hidden while only one parent is known.
    /// </summary>
    private void Refresh()
    {
      if (this._mother == null || this._father == null)
      {
        this.gameObject.SetActive(false);
      }
      else
      {
        this.gameObject.SetActive(true);
        // The bar is scaled to 0–100 so the template's BreedingChance reads as a percentage.
        this.ProgressBar.MaxAmount = 100f;
        this.ProgressBar.CurrentAmount = (float) this.Mother.Template.BreedingChance;
        // Expected level is the floored parent average plus one, capped at the max_animal_level
        // constant. For example, levels 3 and 6 give floor(4.5) + 1 = 5; with a cap of 5, parents
        // at 5 and 5 still give 5.
        this.Level.text = Math.Min(Mathf.FloorToInt((float) ((double) this.Father.Data.Level + (double) this.Mother.Data.Level) / 2f) + 1, (int) Const.Get("max_animal_level")).ToString();
        this.BreedingDuration.text = DateUtils.timeSpanString(this.Mother.Template.BreedingDuration, false);
        this.Price.Price = this.Mother.Template.BreedingPrice;
        // This fetches the construction manager through the global ServiceLocator rather than a
        // registered field.
        IConstructionPlan planForObject = ServiceLocator.Instance.GetService<IConstructionManager>().GetPlanForObject((string) this.Mother.Template.Id);
        this.ProductImage.Product = planForObject.ProductTemplate;
      }
    }
  }
}
