/*
 * Objects page of the enclosure window. Init captures the enclosure's decorations and enclosure
 * objects. Show writes the occupied deco space, the deco popularity and the zookeeper state. It
 * also fills a swipe list of decorations plus two action entries, and a fixed list of four
 * enclosure object types with their placement state. The templates for those types come from the
 * enclosure object factory and the construction manager, and the warehouse decides unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    public class EnclosureWindowObjectsPage : ViewModelBehavior
    {
        public EnclosureWindow MainWindow;

        public SwipeListConfig DecoSwipeList;
        public Text OccupiedDecoCells;
        public Text Popularity;

        public Material desaturatedMat;
        public Button AssignZooKeeperButton;
        public GameObject ZooKeeperAssignedInfo;
        public ListConfig EnclosureObjectList;


        private ListProvider<EnclosureObjectCollectionData, EnclosureObjectCollectionViewModel> _enclosureObjectListProvider;
        private List<EnclosureDecoDataProvider> _decos;
        private List<EnclosureObjectDataProvider> _objects;

        private SwipeListContentProvider<EnclosureDecoProductViewModel, VOEnclosureDecoTemplate> _decoListProvider;
        private EnclosureDataProvider _enclosure;
        private IConstructionManager _constructionManager;

        /// <summary>
        /// Sets the order of rows in the enclosure object list: feeding, drinking, toy, lair.
        /// </summary>
        private List<EnclosureObjectType> _enclosureObjectTypes = new List<EnclosureObjectType>()
            {
                EnclosureObjectType.Feeding,
                EnclosureObjectType.Drinking,
                EnclosureObjectType.Toy,
                EnclosureObjectType.Lair
            };

        private const string DecoCountTextTemplate = "{0}/{1}";
        private EnclosureObjectFactory _enclosureObjectFactory;
        private IUserLevelProvider _levelProvider;
        private IProductManager _productManager;

        public readonly string HINT_TYPE = "hint_enclosure_window_page1";

        protected override void Init()
        {
            if (_decoListProvider == null)
                _decoListProvider = new SwipeListContentProvider<EnclosureDecoProductViewModel, VOEnclosureDecoTemplate>(DecoSwipeList)
                {
                    UpdateDelegate = UpdateDecoProduct,
                    ResetDelegate = ResetDecoProduct
                };
            if (_enclosureObjectListProvider == null)
                _enclosureObjectListProvider = new ListProvider<EnclosureObjectCollectionData, EnclosureObjectCollectionViewModel>(EnclosureObjectList)
                {
                    UpdateDelegate = UpdateEnclosureObject
                };
            // Decos and objects are snapshots taken at Init. Show does not re-query the enclosure.
            _decos = MainWindow.CreateModuleList<EnclosureDecoDataProvider>();
            _objects = MainWindow.CreateModuleList<EnclosureObjectDataProvider>();
            _enclosure = MainWindow.Enclosure;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _constructionManager = _serviceLocator.GetService<IConstructionManager>();
            _enclosureObjectFactory = _serviceLocator.GetService<IFactoryManager>().GetFactory<EnclosureObjectFactory>();
            _levelProvider = _serviceLocator.GetService<IUserLevelProvider>();
            _productManager = _serviceLocator.GetService<IProductManager>();
        }

        public void Show()
        {
            // Shown as used/available. Decos needing 2 and 3 cells in an enclosure with DecoSpace
            // 8 give "5/8".
            OccupiedDecoCells.text = GetOccupiedDecoSpace() + "/" + _enclosure.DecoSpace;
            Popularity.text = GetTotalDecoPopularity().ToString();
            UpdateZooKeeperInfo();
            List<VOEnclosureDecoTemplate> dtos = new List<VOEnclosureDecoTemplate>();
            foreach (EnclosureDecoDataProvider provider in _decos)
            {
                dtos.Add(provider.Template);
            }
            // The two action entries are templates with only a marker id. UpdateDecoProduct
            // recognises these ids and skips the plan lookup for them.
            dtos.Add(new VOEnclosureDecoTemplate()
                {
                    Id = new MongoId("gotoDecoShop")
                }
            );
            dtos.Add(new VOEnclosureDecoTemplate()
                {
                    Id = new MongoId("extendEnclosure")
                }
            );

            _decoListProvider.UpdateData(dtos);
            DecoSwipeList.UpdateDataProvider(_decoListProvider);
            RefreshEnclosureObjectList();
        }

        public void UpdateZooKeeperInfo()
        {

            // The assign button shows only when no contained object has a ZookeeperModule, and the
            // assigned info shows only when one does.
            bool hasZooKeeper = _enclosure.Owner.GetModule<EnclosureContainerModule>().ContainsObjectsOfType<ZookeeperModule>();
            ZooKeeperAssignedInfo.SetActive(hasZooKeeper);
            AssignZooKeeperButton.gameObject.SetActive(!hasZooKeeper);
        }

        /// <summary>
        /// Builds one row per type in _enclosureObjectTypes. A type is marked Placed if any
        /// captured enclosure object has it.
        /// </summary>
        private void RefreshEnclosureObjectList()
        {
            HashSet<EnclosureObjectType> containedObjects = new HashSet<EnclosureObjectType>();
            foreach (EnclosureObjectDataProvider enclosureObject in _objects)
            {
                containedObjects.Add(enclosureObject.Template.Type);
            }

            List<EnclosureObjectCollectionData> provider = new List<EnclosureObjectCollectionData>();
            foreach (EnclosureObjectType type in _enclosureObjectTypes)
            {
                // Each type is resolved to a template id, whose construction plan gives the
                // product shown in the row.
                IProductTemplate tmpl =  _constructionManager.GetPlanForObject(GetIdForEnclosureObjectType(type)).ProductTemplate;

                // A product counts as unlocked if its shop data needs no unlock, or else if the
                // warehouse reports it manually unlocked.
                bool unlocked = !tmpl.GetExtensionData<IShopItem>().UnlockRequired;
                if (!unlocked)
                    unlocked = _productManager.GetWarehouse().IsProductManuallyUnlocked((string)tmpl.Id);

                // MayPlace needs at least one animal in the enclosure as well as an unlocked
                // product. UserLevel is the player's current level.
                provider.Add(new EnclosureObjectCollectionData()
                    {
                        Product = tmpl,
                        MayPlace = _enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedModules<AnimalDataProvider>().Any() && unlocked,
                        Placed = containedObjects.Contains(type),
                        UserLevel = _levelProvider.Level.Level
                    }
                );
            }

            _enclosureObjectListProvider.UpdateData(provider);
        }

        private int GetTotalDecoPopularity()
        {
            int result = 0;
            foreach (EnclosureDecoDataProvider animalData in _decos)
            {
                result += animalData.Popularity;
            }
            return result;
        }

        /// <summary>
        /// Sums NeededSpace over the captured decos, and returns 0 when there are none.
        /// </summary>
        private int GetOccupiedDecoSpace()
        {
            int result = 0;
            foreach (EnclosureDecoDataProvider animalData in _decos)
            {
                result += animalData.Template.NeededSpace;
            }
            return result;
        }

        private void UpdateEnclosureObject(EnclosureObjectCollectionViewModel comp, EnclosureObjectCollectionData data)
        {
            comp.Data = data;
        }

        private void UpdateDecoProduct(EnclosureDecoProductViewModel comp, VOEnclosureDecoTemplate data, int index)
        {
            comp.DecoTemplate = data;
            // The action entries keep only their DecoTemplate. Real decorations also get the
            // product template from their construction plan.
            if (data.Id.Value != "gotoDecoShop" && data.Id.Value != "extendEnclosure")
                comp.Template = _constructionManager.GetPlanForObject(data.Id).ProductTemplate;
        }

        /// <summary>
        /// Both fields are cleared so a recycled cell carries nothing from its previous row.
        /// </summary>
        private void ResetDecoProduct(EnclosureDecoProductViewModel comp, int index)
        {
            comp.DecoTemplate = null;
            comp.Template = null;
        }

        /// <summary>
        /// Maps an object type to a template id. For Toy with an animal present, the id comes from
        /// the first animal's Play need.
        /// </summary>
        private string GetIdForEnclosureObjectType(EnclosureObjectType type)
        {
            if (type == EnclosureObjectType.Toy)
            {
                var containerModule = _enclosure.Owner.GetModule<EnclosureContainerModule>();
                var animal = containerModule.GetContainedModules<Animals.Park.AnimalDataProvider>().FirstOrDefault();
                if (animal != null)
                {
                    var values = _enclosureObjectFactory.GetTemplates();
                    foreach (var t in values)
                    {
                        VOEnclosureObjectTemplate templ = (VOEnclosureObjectTemplate)t;
                        // First throws if the animal's template has no Play need.
                        string neededToy = animal.Template.Needs.First(n => n.NeedType == NeedType.Play).ToyIdentifier;
                        return neededToy;
                    }
                }
            }

            

            // Picks the first factory template whose type and allowed enclosure type both match
            // this enclosure. First throws if none matches.
            return  (string)_enclosureObjectFactory.GetTemplates().First((e => ((VOEnclosureObjectTemplate)e).Type == type &&
                ((VOEnclosureObjectTemplate)e).AllowedEnclosureType == _enclosure.Template.Type)).Id;

        }
    }
}
