/*
 * Drives the enclosure detail window, which has two pages: one for objects and decoration, one for
 * animals. Both pages are hidden on Init, and LateInit opens the page named in the window action.
 * Each page switch publishes hint messages that hide the other page's hint and show the current
 * page's hint. The pages call back into the window for the shared enclosure and for
 * CreateModuleList. The navigation methods close this window and then start an input mode or
 * publish a Navigate message to open the shop or employees window.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Input;
using GalsaNia.Quatatia.Modules.Enclosures.Extensions;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using UnityEngine;
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Construction.Input;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Hints;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Enclosures.Scripts
{
    /// <summary>
    /// The window action it is opened with supplies the enclosure and the starting page.
    /// </summary>
    public class EnclosureWindow : BaseWindow<EnclosureWindowAction>
    {
        public EnclosureWindowObjectsPage PageObjects;
        public EnclosureWindowAnimalsPage PageAnimals;
        public Toggle PageOneToggle;

        private IInputManager _inputManager;
        private IEmployeeManager _employeeManager;
        /// <summary>
        /// Read through the current window action on every access, so both pages see the enclosure
        /// this window was opened with.
        /// </summary>
        public EnclosureDataProvider Enclosure
        {
            get { return _windowAction.Enclosure; }
        }


        /// <summary>
        /// Both pages start inactive, so only the page that LateInit or a later toggle selects
        /// becomes visible.
        /// </summary>
        protected override void Init()
        {
            PageAnimals.gameObject.SetActive(false);
            PageObjects.gameObject.SetActive(false);
        }

        protected override void LateInit()
        {
            base.LateInit();
            // The first-page toggle is switched on before the page is chosen, whichever page the
            // action selects.
            PageOneToggle.isOn = true;
            if (_windowAction.SelectedPage == EnclosureWindowPage.EnclosureInfo)
            {
                ShowPageOne();
            }
            else
            {
                ShowPageTwo();
            }
        }

        /// <summary>
        /// Hides the animals-page hint and shows the objects-page hint text from Loca, then swaps
        /// page visibility and refreshes the objects page through its Show.
        /// </summary>
        public void ShowPageOne()
        {
            _bus.Publish(new HideHintMessage(this, PageAnimals.HINT_TYPE));
            _bus.Publish(new ShowHintMessage(this, new HintConfig(PageObjects.HINT_TYPE, Loca.Get(PageObjects.HINT_TYPE))));
            PageAnimals.gameObject.SetActive(false);
            PageObjects.gameObject.SetActive(true);
            PageObjects.Show();
        }

        /// <summary>
        /// Mirror of ShowPageOne for the animals page: it hides the objects-page hint and shows and
        /// refreshes the animals page.
        /// </summary>
        public void ShowPageTwo()
        {
            _bus.Publish(new HideHintMessage(this, PageObjects.HINT_TYPE));
            _bus.Publish(new ShowHintMessage(this, new HintConfig(PageAnimals.HINT_TYPE, Loca.Get(PageAnimals.HINT_TYPE))));
            PageAnimals.gameObject.SetActive(true);
            PageObjects.gameObject.SetActive(false);
            PageAnimals.Show();
        }

        protected override void registerServices()
        {
            base.registerServices();

            _inputManager = _serviceLocator.GetService<IInputManager>();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
        }

        /// <summary>
        /// Both hint types are hidden here because either page may have been the one last shown.
        /// </summary>
        protected override void DeInit()
        {
            base.DeInit();
            _bus.Publish(new HideHintMessage(this, PageObjects.HINT_TYPE));
            _bus.Publish(new HideHintMessage(this, PageAnimals.HINT_TYPE));
        }

        /// <summary>
        /// The window is closed first, then any running input mode is stopped before the extension
        /// mode starts for the enclosure's owner entity.
        /// </summary>
        public void GoToEnclosureExtension()
        {
            OnCloseClicked();
            _inputManager.StopInputMode();
            _inputManager.StartInputMode(new EnclosureExtensionInputMode(_windowAction.Enclosure.Owner));
        }

        public void GoToShopEnclosure()
        {
            OnCloseClicked();
            
            // The shop opens filtered to the Enclosure category plus the category that
            // ShopCategoryUtil derives from this enclosure template's type.
            List<ShopCategory> cat = new List<ShopCategory>()
            {
                ShopCategory.Enclosure,
                ShopCategoryUtil.GetCategory(_windowAction.Enclosure.Template.Type)
            };
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, new ShopWindowAction(cat)));
        }

        public void GoToShopAnimals()
        {
            OnCloseClicked();
            List<ShopCategory> cat = new List<ShopCategory>()
            {
                ShopCategory.Animal,
                ShopCategoryUtil.GetCategory(_windowAction.Enclosure.Template.Type)
            };
            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, new ShopWindowAction(cat)));
        }

        /// <summary>
        /// Has three outcomes. With no employee building, it opens the shop filtered to the
        /// employee building product. With the building present and an idle zookeeper available, it
        /// assigns that zookeeper here. With the building present but no idle zookeeper, it opens
        /// the employees window for this enclosure.
        /// </summary>
        public void HireZookeper()
        {
            if (_employeeManager.EmployeeBuildingInstance != null)
            {


                // If any employee is already assigned to this enclosure, nothing happens.
                if (_employeeManager.GetEmployees().Any(emp => emp.EnclosureId == _windowAction.Enclosure.Id))
                {
                    return;
                }

                // An idle zookeeper is the first employee with the zookeeper template id and a
                // null EnclosureId.
                IEmployee zookeeper = _employeeManager.GetEmployees().FirstOrDefault(e => e.TemplateId == "employee_zookeeper" && e.EnclosureId == null);
                if (zookeeper != null)
                {
                    AssignEnlosureCommand cmd = new AssignEnlosureCommand(_employeeManager.GetEmployeeEntity(zookeeper.Id), _windowAction.Enclosure);
                    cmd.Execute();
                    // The objects page toggles the assign button and the assigned info after the
                    // command has run.
                    PageObjects.UpdateZooKeeperInfo();
                }
                else
                {
                    _bus.Publish(new Navigate(this, typeof(EmployeesWindow), NavigateAction.Show, WindowMode.ShowBalance, new EmployeeWindowAction(_windowAction.Enclosure)));
                }
            }
            else
            {
                // The filter keeps only items whose id equals the employee building product id.
                _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, new ShopWindowAction(null, items => {
                    return items.Where(item => item.Id.Value.Equals("product_building_employees"));
                })));
            }
        }

        /// <summary>
        /// Looks up the shop item for the id and gets its construction control, then starts a
        /// construction input mode centred on the enclosure owner's center cell.
        /// </summary>
        public void Place(MongoId id)
        {
            var shopcontroller = Core.Service.ServiceLocator.Instance.GetService<IShopManager>();
            EntityConstructionControl ctrl = shopcontroller.GetConstructionControle(shopcontroller.GetItem(id));
            ServiceLocator.Instance.GetService<IInputManager>().StartInputMode(ctrl.CreateConstructionInputMode(ServiceLocator.Instance.GetService<IMessageBus>(), Enclosure.Owner.Spatial.CenterCell));
        }

        public void PlaceAnimal()
        {
            var containerModule = Enclosure.Owner.GetModule<EnclosureContainerModule>();
            if (containerModule.ContainsAnimals)
            {
                // The product id is built as "product_" plus the first contained animal's template
                // id. For template "lion" it would be "product_lion". When no animals are
                // contained, nothing is placed.
                Place(new MongoId("product_" + containerModule.GetContainedModules<Animals.Park.AnimalDataProvider>().First().Template.Id));
            }
        }

        /// <summary>
        /// Collects the T module of every object in the enclosure container that has one. The list
        /// is built once per call, so callers hold a snapshot.
        /// </summary>
        public List<T> CreateModuleList<T>()
        {
            List<T> result = new List<T>();


            var animals = _windowAction.Enclosure.Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<T>();
            foreach (var animal in animals)
            {
                result.Add(animal.GetModule<T>());
            }
            return result;
         }
    }
}
