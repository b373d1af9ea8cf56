/*
 * Window that lists every breeding slot and shows details for one of them in a BreedingInfo panel.
 * Init builds the swipe list once and subscribes to BreedingSlotsChangedMessage so the list, hint
 * and info refresh on each change. It shows the slot passed in the window action, or else the
 * first slot with a running breeding. Slot clicks and collect presses arrive as messages sent
 * upward by BreedingSlotViewModel.
 */
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using System;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
  public class BreedingSlotsWindow : BaseWindow<BreedingSlotsWindowAction>
  {
    private SwipeListContentProvider<BreedingSlotViewModel, VOBreedingSlot> _slotListDataProvider;
    private IBreedingManager _breedingManager;
    public BreedingInfo BreedingInfo;
    public HintViewModel Hint;
    public SwipeListConfig SlotListConfig;

    protected override void registerServices()
    {
      base.registerServices();
      this._breedingManager = this._serviceLocator.GetService<IBreedingManager>();
    }

    protected override void Init()
    {
      base.Init();
      if (this._slotListDataProvider == null)
      {
        this._slotListDataProvider = new SwipeListContentProvider<BreedingSlotViewModel, VOBreedingSlot>(this.SlotListConfig);
        this._slotListDataProvider.UpdateDelegate = new SwipeListContentProvider<BreedingSlotViewModel, VOBreedingSlot>.UpdateViewModel(this.UpdateBreedingSlot);
        this._slotListDataProvider.ResetDelegate = new SwipeListContentProvider<BreedingSlotViewModel, VOBreedingSlot>.ResetViewModel(this.ResetBreedingSlot);
      }
      this.RefreshSlots();
      this.AddSubscribtionForCleanup(this._bus.Subscribe<BreedingSlotsChangedMessage>((System.Action<BreedingSlotsChangedMessage>) (obj => this.RefreshSlots())));
      // Without a preselected slot, FirstOrDefault may return null when nothing is breeding, which
      // hides the info panel.
      if (this._windowAction != null && this._windowAction.SelectedSlot != null)
        this.BreedingInfo.Slot = this._windowAction.SelectedSlot;
      else
        this.BreedingInfo.Slot = this._breedingManager.BreedingSlots.FirstOrDefault<VOBreedingSlot>((Func<VOBreedingSlot, bool>) (e => e.CurrentBreeding != null));
    }

    /// <summary>
    /// The hint text switches depending on whether any slot is breeding; the info panel is
    /// refreshed along with the list.
    /// </summary>
    private void RefreshSlots()
    {
      this._slotListDataProvider.UpdateData(this._breedingManager.BreedingSlots);
      this.SlotListConfig.UpdateDataProvider(this._slotListDataProvider);
      bool flag = this._breedingManager.BreedingSlots.Any<VOBreedingSlot>((Func<VOBreedingSlot, bool>) (e => e.CurrentBreeding != null));
      this.Hint.Config = new HintConfig("breeding_slots_window_hint", Loca.Get(!flag ? "breeding_slots_window_no_breeding_hint" : "breeding_slots_window_active_breeding_hint"), null, false, HintPriority.Normal, 0.0f);
      this.Hint.Refresh();
      this.BreedingInfo.Refresh();
    }

    private void UpdateBreedingSlot(BreedingSlotViewModel comp, VOBreedingSlot data, int index)
    {
      comp.Slot = data;
    }

    private void ResetBreedingSlot(BreedingSlotViewModel comp, int index)
    {
      comp.Slot = null;
    }

    /// <summary>
    /// Locked slots are unlocked. Idle, clean slots open enclosure selection as an overlay for that
    /// slot. Slots still cleaning get cleaning accelerated. A running breeding only changes the
    /// info panel, which every branch points at the clicked slot.
    /// </summary>
    public void BreedingSlotSelected(VOBreedingSlot slot)
    {
      if (slot.Locked)
        this._breedingManager.UnlockBreedingSlot(slot);
      else if (slot.CurrentBreeding == null && (slot.CleaningTime == null || slot.CleaningTime.GetRemainingSeconds() <= 0L))
      {
        BreedingEnclosureSelectionWindowAction action = new BreedingEnclosureSelectionWindowAction(slot);
        this._bus.Publish<Navigate>(new Navigate(this, typeof (BreedingEnclosureSelectionWindow), NavigateAction.Show, WindowMode.ShowOverlay, action, true, true, true, (string) null, (string) null));
      }
      else if (slot.CurrentBreeding == null && slot.CleaningTime != null)
        this._breedingManager.AccelerateCleaning(slot);
      this.BreedingInfo.Slot = slot;
    }

    public void OnCollectBreeding(VOBreedingSlot slot)
    {
      // The list is refreshed explicitly right after finishing, without waiting for a change
      // message.
      this._breedingManager.FinishBreeding(slot);
      this.RefreshSlots();
    }
  }
}
