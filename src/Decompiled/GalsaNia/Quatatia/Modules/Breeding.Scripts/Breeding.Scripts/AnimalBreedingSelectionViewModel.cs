/*
 * Shows one animal as a selectable, draggable entry in the breeding picker. Assigning Animal
 * triggers Refresh, which hides the entry for null or fills level, popularity, product image and
 * gender icons. Refresh reads _constructionManager, so registerServices must run before the first
 * assignment. A one-second timer keeps the breeding-cooldown text current and stops itself once
 * the cooldown reaches zero. Clicks are passed up the hierarchy as an "AnimalSelected" message
 * carrying the animal. Dragging hands the animal over as the drag source.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.DragDrop;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class AnimalBreedingSelectionViewModel : ViewModelBehavior, IDragObjectDataProvider
  {
    private AnimalDataProvider _animal;
    private IConstructionManager _constructionManager;
    public Text Level;
    public ProductImage ProductImage;
    public Text Popularity;
    public Text BreedingCooldown;
    public Image IconMale;
    public Image IconFemale;
    public Image Highlight;
    public Text Name;

    public AnimalBreedingSelectionViewModel()
    {
    }

    /// <summary>
    /// Every assignment, including null, runs Refresh, so the view always matches the current
    /// value.
    /// </summary>
    public AnimalDataProvider Animal
    {
      get
      {
        return this._animal;
      }
      set
      {
        this._animal = value;
        this.Refresh();
      }
    }

    public Sprite Sprite
    {
      get
      {
        return this.ProductImage.Image.sprite;
      }
    }

    /// <summary>
    /// The animal itself is what drop targets receive, so a drop handler for AnimalDataProvider can
    /// accept it.
    /// </summary>
    public object DragSource
    {
      get
      {
        return this.Animal;
      }
    }

    public Transform DragObjectPosition
    {
      get
      {
        return this.transform;
      }
    }

    public DragDropControle DragControle
    {
      get
      {
        return null;
      }
    }

    public DragCursorType DragCursorType
    {
      get
      {
        return DragCursorType.Default;
      }
    }

    /// <summary>
    /// Empty entries (no animal) cannot be dragged.
    /// </summary>
    public bool MayDrag
    {
      get
      {
        return this.Animal != null;
      }
    }

    /// <summary>
    /// Write-only: the highlight turns on only when this entry holds an animal whose Id equals the
    /// given value, so passing null or an unknown id clears it.
    /// </summary>
    public string SelectedAnimalId
    {
      set
      {
        this.Highlight.enabled = this.Animal != null && this.Animal.Id == value;
      }
    }

    protected override void registerServices()
    {
      base.registerServices();
      this._constructionManager = this._serviceLocator.GetService<IConstructionManager>();
    }

    /// <summary>
    /// Null hides the whole GameObject instead of clearing each field.
    /// </summary>
    private void Refresh()
    {
      if (this.Animal == null)
      {
        this.gameObject.SetActive(false);
      }
      else
      {
        this.gameObject.SetActive(true);
        this.Level.text = this.Animal.Data.Level.ToString();
        // The name label is always blanked, whatever the animal.
        this.Name.text = string.Empty;
        this.Popularity.text = this.Animal.Template.Popularity.ToString();
        // The timer only starts while cooldown time remains. Calling OnTimerTick straight away
        // fills the text now instead of after the first one-second tick.
        if (this.Animal.Data.BreedingCooldown != null && this.Animal.Data.BreedingCooldown.GetRemainingSeconds() > 0L)
        {
          this.StartTimer(1f);
          this.OnTimerTick();
        }
        else if (this.BreedingCooldown != null)
          this.BreedingCooldown.text = string.Empty;
        // The product picture comes from the construction plan keyed by the animal template id.
        IConstructionPlan planForObject = this._constructionManager.GetPlanForObject((string) this.Animal.Template.Id);
        this.ProductImage.Product = planForObject.ProductTemplate;
        this.IconMale.gameObject.SetActive(this.Animal.Data.Gender == Gender.Male);
        this.IconFemale.gameObject.SetActive(this.Animal.Data.Gender == Gender.Female);
      }
    }

    /// <summary>
    /// SendMessageUpwards calls an "AnimalSelected" method on components of this object and its
    /// parents, passing the animal (possibly null).
    /// </summary>
    public void OnClick()
    {
      this.SendMessageUpwards("AnimalSelected", this.Animal);
    }

    /// <summary>
    /// Each tick reformats the remaining cooldown. When it reaches zero the timer stops, leaving
    /// the last text shown.
    /// </summary>
    protected override void OnTimerTick()
    {
      base.OnTimerTick();
      if (this.Animal.Data.BreedingCooldown != null && this.Animal.Data.BreedingCooldown.GetRemainingSeconds() > 0L)
        this.BreedingCooldown.text = GalsaNia.Quatatia.Helper.DateUtils.timeSpanString(this.Animal.Data.BreedingCooldown.GetRemainingSeconds(), false);
      else
        this.StopTimer();
    }
  }
}
