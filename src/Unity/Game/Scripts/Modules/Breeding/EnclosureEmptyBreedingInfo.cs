/*
 * Panel for an enclosure that has no breeding running. Setting Enclosure refreshes it, and the
 * panel is hidden when the enclosure is null or any breeding slot is already breeding from it.
 * When validation finds no obstacle, the panel shows the breeding chance, duration and price of
 * the first contained animal. Its button is enabled only if there is a free slot plus an adult
 * female and an adult male. Otherwise it shows the reason text with a button that runs that
 * reason's action. Refresh stores _targetSlot and _reason, and the two click handlers read them
 * later.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class EnclosureEmptyBreedingInfo : ViewModelBehavior
    {
        [Header("Breeding infos")]
        public GameObject BreedingInfoRoot;

        public ProgressBar Chance;

        public Text Duration;

        public Button BreedingButton;

        public PriceDisplayConfig BreedingPrice;

        [Header("Breeding impossible infos")]
        public GameObject BreedingImpossibleRoot;
        public Text ImpossibleHint;
        public Button ImpossibleButton;
        public Text ImpossibleButtonText;
        private EnclosureDataProvider _enclosure;
        private IBreedingManager _breedingManager;
        /// <summary>
        /// First free slot found by the last ShowBreedingInfos call. It is not reset on the
        /// impossible path, so it keeps that earlier value.
        /// </summary>
        private VOBreedingSlot _targetSlot;
        /// <summary>
        /// Validation result of the last Refresh, read by OnBreedingImpossibleClicked.
        /// </summary>
        private BreedingImpossibleReason _reason;

        public EnclosureDataProvider Enclosure
        {
            get { return _enclosure; }
            set
            {
                _enclosure = value;
                Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _breedingManager = _serviceLocator.GetService<IBreedingManager>();
        }

        /// <summary>
        /// With a free slot, the breeding window opens for this enclosure and slot. Without one,
        /// the slots overview opens instead.
        /// </summary>
        public void StartBreeding()
        {
            if (_targetSlot != null)
            {
                _breedingManager.ShowBreedingWindow(Enclosure, _targetSlot);
            }
            else
            {
                _breedingManager.ShowBreedingSlotsWindow(null);
            }
        }

        public void OnBreedingImpossibleClicked()
        {
            _breedingManager.ValidationHelper.ExecuteReasonAction(_reason);
        }

        private void Refresh()
        {
            // The Enclosure setter can run before registerServices, so the manager is fetched here
            // from the global locator if it is still missing.
            if (_breedingManager == null)
            {
                _breedingManager = ServiceLocator.Instance.GetService<IBreedingManager>();
            }

            IEnumerable<VOBreedingSlot> slots = _breedingManager.BreedingSlots;
            if (Enclosure == null || slots.Any((e) =>
                    e.CurrentBreeding != null && e.CurrentBreeding.EnclosureId == Enclosure.Id))
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

            // The reason is computed even when the panel was just hidden, so its child views are
            // still brought up to date.
            _reason = _breedingManager.ValidationHelper.IsBreedingPossible(Enclosure);

            if (_reason == BreedingImpossibleReason.None)
            {
                ShowBreedingInfos(slots);
            }
            else
            {
                ShowBreedingImpossibleInfos();
            }
        }

        private void ShowBreedingInfos(IEnumerable<VOBreedingSlot> slots)
        {
            BreedingInfoRoot.SetActive(true);
            BreedingImpossibleRoot.SetActive(false);
            EnclosureContainerModule container = _enclosure.Owner.GetModule<EnclosureContainerModule>();

            IEnumerable<AnimalDataProvider> animalModules =
                container.GetContainedObjectsByModule<AnimalDataProvider>().Select((e) => e.GetModule<AnimalDataProvider>());
            // A slot is free when nothing is breeding in it, it is unlocked and any cleaning time
            // has run out.
            _targetSlot = slots.FirstOrDefault((e) => e.CurrentBreeding == null && !e.Locked && (e.CleaningTime == null ||
                                                                                                e.CleaningTime
                                                                                                    .GetRemainingSeconds() <=
                                                                                                0));
            if (_targetSlot != null)
            {
                // Adult means AdultTime is null or elapsed, the same test the breeding window uses
                // to fill its lists.
                if (animalModules.Any((e) => e.Data.Gender == Gender.Female && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)))
                {
                    if (animalModules.Any((e) => e.Data.Gender == Gender.Male && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)))
                    {
                        BreedingButton.enabled = true;
                    }
                    else
                    {
                        BreedingButton.enabled = false;
                    }
                }
                else
                {
                    BreedingButton.enabled = false;
                }
            }
            else
            {
                BreedingButton.enabled = false;
            }

            // These values come from the first animal's template, whatever its gender or age. With
            // no animals, the chance is 0, the price is null and the duration is empty. For
            // example, a BreedingChance of 35 shows as "35%" on a bar out of 100.
            AnimalDataProvider animal = animalModules.FirstOrDefault();

            Chance.MaxAmount = 100;
            Chance.CurrentAmount = animal == null ? 0 : animal.Template.BreedingChance;
            Chance.ShowCustomText = true;
            Chance.CustomText = Chance.CurrentAmount + "%";

            BreedingPrice.Price = animal == null ? null : animal.Template.BreedingPrice;
            Duration.text = animal == null ? string.Empty : DateUtils.timeSpanString(animal.Template.BreedingDuration);
        }

        private void ShowBreedingImpossibleInfos()
        {
            BreedingInfoRoot.SetActive(false);
            BreedingImpossibleRoot.SetActive(true);
            ImpossibleHint.text = _breedingManager.ValidationHelper.GetImpossibleReasonText(_reason, Enclosure);
            ImpossibleButtonText.text = Loca.Get("alert_button_ok");
        }
    }
}
