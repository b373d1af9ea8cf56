/*
 * Window for picking a male and a female from the target enclosure and starting a breeding in the
 * slot given by the window action. Init builds two swipe lists from the enclosure's adult animals,
 * clears both selections and subscribes to AnimalRefreshedMessage. Tapping an animal goes through
 * AnimalSelected, which fills the matching selection view, gives every item in that gender's list
 * the chosen id, and then calls RefreshBreeding to update the baby preview and hint text.
 * StartBreeding hands the enclosure, both chosen animals and the slot to IBreedingManager and
 * closes the window. registerServices has to run before AnimalSelected or StartBreeding, since
 * both use _breedingManager.
 */
using System;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding.Messages;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Breeding.Scripts
{
    public class BreedingWindow : BaseWindow<BreedingWindowAction>
    {
        public Text BreedingHint;
        public HintViewModel Hint;
        public BreedingBabyInfo BabyInfo;
        public AnimalBreedingSelectionViewModel SelectedMale;
        public AnimalBreedingSelectionViewModel SelectedFemale;
        public SwipeListConfig MaleListConfig;

        private SwipeListContentProvider<AnimalBreedingSelectionViewModel, AnimalDataProvider>
            _maleListDataProvider;

        public SwipeListConfig FemaleListConfig;

        private SwipeListContentProvider<AnimalBreedingSelectionViewModel, AnimalDataProvider>
            _femaleListDataProvider;

        private IBreedingManager _breedingManager;

        /// <summary>
        /// An animal whose breeding cooldown still has seconds left is not selected. The manager is
        /// asked to refresh its cooldown instead, and the current selection stays as it was.
        /// </summary>
        public void AnimalSelected(AnimalDataProvider animal)
        {
            if (animal.Data.BreedingCooldown != null && animal.Data.BreedingCooldown.GetRemainingSeconds() > 0)
            {
                _breedingManager.RefreshAnimalCooldown(animal);
                return;
            }

            if (animal.Data.Gender == Gender.Female)
            {
                SelectedFemale.Animal = animal;
                // Every item of the female list receives the chosen id. The male branch below does
                // the same for the male list.
                foreach (var male in _femaleListDataProvider.GetComponents())
                {
                    male.SelectedAnimalId = animal.Id;
                }
            }
            else
            {
                SelectedMale.Animal = animal;
                foreach (var female in _maleListDataProvider.GetComponents())
                {
                    female.SelectedAnimalId = animal.Id;
                }
            }

            RefreshBreeding();
        }

        /// <summary>
        /// Both selections are passed as they are, without a check here, and the window closes
        /// right after the request.
        /// </summary>
        public void StartBreeding()
        {
            _breedingManager.StartBreeding(_windowAction.TargetEnclosure, SelectedMale.Animal, SelectedFemale.Animal,
                _windowAction.TargetSlot);
            OnCloseClicked();
        }

        /// <summary>
        /// The baby preview always gets both parents, even when one is null. The hint switches to
        /// the start-breeding text only when both a mother and a father are set.
        /// </summary>
        private void RefreshBreeding()
        {
            BabyInfo.Mother = SelectedFemale.Animal;
            BabyInfo.Father = SelectedMale.Animal;

            if (SelectedFemale.Animal == null || SelectedMale.Animal == null)
            {
                BreedingHint.text = Loca.Get("choose_animal_couple");
                Hint.Config = new HintConfig("breeding_window_choose_animal_hint",
                    Loca.Get("breeding_window_choose_animal_hint"));
                Hint.Refresh();
            }
            else
            {
                BreedingHint.text = Loca.Get("start_breeding_hint");
                Hint.Config = new HintConfig("breeding_window_start_breeding_hint",
                    Loca.Get("breeding_window_start_breeding_hint"));
                Hint.Refresh();
            }
        }

        protected override void registerServices()
        {
            base.registerServices();
            _breedingManager = _serviceLocator.GetService<IBreedingManager>();
        }

        protected override void Init()
        {
            base.Init();

            // The providers are built on the first Init only. Later Init calls reuse them and just
            // reload their data.
            if (_maleListDataProvider == null)
            {
                _maleListDataProvider =
                    new SwipeListContentProvider<AnimalBreedingSelectionViewModel, AnimalDataProvider>(MaleListConfig)
                    {
                        UpdateDelegate = UpdateAnimale,
                        ResetDelegate = ResetAnimal
                    };
            }

            if (_femaleListDataProvider == null)
            {
                _femaleListDataProvider =
                    new SwipeListContentProvider<AnimalBreedingSelectionViewModel, AnimalDataProvider>(FemaleListConfig)
                    {
                        UpdateDelegate = UpdateAnimale,
                        ResetDelegate = ResetAnimal
                    };
            }

            // The lists are filled before the selections are cleared. RefreshBreeding then sees
            // two nulls and shows the choose-couple hint.
            RefreshAnimals();
            SelectedMale.Animal = null;
            SelectedFemale.Animal = null;
            RefreshBreeding();
            AddSubscribtionForCleanup(_bus.Subscribe<AnimalRefreshedMessage>(OnAnimalRefreshed));
        }

        /// <summary>
        /// Both lists draw from the same deferred query over the enclosure's contents. An animal
        /// counts as adult when AdultTime is null or has no seconds left, so young animals appear
        /// in neither list.
        /// </summary>
        private void RefreshAnimals()
        {
            var animals = _windowAction.TargetEnclosure.Owner.GetModule<EnclosureContainerModule>()
                .GetContainedObjectsByModule<AnimalDataProvider>()
                .Select((e) => e.GetModule<AnimalDataProvider>());
            _maleListDataProvider.UpdateData(animals.Where((e) =>
                e.Data.Gender == Gender.Male && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)));
            MaleListConfig.UpdateDataProvider(_maleListDataProvider);


            _femaleListDataProvider.UpdateData(animals.Where((e) =>
                e.Data.Gender == Gender.Female && (e.Data.AdultTime == null || e.Data.AdultTime.GetRemainingSeconds() <= 0)));
            FemaleListConfig.UpdateDataProvider(_femaleListDataProvider);
        }

        /// <summary>
        /// Reloads both lists and then reselects the refreshed animal. If that animal is still
        /// cooling down, AnimalSelected asks for another cooldown refresh instead of selecting it.
        /// </summary>
        private void OnAnimalRefreshed(AnimalRefreshedMessage obj)
        {
            RefreshAnimals();
            AnimalSelected(obj.Animal);
        }

        /// <summary>
        /// Swipe-list callbacks: a row shows the animal bound to it, and a reset row is cleared.
        /// The index argument is not used.
        /// </summary>
        private void UpdateAnimale(AnimalBreedingSelectionViewModel comp, AnimalDataProvider data, int index)
        {
            comp.Animal = data;
        }

        private void ResetAnimal(AnimalBreedingSelectionViewModel comp, int index)
        {
            comp.Animal = null;
        }
    }
}
