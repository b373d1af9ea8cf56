/*
 * Details panel for the breeding running in one slot: success chance, remaining time, fodder
 * buttons and finish button. Assigning Slot or receiving a BreedingSlotsChangedMessage runs
 * Refresh, which hides the panel when there is no slot or no running breeding. Otherwise it fills
 * the chance texts and starts a one-second timer. Each tick updates the countdown and which
 * buttons can be pressed. Button handlers forward the slot to the breeding manager.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingInfo : ViewModelBehavior
  {
    private VOBreedingSlot _slot;
    private IBreedingManager _breedingManager;
    private IInstanceManager _instanceManager;
    public ProgressBar ChanceProgress;
    public Text RemainingTime;
    public Text DescriptionText;
    public Button FinishButton;
    public Button DefaultFodderButton;
    public Button PremiumFodderButton;
    public Text DefaultFodderText;
    public Text PremiumFodderText;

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

    public void UseDefaultFodder()
    {
      this._breedingManager.UseDefaultFodder(this.Slot);
    }

    public void UsePremiumFodder()
    {
      this._breedingManager.UsePremiumFodder(this.Slot);
    }

    /// <summary>
    /// Does nothing once the breeding time has already elapsed.
    /// </summary>
    public void AccelerateBreeding()
    {
      if (this.Slot.CurrentBreeding.BreedingTime.GetRemainingSeconds() <= 0L)
        return;
      this._breedingManager.AccelerateBreeding(this.Slot);
    }

    protected override void registerServices()
    {
      base.registerServices();
      this._breedingManager = this._serviceLocator.GetService<IBreedingManager>();
      this._instanceManager = this._serviceLocator.GetService<IInstanceManager>();
    }

    /// <summary>
    /// The subscription is registered for cleanup, so it ends with this view's lifetime.
    /// </summary>
    protected override void Init()
    {
      base.Init();
      this.AddSubscribtionForCleanup(this._bus.Subscribe<BreedingSlotsChangedMessage>(new System.Action<BreedingSlotsChangedMessage>(this.OnSlotsChanged)));
    }

    private void OnSlotsChanged(BreedingSlotsChangedMessage obj)
    {
      this.Refresh();
    }

    /// <summary>
    /// Public so the owning window can force an update after it changes slots.
    /// </summary>
    public void Refresh()
    {
      if (this.Slot == null || this.Slot.CurrentBreeding == null)
      {
        this.gameObject.SetActive(false);
      }
      else
      {
        this.gameObject.SetActive(true);
        // Shows the current chance, which the manager computes from the running breeding.
        int breedingChance = this._breedingManager.GetBreedingChance(this.Slot.CurrentBreeding);
        this.ChanceProgress.ShowCustomText = true;
        this.ChanceProgress.CustomText = Loca.Get("breeding_chance_progress", "chance", breedingChance.ToString());
        this.ChanceProgress.MaxAmount = 100f;
        this.ChanceProgress.CurrentAmount = (float) breedingChance;
        // Fodder labels show the bonus over the base chance: factor times base minus base. With a
        // factor of 1.5 and a base chance of 40, the label shows 20.
        int chance = this._breedingManager.GetBaseBreedingChance(this.Slot.CurrentBreeding);
        this.DefaultFodderText.text = Loca.Get("btn_default_fodder", "factor", (Const.Get("breeding_default_fodder_factor") * (float) chance - (float) chance).ToString());
        this.PremiumFodderText.text = Loca.Get("btn_premium_fodder", "factor", (Const.Get("breeding_premium_fodder_factor") * (float) chance - (float) chance).ToString());
        this.StartTimer(1f);
      }
    }

    /// <summary>
    /// Runs every second after Refresh, and assumes the slot still has a current breeding.
    /// </summary>
    protected override void OnTimerTick()
    {
      base.OnTimerTick();
      long remainingSeconds = this.Slot.CurrentBreeding.BreedingTime.GetRemainingSeconds();
      // The countdown label goes blank once time is up.
      this.RemainingTime.text = remainingSeconds <= 0L ? string.Empty : GalsaNia.Quatatia.Helper.DateUtils.timeSpanString(remainingSeconds, false);
      int breedingChance = this._breedingManager.GetBreedingChance(this.Slot.CurrentBreeding);
      // Default fodder can be used once per breeding; premium fodder has no such flag. Both need a
      // chance below 100 and time remaining.
      this.DefaultFodderButton.interactable = breedingChance < 100 && !this.Slot.CurrentBreeding.DefaultFodderUsed && remainingSeconds > 0L;
      this.PremiumFodderButton.interactable = breedingChance < 100 && remainingSeconds > 0L;
      // The finish button is only shown while time remains, since finishing early only makes sense
      // then.
      if (this.FinishButton != null)
        this.FinishButton.gameObject.SetActive(remainingSeconds > 0L);
      if (!(this.DescriptionText != null))
        return;
      this.DescriptionText.text = remainingSeconds <= 0L ? Loca.Get("breeding_finished_text") : Loca.Get("breeding_running_text");
    }
  }
}
