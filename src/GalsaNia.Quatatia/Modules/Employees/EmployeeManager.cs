/*
 * Keeps the list of employee teams for the player's own park and turns them into employee entities
 * in the current instance's entity manager. On a ParkMessage the list is rebuilt from park data:
 * expired teams are fired through a command, the others are spawned at random walkable spots, and
 * an EmployeesReceivedMessage is published. Hire and contract-extension messages open confirmation
 * popups whose confirm action runs a payment request, or a free-hire command when a product is
 * attached. A hired message focuses the camera on the new employee and then shows a scrolling
 * text. Slot lookups, window opening, hiring and spawning all depend on the employee building,
 * found anew on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Modules;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.PathNetwork;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Employees
{
    #region Messages

	/// <summary>
	/// Message for EmployeesReceived.
	/// </summary>
	public class EmployeesReceivedMessage : MessageBase
	{
		//===========================================================================
		/// <summary>
		/// Initializes a new instance of the <see cref="EmployeesReceivedMessage"/> class.
		/// </summary>
		/// <param name="sender">The object which sent the message.</param>
		/// <param name="employees">Employees.</param>
		public EmployeesReceivedMessage(object sender, IEnumerable<IEmployee> employees) : base(sender)
		{
			// The sequence is stored as given, so a lazy one such as the Cast passed in
			// OnParkHandled is evaluated each time a receiver enumerates it.
			Employees = employees;
		}

        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <value>The employees.</value>
        public IEnumerable<IEmployee> Employees { get; private set; }
	}

    #endregion Messages

    #region Managers

    /// <summary>
    /// Manages Employees in a park
    /// </summary>
    public class EmployeeManager : InitializableService, IEmployeeManager, ITemplateRequester, IProductTemplateExtender
    {
        //===========================================================================
        private IFactoryManager _factoryManager;
        private IInstanceManager _instanceManager;
        private EmployeeFactory _employeeFactory;
        private TemplateRepository<VOEmployeeTeamTemplate> _teamTemplates;
        private IShopManager _shop;
        /// <summary>
        /// Teams that have been spawned: emptied and refilled on each own-park message, grown by
        /// SpawnEmployeeTeam and shrunk by RemoveEmployee.
        /// </summary>
        private List<VOEmployeeTeam> _employeeTeams = new List<VOEmployeeTeam>();

	    /// <summary>
	    /// Registering with the product manager as a product info handler is what lets it ask this
	    /// class for the GetExtensionData results below.
	    /// </summary>
	    public EmployeeManager(IInstanceManager instanceManager, IFactoryManager factoryManager, IMessageBus messageBus, IShopManager shop, IProductManager products) : base(messageBus)
        {
	        _factoryManager = factoryManager;
	        _instanceManager = instanceManager;
	        // The factory is fetched once; it supplies both the employee templates and the
	        // entities created in SpawnEmployee.
	        _employeeFactory = _factoryManager.GetFactory<EmployeeFactory>();
	        _teamTemplates = new TemplateRepository<VOEmployeeTeamTemplate>();
	        _shop = shop;
	        products.RegisterProductInfoHandler(this);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes made by callers are seen by
        /// GetEmployeeTeamForSlot and RemoveEmployee.
        /// </summary>
        public List<VOEmployeeTeam> EmployeeTeams {
            get { return _employeeTeams; }
        }

        /// <summary>
        /// Gets the team templates.
        /// </summary>
        /// <value>The team templates.</value>
        public TemplateRepository<VOEmployeeTeamTemplate> TeamTemplates {
            get { return _teamTemplates; }
        }

        /// <summary>
        /// Opens the employee window.
        /// </summary>
        public void ShowEmployeeWindow(EmployeeWindowAction action = null)
        {
	        // Three cases: no employee building opens the shop filtered to the employee building
	        // product, a building still under construction gets the camera focus, and a finished
	        // one opens the employees window with the optional action.
	        if (EmployeeBuildingInstance != null)
	        {
		        if (EmployeeBuildingInstance.GetModule<EntityConstructionModule>().UnderConstruction)
		        {
			        _bus.Publish<FocusMessage>(new FocusMessage(EmployeeBuildingInstance.Spatial.CenterCell, this));
		        }
		        else
		        {
			        _bus.Publish<Navigate>(new Navigate(this, typeof(EmployeesWindow), NavigateAction.Show, WindowMode.ShowOverlay | WindowMode.ShowBalance, action));
		        }
	        }
	        else
	        {
	            _shop.OpenShop(new ShopWindowAction(null,
	                          items => items.Where(item => item.Id.Value.Equals("product_building_employees"))));
	        }
        }

        /// <summary>
        /// Deinitialises the self.
        /// </summary>
        protected override void DeInitializeSelf()
        {
            IsInitializedSelf = false;
        }

        /// <summary>
        /// Initialises self.
        /// </summary>
        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;

            // Park loading, hire and extension requests and hire confirmations all arrive over the
            // bus, so none of them is handled before initialisation.
            AddSubscribtionForCleanup(_bus.Subscribe<ParkMessage>(OnParkHandled));
            AddSubscribtionForCleanup(_bus.Subscribe<HireEmployeeMessage>(OnHireEmployee));
	        AddSubscribtionForCleanup(_bus.Subscribe<ExtendEmployeeContractMessage>(OnExtendEmployeeContract));
	        AddSubscribtionForCleanup(_bus.Subscribe<EmployeeHiredMessage>(OnEmployeeHired));
        }

        /// <summary>
        /// Gets the templates.
        /// </summary>
        /// <returns>The templates.</returns>
        public IEnumerable<VOEmployeeTemplate> GetTemplates()
        {
            return _employeeFactory.Templates.GetTemplates();
        }

        /// <summary>
        /// Gets the employees.
        /// </summary>
        /// <returns>The employees.</returns>
        public IEnumerable<IEmployee> GetEmployees()
        {
            // Built from the employee-type entities that are currently spawned, not from the park
            // data's team list, so employees that failed to spawn are absent.
            var zookeepers = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES);
            return zookeepers.Select(e => e.GetModule<EmployeeDataProvider>().Data);
        }

        /// <summary>
        /// Gets the employee team for slot.
        /// </summary>
        /// <returns>The employee team for slot.</returns>
        /// <param name="slot">Slot.</param>
        public VOEmployeeTeam GetEmployeeTeamForSlot(VOEmployeeSlot slot)
        {
            // An empty slot has no team id and yields null without searching; a team id that
            // matches no known team also yields null.
            if (slot.EmployeeTeamId == null)
            {
                return null;
            }
            return _employeeTeams.FirstOrDefault(each => each.Id == slot.EmployeeTeamId);
        }

        /// <summary>
        /// Gets the game entity by it's id
        /// </summary>
        /// <returns>The employee entity.</returns>
        /// <param name="employeeId">Employee identifier.</param>
        public GameEntity GetEmployeeEntity(MongoId employeeId)
        {
            // First throws InvalidOperationException when no spawned employee has this id, so only
            // ids of spawned employees may be passed.
            return _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES)
                .First(e => e.GetModule<EmployeeDataProvider>().Data.Id == employeeId);
        }

        /// <summary>
        /// Spawns the employee.
        /// </summary>
        /// <returns>The employee.</returns>
        /// <param name="data">Data.</param>
        /// <param name="randomPosition">If set to <c>true</c> spawns employee at random position.</param>
        public GameEntity SpawnEmployee(VOEmployee data, bool randomPosition = false)
        {
            // The entity is created before a nav rect is known; when none is found the method
            // returns null and this entity is never added to the entity manager.
            var employeeEntity = _employeeFactory.CreateEntity(data);
            var employeeBuilding = EmployeeBuildingInstance;
            NavRect navRect = null;
            // Random.Range with int arguments excludes the upper bound, so with 5 walkable rects
            // the index is 0 to 4, picked uniformly.
            if (randomPosition)
            {
                var walkableRects = _instanceManager.Current.PathManager.GetNavRectsInPark(true);
                var count = walkableRects.Count();
                if (count > 0)
                {
                    navRect = walkableRects.ElementAt(UnityEngine.Random.Range(0, count));
                }
            }
            // Fallback for a non-random spawn or an empty park: the rect closest to the building's
            // centre cell; this needs an employee building, or employeeBuilding.Spatial throws.
            if (navRect == null)
            {
                navRect = _instanceManager.Current.PathManager
                    .GetClosestNavRectToPosition(employeeBuilding.Spatial.CenterCell);
            }
            if (navRect == null)
            {
                return null;
            }
            // Built from the building's Cell, X to x and Y to z, so even a randomly chosen rect is
            // entered at its cell nearest the building.
            var position = new Vector3(employeeBuilding.Spatial.Cell.X, 0, employeeBuilding.Spatial.Cell.Y);
            employeeEntity.Spatial.MoveTo(navRect.GetClosestCellToPosition(position));
            // The entity joins the entity manager only after it has been placed.
            _instanceManager.Current.EntityManager.AddEntity(employeeEntity);
            return employeeEntity;
        }

        /// <summary>
        /// Gets the employee building instance.
        /// </summary>
        /// <value>The employee building instance.</value>
        public GameEntity EmployeeBuildingInstance
        {
            // Scans all buildings on every access and takes the first whose data has a non-null
            // EmployeeSlots list, or null when there is none; repeated uses within one method
            // rescan each time.
            get
            {
                return _instanceManager.Current.EntityManager
                    .GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS)
                    .FirstOrDefault(each => each.GetModule<BuildingDataProvider>().Data.EmployeeSlots != null);
            }
        }

        /// <summary>
        /// Gets the slot for employee.
        /// </summary>
        /// <returns>The slot for employee.</returns>
        /// <param name="employeeTeam">Employee team.</param>
        public VOEmployeeSlot GetSlotForEmployee(VOEmployeeTeam employeeTeam)
        {
            if (EmployeeBuildingInstance != null)
            {
                // Finds the slot by matching the team id; null when there is no building or no
                // slot holds this team.
                return EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots
                    .FirstOrDefault(each => each.EmployeeTeamId == employeeTeam.Id);
            }

            return null;
        }

        /// <summary>
        /// Gets the free employee slot.
        /// </summary>
        /// <returns>The free employee slot.</returns>
        public VOEmployeeSlot GetFreeEmployeeSlot()
        {
            if (EmployeeBuildingInstance != null)
            {
                // Takes the first slot that is both empty and unlocked; empty locked slots are
                // skipped.
                return EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data.EmployeeSlots
                    .FirstOrDefault(each => each.EmployeeTeamId == null && each.Unlocked);
            }
            return null;
        }
  
        /// <summary>
        /// Removes the employee.
        /// </summary>
        /// <param name="employeeTeam">Employee team.</param>
        public void RemoveEmployee(VOEmployeeTeam employeeTeam)
        {
            // The team must occupy a slot in the employee building; when GetSlotForEmployee
            // returns null, clearing the slot's team id throws.
            var slot = GetSlotForEmployee(employeeTeam);
            _employeeTeams.Remove(employeeTeam);
            slot.EmployeeTeamId = null;
            RemoveEmployeeEntities(employeeTeam);
        }

        /// <summary>
        /// Removes the employee entity.
        /// </summary>
        /// <param name="employeeTeam">Employee team.</param>
        public void RemoveEmployeeEntities(VOEmployeeTeam employeeTeam)
        {
            var employeeEntities = _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.EMPLOYEES);
            // Matches entities whose data object is contained in the team's employees; the result
            // is materialised first so the removals below cannot affect the filtering even if the
            // entity manager hands out a live collection.
            var employeeList = employeeEntities.Where(each => employeeTeam.Employees.Contains(each.GetModule<EmployeeDataProvider>().Data)).ToList();

            foreach (var each in employeeList)
            {
                _instanceManager.Current.EntityManager.RemoveEntity(each);
            }
        }

        private void OnEmployeeHired(EmployeeHiredMessage obj)
        {
            // OnHiredEmployeeFocused is passed as the callback, so the hire text follows the
            // camera focus.
            _bus.Publish(new FocusMessage(obj.EmployeeEntity.Spatial.Cell, this, true, false, null,
                OnHiredEmployeeFocused));
        }

        private bool OnHiredEmployeeFocused(Cell positon)
        {
            // The text appears at the employee building's centre cell, not at the employee, so the
            // building must still exist here.
            _bus.Publish(new ShowScrollingMessageMessage(this,
                Loca.Get("employee_hired"),
                Color.white,
                EmployeeBuildingInstance.Spatial.CenterCell));
            return true;
        }

        private void OnExtendEmployeeContract(ExtendEmployeeContractMessage msg)
        {
            // The payment request is only executed when the popup is confirmed; any currency other
            // than Default gets the premium icon.
            var req = new ExtendEmployeeContractRequest(msg.EmployeeTeam, msg.Price, msg.Days);
            req.ShowConfirmationPopup(Loca.Get("extend_employee_title"),
                Loca.Get("extend_employee_text", "templateName",
                    Loca.Get("employee_" + msg.EmployeeTeam.EmployeesTeamId + "_name")),
                _ => { ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(req); },
                msg.Price.Currency != Currency.Default ? "icon_currency_premium" : "icon_currency_default");
        }

        private void OnHireEmployee(HireEmployeeMessage msg)
        {
            // A product with a count above zero means a free hire: the yes button runs
            // HireFreeEmployeeCommand without payment, and the early return skips the paid path
            // with its price and days.
            if (msg.Product != null && msg.Product.Count > 0)
            {
                _bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("hire_free_employee_text"), Loca.Get("hire_free_employee_title"), "mitarbeiter_einstellen",
                    new []
                    {
                        new NotificationButton(Loca.Get("alert_button_yes"), 
                            btn =>
                            {
                                // The building data is looked up when the button is pressed, not
                                // when the message arrived.
                                var command = new HireFreeEmployeeCommand(EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data, 
                                    msg.EmployeeSlot, msg.EmployeeTeamTemplate, msg.Product);
                                command.Execute();
                            })
                    }));
                return;
            }

            // Paid path: needs an employee building, or reading its data provider throws.
            var req = new HireEmployeeRequest(EmployeeBuildingInstance.GetModule<BuildingDataProvider>().Data,
                msg.EmployeeSlot, msg.EmployeeTeamTemplate, msg.Price, msg.Days);
            req.ShowConfirmationPopup(Loca.Get("hire_employee_title"), Loca.Get("hire_employee_text", "templateName", 
                Loca.Get("employee_" + msg.EmployeeTeamTemplate.Id + "_name")),
                _ => { ServiceLocator.Instance.GetService<IPaymentManager>().ExecuteRequest(req); },
                msg.Price.Currency != Currency.Default ? "icon_currency_premium" : "icon_currency_default");
        }

        /// <summary>
        /// Spawns the employee team.
        /// </summary>
        /// <returns>The employee team.</returns>
        /// <param name="employeeTeam">Team.</param>
        /// <param name="randomPosition">If set to <c>true</c> random position.</param>
        public GameEntity SpawnEmployeeTeam(VOEmployeeTeam employeeTeam, bool randomPosition = false)
        {
            GameEntity result = null;
            // The team is added before its members spawn, so it stays listed even when a spawn
            // returns null.
            _employeeTeams.Add(employeeTeam);
            foreach (var each in employeeTeam.Employees)
            {
                each.EmployeeTeamId = employeeTeam.Id;
                // Each employee is stamped with the team id first; the returned entity is the last
                // one spawned, or null for an empty team or a failed last spawn.
                result = SpawnEmployee(each, randomPosition);
            }

            return result;
        }

        private void OnParkHandled(ParkMessage obj)
        {
            // Messages for a park that is not the player's own leave the teams untouched.
            if (!_instanceManager.IsOwn)
            {
                return;
            }

            // Clearing first keeps a repeated park message from listing the same teams twice.
            _employeeTeams.Clear();
            foreach (var each in _instanceManager.Current.ParkManager.ParkData.EmployeeTeams)
            {
                // Expired teams are fired through the command and not spawned.
                if (each.Expired)
                {
                    var firCmd = new FireEmployeeCommand(each);
                    firCmd.Execute();
                    continue;
                }

                SpawnEmployeeTeam(each, true);
            }

            _bus.Publish(new EmployeesReceivedMessage(this, 
                _instanceManager.Current.ParkManager.ParkData.EmployeeTeams.Cast<IEmployee>()));
        }

        /// <summary>
        /// Updates the work log.
        /// </summary>
        /// <param name="employee">Employee.</param>
        /// <param name="workType">Work type.</param>
        /// <param name="collectedXP">Collected XP.</param>
        /// <param name="amount">Amount.</param>
        public void UpdateWorkLog(IEmployee employee, EmployeeWorkType workType, int collectedXP, int amount = 1)
        {
	        // Keeps one entry per work type: an entry with XP 10 and Amount 2 plus a call with 5
	        // XP becomes XP 15 and Amount 3; without an entry a new one starts at the given
	        // values.
	        var work = employee.WorkLog.FirstOrDefault(each => each.WorkType == workType);
	        if (work != null)
	        {
		        work.XPCollected += collectedXP;
		        work.Amount += amount;
	        }
	        else
	        {
		        employee.WorkLog.Add(new VOEmployeeWork
		        {
			        WorkType = workType,
			        XPCollected = collectedXP,
			        Amount = amount
		        });
	        }
        }

        public ITemplateRequest GetRequest()
        {
            // The template system delivers the loaded team list to HandlePrototypes.
            return new TemplateRequest<List<VOEmployeeTeamTemplate>>(HandlePrototypes,
                                                                              "park",
                                                                              "getEmployeeTeams");
        }

        public void HandlePrototypes(List<VOEmployeeTeamTemplate> response, bool cached)
        {
            // Replaces the team templates with the response; whether it came from cache makes no
            // difference.
            _teamTemplates.SetTemplates(response);
        }

        public IProductTemplateExtension GetExtensionData(IProductTemplate template, Newtonsoft.Json.Linq.JToken data)
        {
            // Product JSON with an employee_info object yields the team id as a string and the
            // hire duration as an int; products without it get no extension.
            if (data["employee_info"] != null)
            {
                return new SpecialProductEmployee
                {
                    EmployeeTeamId = data["employee_info"]["employee_team_id"].ToString(),
                    HireDuration = data["employee_info"]["hire_duration"].ToObject<int>()
                };
            }
            return null;
        }

        /// <summary>
        /// User products get no employee extension from either overload.
        /// </summary>
        public IUserProductExtension GetExtensionData(IUserProduct product, Newtonsoft.Json.Linq.JToken data)
        {
            return null;
        }

        public IUserProductExtension GetExtensionData(IUserProduct product, IProductTemplate template)
        {
            return null;
        }

        /// <summary>
        /// Changes in product amounts are ignored here.
        /// </summary>
        public void ProductAmountChanged(VOUserProduct product, int oldCount, int newCount)
        {
        }
    }

    #endregion Managers
}
