/*
 * Lets the player choose an enclosure to breed in for a target slot. Init collects every enclosure
 * that holds at least one animal and is not already used by a running breeding in any slot. It
 * then feeds these to a swipe list, optionally narrowed by an enclosure-type filter. The filter
 * buttons and reset rebuild the list from that cached set. Choosing an enclosure asks the breeding
 * manager to open the breeding window for it and the slot carried by the window action.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingEnclosureSelectionWindow :
    BaseWindow<BreedingEnclosureSelectionWindowAction>
  {
    public SwipeListConfig EnclosureListConfig;
    public HintViewModel Hint;
    private SwipeListContentProvider<EnclosureBreedingSelectionViewModel, EnclosureContainerModule> _enclosureListContentProvider;
    private IInstanceManager _instanceManager;
    private IBreedingManager _breedingManager;
    /// <summary>
    /// Filled in Init. The filter methods only narrow this list and never rescan the park, so
    /// enclosures change only when Init runs again.
    /// </summary>
    private List<EnclosureContainerModule> _validEnclosures;
    /// <summary>
    /// Null means no filter: every valid enclosure is listed.
    /// </summary>
    private EnclosureType? _filteredEnclosureType;

    /// <summary>
    /// Hands the enclosure's data module and the slot from the window action to the breeding
    /// manager, which opens the breeding view.
    /// </summary>
    public void EnclosureSelected(EnclosureContainerModule enclosure)
    {
      this._breedingManager.ShowBreedingWindow(enclosure.Owner.GetModule<EnclosureDataProvider>(), this._windowAction.TargetSlot);
    }

    public void ResetFilter()
    {
      this._filteredEnclosureType = new EnclosureType?();
      this.RefreshFilter();
    }

    public void OnFilterClicked(EnclosureTypeFilter enclosureType)
    {
      this._filteredEnclosureType = new EnclosureType?(enclosureType.EnclosureType);
      this.RefreshFilter();
    }

    protected override void registerServices()
    {
      base.registerServices();
      this._instanceManager = this._serviceLocator.GetService<IInstanceManager>();
      this._breedingManager = this._serviceLocator.GetService<IBreedingManager>();
    }

    protected override void LateInit()
    {
      base.LateInit();
      this.Hint.Config = new HintConfig("breeding_enclosure_selection_window_hint", Loca.Get("breeding_enclosure_selection_window_hint"), null, false, HintPriority.Normal, 0.0f);
      this.Hint.Refresh();
    }

    /// <summary>
    /// The list is rebuilt on each Init, but the content provider and its delegates are created
    /// only the first time and then reused.
    /// </summary>
    protected override void Init()
    {
      base.Init();
      this._validEnclosures = new List<EnclosureContainerModule>();
      foreach (GalsaNia.Core.Game.Entities.GameEntity enclosure in this._instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES))
      {
        EnclosureContainerModule module = enclosure.GetModule<EnclosureContainerModule>();
        IEnumerable<AnimalDataProvider> animalDataProviders = module.GetContainedObjectsByModule<AnimalDataProvider>().Select<GalsaNia.Core.Game.Entities.GameEntity, AnimalDataProvider>((Func<GalsaNia.Core.Game.Entities.GameEntity, AnimalDataProvider>) (e => e.GetModule<AnimalDataProvider>()));
        // An enclosure is skipped if any slot's current breeding refers to its Id, or if it
        // contains no animal entities.
        if (!this._breedingManager.BreedingSlots.Any<VOBreedingSlot>((Func<VOBreedingSlot, bool>) (e =>
        {
          if (e.CurrentBreeding == null)
            return false;
          return e.CurrentBreeding.EnclosureId == enclosure.GetModule<EnclosureDataProvider>().Id;
        })) && module.GetContainedObjectsByModule<AnimalDataProvider>().Any<GalsaNia.Core.Game.Entities.GameEntity>())
          this._validEnclosures.Add(module);
      }
      if (this._enclosureListContentProvider == null)
      {
        this._enclosureListContentProvider = new SwipeListContentProvider<EnclosureBreedingSelectionViewModel, EnclosureContainerModule>(this.EnclosureListConfig);
        this._enclosureListContentProvider.UpdateDelegate = new SwipeListContentProvider<EnclosureBreedingSelectionViewModel, EnclosureContainerModule>.UpdateViewModel(this.UpdateEnclosure);
        this._enclosureListContentProvider.ResetDelegate = new SwipeListContentProvider<EnclosureBreedingSelectionViewModel, EnclosureContainerModule>.ResetViewModel(this.ResetEnclosure);
      }
      // Applies whatever filter is currently stored, so a filter chosen earlier stays in effect
      // when Init runs again.
      this.RefreshFilter();
    }

    private void RefreshFilter()
    {
      if (this._filteredEnclosureType.HasValue)
      {
        // Keeps only enclosures whose template type matches the filter, and checks again that each
        // still contains an animal.
        this._enclosureListContentProvider.UpdateData(this._validEnclosures.Where<EnclosureContainerModule>((Func<EnclosureContainerModule, bool>) (e => e.Owner.GetModule<EnclosureDataProvider>().Template.Type == this._filteredEnclosureType.Value && e.GetContainedObjectsByModule<AnimalDataProvider>().Any<GalsaNia.Core.Game.Entities.GameEntity>())));
        this.EnclosureListConfig.UpdateDataProvider(this._enclosureListContentProvider);
      }
      else
      {
        this._enclosureListContentProvider.UpdateData(this._validEnclosures);
        this.EnclosureListConfig.UpdateDataProvider(this._enclosureListContentProvider);
      }
    }

    private void UpdateEnclosure(EnclosureBreedingSelectionViewModel comp, EnclosureContainerModule data, int index)
    {
      comp.Enclosure = data;
    }

    /// <summary>
    /// Clears the view model when the swipe list recycles it, so it holds no stale enclosure.
    /// </summary>
    private void ResetEnclosure(EnclosureBreedingSelectionViewModel comp, int index)
    {
      comp.Enclosure = null;
    }
  }
}
