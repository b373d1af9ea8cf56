/*
 * Animals page of the enclosure window. Init takes a snapshot of the enclosure's animal providers.
 * Show fills the name label, the popularity total, a swipe list and the breeding info. The list
 * holds one entry per animal followed by two action entries.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Breeding.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using UnityEngine.UI;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    /// <summary>
    /// A row in the animal swipe list. Animal rows fill all four properties. Action rows set only
    /// Type.
    /// </summary>
    public class EnclosureAnimalListData
    {
        public VOAnimalTemplate Template { get; set; }
        public VOAnimal AnimalData { get; set; }
        public EnclosureAnimalListType Type { get; set; }
        public IProductTemplate Product { get; set; }
    }

    public class EnclosureWindowAnimalsPage : ViewModelBehavior
    {
        public EnclosureWindow MainWindow;
        public Text AnimalName;
        public Text Popularity;
        
        public SwipeListConfig AnimalSwipeList;
        public BreedingInfo BreedingInfo;
        public EnclosureEmptyBreedingInfo EmptyBreedingInfo;

        private List<AnimalDataProvider> _animals;

        /// <summary>
        /// Created once and reused, so repeated Init calls keep the same provider and its
        /// delegates.
        /// </summary>
        private SwipeListContentProvider<AnimalProductViewModel, EnclosureAnimalListData> _animalListProvider;
        private EnclosureDataProvider _enclosure;
        private IBreedingManager _breedingManager;
        private IConstructionManager _constructionManager;

        public readonly string HINT_TYPE = "hint_enclosure_window_page2";
        protected override void Init()
        {

            if (_animalListProvider == null)
                _animalListProvider = new SwipeListContentProvider<AnimalProductViewModel, EnclosureAnimalListData>(AnimalSwipeList)
                {
                    UpdateDelegate = UpdateAnimalProduct,
                    ResetDelegate = ResetAnimalProduct
                };
            _enclosure = MainWindow.Enclosure;

            // The animal list is captured here. Show reads this snapshot, so animals added after
            // Init do not appear until Init runs again.
            _animals = MainWindow.CreateModuleList<AnimalDataProvider>();
        }

        protected override void registerServices()
        {
            base.registerServices();
            _breedingManager = _serviceLocator.GetService<IBreedingManager>();
            _constructionManager = _serviceLocator.GetService<IConstructionManager>();


        }

        /// <summary>
        /// Requires Init to have run, since _animals and _enclosure are set there.
        /// </summary>
        public void Show()
        {
            if (_animals.Count > 0)
            {
                // The page title uses the product translation of the first animal's construction
                // plan.
                IProductTemplate tmpl = _constructionManager.GetPlanForObject(_animals.First().Template.Id).ProductTemplate;
                AnimalName.text = tmpl.Translation;
            }
            else
            {
                AnimalName.text = Loca.Get("window_enclosure_no_animal");
            }

            Popularity.text = GetTotalAnimalPopularity().ToString();

            List<EnclosureAnimalListData> list = new List<EnclosureAnimalListData>();


            foreach (AnimalDataProvider provider in _animals)
            {
                list.Add(new EnclosureAnimalListData()
                    {
                        Template = provider.Template,
                        AnimalData = provider.Data,
                        Type = EnclosureAnimalListType.Animal,
                        Product = _constructionManager.GetPlanForObject(provider.Template.Id).ProductTemplate
                    }
                );
            }

            // After the animal rows comes one Place entry when animals exist, or a Shop entry when
            // none do. An Extend entry always follows, so the list has animal count + 2 rows.
            list.Add(new EnclosureAnimalListData()
                {
                    Type = _animals.Count > 0 ? EnclosureAnimalListType.Place : EnclosureAnimalListType.Shop
                }
            );
            list.Add(new EnclosureAnimalListData()
                {
                    Type = EnclosureAnimalListType.Extend
                }
            );


            _animalListProvider.UpdateData(list);
            AnimalSwipeList.UpdateDataProvider(_animalListProvider);

            // Finds the first breeding slot whose current breeding targets this enclosure. The
            // slot is null when none does, and it is passed on unchanged.
            var slot = _breedingManager.BreedingSlots.FirstOrDefault(e => e.CurrentBreeding != null && e.CurrentBreeding.EnclosureId == _enclosure.Id);
            
            BreedingInfo.Slot = slot;
            
            EmptyBreedingInfo.Enclosure = _enclosure;
        }

        /// <summary>
        /// Adults count double. With template popularity 5, one adult and one non-adult give 2*5 +
        /// 1*5 = 15.
        /// </summary>
        private int GetTotalAnimalPopularity()
        {
            int result = 0;
            foreach (AnimalDataProvider animalData in _animals)
            {
                // An animal counts as adult when its AdultTime is set.
                result += (animalData.Data.AdultTime != null ? 2 : 1) * animalData.Template.Popularity;
            }
            return result;
        }

        private void UpdateAnimalProduct(AnimalProductViewModel comp, EnclosureAnimalListData data, int index)
        {
            comp.Data = data;
        }

        /// <summary>
        /// Clears the view model's data so a recycled list cell shows no stale animal.
        /// </summary>
        private void ResetAnimalProduct(AnimalProductViewModel comp, int index)
        {
            comp.Data = null;
        }
    }
}
