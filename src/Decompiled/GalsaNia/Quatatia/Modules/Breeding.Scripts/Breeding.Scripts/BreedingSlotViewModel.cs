/*
 * Draws one breeding slot in one of four states: breeding, empty, cleaning or locked. Assigning
 * Slot runs Refresh, which stops any timer and re-evaluates every state panel; the breeding and
 * cleaning panels restart a one-second timer when needed. OnTimerTick then updates the cleaning
 * countdown, the breeding progress and the collect button. When cleaning ends, a tick calls
 * Refresh again so the slot switches to empty. Clicks and collect presses are sent up the
 * hierarchy as "BreedingSlotSelected" and "OnCollectBreeding" messages.
 */
using GalsaNia.Scripts.UI;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using GalsaNia.Quatatia.Helper;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingSlotViewModel : ViewModelBehavior
  {
    private VOBreedingSlot _slot;
    private IInstanceManager _instanceManager;
    /// <summary>
    /// Cached by RefreshBreedingState and read on each tick for the breeding duration.
    /// </summary>
    private VOAnimalTemplate _animalTemplate;
    private IBreedingManager _breedingManager;
    private IUserLevelProvider _userLevel;
    private IConstructionManager _constructions;
    public GameObject BreedingState;
    public GameObject EmptyState;
    public GameObject CleaningState;
    public Button LockedState;
    public Text CleaningTime;
    public ProgressBar BreedingProgress;
    public Text BreedingChance;
    public LevelLockComponent Lock;
    public Image AnimalImage;
    public Button CollectBreeding;

    public VOBreedingSlot Slot
    {
      get
      {
        return this._slot;
      }
      set
      {
        this._slot = value;
        this.Refresh();
      }
    }

    /// <summary>
    /// SendMessageUpwards reaches a "BreedingSlotSelected" method on a parent, such as the slots
    /// window.
    /// </summary>
    public void OnClick()
    {
      this.SendMessageUpwards("BreedingSlotSelected", this.Slot);
    }

    public void OnCollect()
    {
      this.SendMessageUpwards("OnCollectBreeding", this.Slot);
    }

    protected override void registerServices()
    {
      base.registerServices();
      this._instanceManager = this._serviceLocator.GetService<IInstanceManager>();
      this._breedingManager = this._serviceLocator.GetService<IBreedingManager>();
      this._userLevel = this._serviceLocator.GetService<IUserLevelProvider>();
      this._constructions = this._serviceLocator.GetService<IConstructionManager>();
    }

    /// <summary>
    /// StopTimer comes first so a slot that changed state does not keep ticking. The state methods
    /// may restart it, and the final OnTimerTick fills the texts at once.
    /// </summary>
    private void Refresh()
    {
      this.StopTimer();
      if (this.Slot == null)
      {
        this.gameObject.SetActive(false);
      }
      else
      {
        this.gameObject.SetActive(true);
        // This must run before OnTimerTick, which reads _animalTemplate while a breeding is
        // running.
        this.RefreshBreedingState();
        this.RefreshEmptyState();
        this.RefreshCleaningState();
        this.RefreshLockedState();
        this.OnTimerTick();
      }
    }

    private void RefreshBreedingState()
    {
      bool breeding = this.Slot.CurrentBreeding != null;
      this.BreedingState.SetActive(breeding);
      if (!breeding)
        return;
      // Finds the male parent among park animal entities by MaleId to get its template. First
      // throws if no animal has that id, so the male must still exist.
      this._animalTemplate = this._instanceManager.Main.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS).First<GalsaNia.Core.Game.Entities.GameEntity>((System.Func<GalsaNia.Core.Game.Entities.GameEntity, bool>) (e => e.GetModule<AnimalDataProvider>().Id == (string) this.Slot.CurrentBreeding.MaleId)).GetModule<AnimalDataProvider>().Template;
      this.AnimalImage.sprite = ProductUtils.GetProductImageSprite(this._constructions.GetPlanForObject((string) this._animalTemplate.Id).ProductTemplate);
      // The progress bar spans the whole breeding duration in seconds.
      this.BreedingProgress.MaxAmount = this._animalTemplate.BreedingDuration;
      this.BreedingChance.text = this._breedingManager.GetBreedingChance(this.Slot.CurrentBreeding).ToString() + "%";
      this.StartTimer(1f);
    }

    private void RefreshEmptyState()
    {
      // Empty means unlocked, not breeding, and with no cleaning time or cleaning already over.
      bool flag = !this.Slot.Locked && this.Slot.CurrentBreeding == null && (this.Slot.CleaningTime == null || this.Slot.CleaningTime.GetRemainingSeconds() <= 0L);
      this.EmptyState.SetActive(flag);
    }

    private void RefreshCleaningState()
    {
      bool cleaning = this.Slot.CleaningTime != null && this.Slot.CleaningTime.GetRemainingSeconds() > 0L;
      this.CleaningState.SetActive(cleaning);
      if (!cleaning)
        return;
      this.StartTimer(1f);
    }

    /// <summary>
    /// The level-lock display is computed even for unlocked slots. It is Unlocked at or above
    /// MinLevel, Unlockable within breeding_slot_unlock_level_range below it, and Locked otherwise.
    /// With MinLevel 10 and a range of 3, level 8 is Unlockable and level 6 is Locked.
    /// </summary>
    private void RefreshLockedState()
    {
      bool flag = this.Slot.Locked;
      this.LockedState.gameObject.SetActive(flag);
      VOBreedingSlotTemplate template = this._breedingManager.GetTemplate(this.Slot.TemplateId);
      LevelLockState state = LevelLockState.Locked;
      if (this._userLevel.Level.Level >= template.MinLevel)
        state = LevelLockState.Unlocked;
      else if (this._userLevel.Level.Level >= template.MinLevel - Const.Get("breeding_slot_unlock_level_range"))
        state = LevelLockState.Unlockable;
      this.Lock.Refresh(template.MinLevel, state, this._breedingManager.GetSlotPrice(this.Slot));
      // Only a Locked state disables the button, so Unlockable slots can still be clicked to buy.
      this.LockedState.interactable = state != LevelLockState.Locked;
    }

    protected override void OnTimerTick()
    {
      base.OnTimerTick();
      // Checking activeSelf prevents Refresh from repeating after cleaning has ended. Once the
      // countdown reaches zero, Refresh moves the slot to its new state.
      if (this.Slot.CleaningTime != null && this.CleaningState.activeSelf)
      {
        if (this.Slot.CleaningTime.GetRemainingSeconds() > 0L)
          this.CleaningTime.text = DateUtils.timeSpanString(this.Slot.CleaningTime.GetRemainingSeconds(), false);
        else
          this.Refresh();
      }
      if (this.Slot.CurrentBreeding == null)
        return;
      // Progress equals elapsed time. With a duration of 3600 and 600 seconds left, the bar shows
      // 3000 of 3600.
      this.BreedingProgress.CurrentAmount = (float) this._animalTemplate.BreedingDuration - (float) this.Slot.CurrentBreeding.BreedingTime.GetRemainingSeconds();
      this.BreedingProgress.FillText.text = DateUtils.timeSpanString(this.Slot.CurrentBreeding.BreedingTime.GetRemainingSeconds(), false);
      if (!(this.CollectBreeding != null))
        return;
      // The collect button appears only after the breeding time has run out.
      this.CollectBreeding.gameObject.SetActive(this.Slot.CurrentBreeding.BreedingTime.GetRemainingSeconds() <= 0L);
    }
  }
}
