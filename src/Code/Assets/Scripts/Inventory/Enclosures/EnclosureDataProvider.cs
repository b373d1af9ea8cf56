/*
 * Wraps an enclosure's template and saved record so the rest of the park can read it, persist its
 * cell shape and act on it from a context menu. The cell layout travels both ways: the constructor
 * and DeserializeCurrentCells turn stored bytes into the owner's spatial cells, and Serialize
 * writes the live cells back into a compact byte array for product info. GetButtonConfig builds
 * the context menu from unlock flags and construction state, and each button's handler runs a
 * command, opens a window or publishes a message on the bus. Removal goes through
 * RemoveEnclosure's checks, then CommitEntityRemoval, which releases any assigned zookeeper before
 * the base removal runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Construction.Entities;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Enclosures.Extensions;
using GalsaNia.Quatatia.Modules.Enclosures.Scripts;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo;
using GalsaNia.Quatatia.Modules.Items.Products.Shop;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Modules.Unlocking;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Commands;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using GalsaNia.Quatatia.WebServices.Batches;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class EnclosureDataProvider : ParkObjectDataProvider<VOEnclosureTemplate, VOEnclosure>, IContextMenuProvider, IContextMenuButtonProvider
	{
		/// <summary>
		/// Input, message bus and unlock services are kept for the context-menu buttons and their
		/// click handlers; the data and cell logic does not use them.
		/// </summary>
		IInputManager _inputManager;
		IMessageBus _messageBus;
		IUnlockManager _unlockManager;

		public EnclosureDataProvider(GameEntity owner, VOEnclosureTemplate template, VOEnclosure enclosure, IBatchManager executionBatchManager, IInputManager inputManager, IMessageBus messageBus, IUnlockManager unlockManager)
			: base(owner, template, enclosure, GameEntityTypeZoo.ENCLOSURES, executionBatchManager)
		{
			// Action names passed to the base provider; updateAction is reused later by
			// CreateUpdateCommand.
			createAction = "createEnclosure";
			updateAction = "updateEnclosure";

			// A saved enclosure may carry a custom cell layout; when it does, the owner's spatial
			// cells are replaced with it before the enclosure is used.
			if (data.Cells != null)
			{
				Deserialize(data.Cells);
			}

			_inputManager = inputManager;
			_messageBus = messageBus;
			_unlockManager = unlockManager;
		}

		/// <summary>
		/// Base deco space plus a fixed amount per extension, e.g. DecoSpace 10, DecoSpaceIncrease
		/// 2 and 3 extensions give 10 + 2 * 3 = 16.
		/// </summary>
		public int DecoSpace
		{
			get
			{
				return template.DecoSpace + template.DecoSpaceIncrease * data.Extensions;
			}
		}

		public bool HasActiveNeed
		{
			get
			{
				// Because && binds tighter than ||, this is true when any timer that is set has
				// run out (remaining seconds at or below zero), and only if the enclosure also
				// holds animals; a timer that is null never counts as a need.
				return (data.CareTime != null && data.CareTime.GetRemainingSeconds() <= 0 || data.FoodTime != null && data.FoodTime.GetRemainingSeconds() <= 0 || data.PlayTime != null && data.PlayTime.GetRemainingSeconds() <= 0)
					&& Owner.GetModule<EnclosureContainerModule>().ContainsAnimals;
			}
		}

		public override IUserProductInfo GetUserProductInfo()
		{
			// Only a completed enclosure yields product info.
			if (data.CompletionTime == null)
			{
				// The info is built only when CompletionTime is null, and is then marked
				// Completed; any other case returns null.
				var value = new EnclosureUserProductInfo { Completed = true };
				
				// With zero extensions the info carries just the Completed flag; once extended,
				// the current cell shape and space are copied as well.
				if (data.Extensions > 0)
				{
					// We also have to serialize the Cell structure including all its extensions
					value.Extensions = data.Extensions;
					value.Cells = Serialize();
					value.Space = data.Space;
				}

				return value;
			}

			return null;
		}

		public byte[] Serialize()
		{
			// Writes the owner's local cells in compact form into a memory buffer and returns its
			// bytes; Deserialize reads this same format back.
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				Owner.Spatial.LocalCells.SerializeCompact(writer);
				return stream.ToArray();
			}
		}
	
		public void DeserializeCurrentCells()
		{
			Deserialize(Data.Cells);
		}

		/// <summary>
		/// The parameter shadows the data field, so inside this method data is the byte array; null
		/// input leaves the spatial state untouched.
		/// </summary>
		void Deserialize(byte[] data)
		{
			if (data == null) return;

			using (var stream = new MemoryStream(data))
			using (var reader = new BinaryReader(stream))
			{
				// A fresh cell set is filled from the stream, then installed with Reset at the
				// owner's current X and Y, so the position is kept and only the shape changes.
				var cells = new GalsaNia.Core.Game.CellSet(0, 0, 0, 0, 0, 1);

				cells.DeserializeCompact(reader);
				Owner.Spatial.Reset(Owner.Spatial.X, Owner.Spatial.Y, cells, 0f);
			};
		}

		#region IContextMenuProvider
		public bool AvoidContextMenuWhenHandled
		{
			// When true, a context-menu press on this entity is not answered while it is under
			// construction.
			get 
			{
				// We should not respond to context menu buttons when we are under construction
 				return Owner.GetModule<EntityConstructionModule>().UnderConstruction;
			}
		}

		public Type ContextMenu
		{
			get
			{
				return typeof(EnclosureContextMenu);
			}
		}
		#endregion

		#region IContextMenuButtonProvider
		public IEnumerable<ContextMenuButtonConfig> GetButtonConfig()
		{
			// The menu is built lazily, one button at a time, as the caller enumerates it; while
			// under construction only the remove button can appear, and only if that feature is
			// unlocked.
			if (!Owner.GetModule<EntityConstructionModule>().UnderConstruction)
			{

				if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.EnclosureContextMenuExtend))
				{
					yield return new ContextMenuButtonConfig
					{
						Icon = "icon_enlargen_enclosure",
						CloseOnClick = true,
						ClickDelegate = ExtendEnclosure,
						Priority = -4,
						ToolTip = Loca.Get("extend_enclosure")
					};
				}

				if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.EnclosureContextMenuZookeeper))
				{
					var employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();

					// With no employee building, or no employee linked to this enclosure's id, the
					// assign button is offered; otherwise the dismiss button takes its place at
					// the same priority.
					if (employeeManager.EmployeeBuildingInstance == null || employeeManager.GetEmployees().FirstOrDefault(e => e.EnclosureId == data.Id) == null)
					{
						yield return new ContextMenuButtonConfig
						{
							Icon = "tierpflegerin_zuweisen",
							CloseOnClick = true,
							ClickDelegate = AssignZookeeper,
							Priority = -3,
							ToolTip = Loca.Get("assign_zookeeper")
						};
					}
					else
					{
						yield return new ContextMenuButtonConfig
						{
							Icon = "icon_dismiss_zookeeper",
							CloseOnClick = true,
							ClickDelegate = DismissZookeeper,
							Priority = -3,
							ToolTip = Loca.Get("dismiss_zookeeper")
						};
					}
				}

				if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusShopButton))
				{
					yield return new ContextMenuButtonConfig
					{
						Icon = "icon_shop_orange",
						CloseOnClick = true,
						ClickDelegate = ShowShop,
						Priority = 3,
						ToolTip = Loca.Get("show_shop")
					};
				}

				if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.EnclosureContextMenuInfoScreen))
				{
					yield return new ContextMenuButtonConfig
					{
						Icon = "icon_info",
						CloseOnClick = true,
						ClickDelegate = ShowInfoScreen,
						Priority = 4,
						ToolTip = Loca.Get("show_infos"),
						Color = ContextMenuButtonColor.Blue
					};
				}
			}

			if (_unlockManager.IsFeatureUnlocked(UnlockableFeature.ContextMenusDeleteButton))
			{
				yield return new ContextMenuButtonConfig
				{
					Icon = "icon_back_to_inventory",
					CloseOnClick = true,
					ClickDelegate = RemoveEnclosure,
					Priority = 5,
					ToolTip = Loca.Get("remove")
				};
			}
		}

		void AssignZookeeper(ContextMenuButton button)
		{
			var employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
			// Takes the first zookeeper with no enclosure; if none is free, the employee window
			// opens with an action bound to this enclosure instead.
			var zookeeper = employeeManager.GetEmployees().FirstOrDefault(e => e.TemplateId == "employee_zookeeper" && e.EnclosureId == null);
			if (zookeeper != null)
			{
				var command = new AssignEnlosureCommand(employeeManager.GetEmployeeEntity(zookeeper.Id), this);
				command.Execute();
			}
			else
			{
				employeeManager.ShowEmployeeWindow(new EmployeeWindowAction(this));
			}
		}

		void DismissZookeeper(ContextMenuButton button)
		{
			var employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
			// Does nothing when there is no employee building or no employee linked to this
			// enclosure, so it can run safely during removal; the button argument is never read,
			// which lets CommitEntityRemoval pass null.
			if (employeeManager.EmployeeBuildingInstance != null)
			{
				var zookeeper = employeeManager.GetEmployees().FirstOrDefault(e => e.EnclosureId == data.Id);
				if (zookeeper != null)
				{
					var command = new DismissEnclosureCommand(employeeManager.GetEmployeeEntity(zookeeper.Id), Owner);
					command.Execute();
				}
			}
		}

		void ShowShop(ContextMenuButton button)
		{
			// The shop is opened with ShopFilter as its item filter, so only items related to this
			// enclosure are listed.
			var action = new ShopWindowAction(null, ShopFilter);
			_messageBus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.ShowBalance | WindowMode.ShowAdvisor, action, true));
		}

		/// <summary>
		/// Keeps only items that share this enclosure's own non-enclosure shop category, then
		/// accepts one that is a different enclosure of that category, the toy named by the first
		/// contained animal's play need, any animal when the enclosure is empty, or the product
		/// whose object id equals the contained animal's template id.
		/// </summary>
		IEnumerable<IShopItem> ShopFilter(IEnumerable<IShopItem> items)
		{
			var constructionManager = ServiceLocator.Instance.GetService<IConstructionManager>();
			var factoryManager = ServiceLocator.Instance.GetService<IFactoryManager>();

			var plan = constructionManager.GetPlanForObject((string)template.Id);
			var productTemplate = plan.ProductTemplate;
			var itmself = productTemplate.GetExtensionData<IShopItem>();
			// First throws if this enclosure's shop item has no category besides Enclosure.
			var baseCat = itmself.Categories.First(e => e != ShopCategory.Enclosure);
			// Only the first contained animal is considered for the toy and same-animal matches.
			var containedAnimal = Owner.GetModule<EnclosureContainerModule>().GetContainedObjectsByModule<AnimalDataProvider>().FirstOrDefault();
			return items.Where(e =>
			{
				if (e.Categories.Contains(baseCat))
				{
					return (e.Categories.Contains(ShopCategory.Enclosure) && 
						e is ProductShopInfo &&
						(e as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>().ObjectId != Owner.GetModule<EnclosureDataProvider>().template.Id) ||
						(containedAnimal != null && e is ProductShopInfo && (e as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>().Category == ConstructionCategory.EnclosureObject && 
						(factoryManager.GetTemplateByPlan((e as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>()) as VOEnclosureObjectTemplate).Type == EnclosureObjectType.Toy &&
						(containedAnimal.GetModule<AnimalDataProvider>().Template.Needs.Where(each => each.NeedType == GalsaNia.Quatatia.Modules.Animals.Needs.NeedType.Play).Select(each => each.ToyIdentifier).FirstOrDefault() == (e as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>().ObjectId)) ||
						(containedAnimal == null && e.Categories.Contains(ShopCategory.Animal)) || 
						(e is ProductShopInfo && containedAnimal != null && ((MongoId)(e as ProductShopInfo).ProductTemplate.GetExtensionData<IConstructionPlan>().ObjectId == containedAnimal.GetModule<AnimalDataProvider>().Template.Id));
				}
				else
				{
					return false;
				}
			});
		}

		void ShowInfoScreen(ContextMenuButton button)
		{
			var action = new EnclosureWindowAction(this, EnclosureWindowPage.EnclosureInfo);
			_messageBus.Publish(new Navigate(this, typeof(EnclosureWindow), NavigateAction.Show, WindowMode.ShowOverlay, action, true));
		}

		void ExtendEnclosure(ContextMenuButton button)
		{
			_inputManager.StopInputMode();
			// The running input mode is stopped first, then extension placement starts for this
			// entity.
			_inputManager.StartInputMode(new EnclosureExtensionInputMode(Owner));
		}

		void RemoveEnclosure(ContextMenuButton button)
		{
			// Checks run in order: contained animals block removal with a plain message; enclosure
			// objects with charges left, or an unfinished build, ask for confirmation; otherwise
			// removal happens at once.
			var moduleCon = Owner.GetModule<EnclosureContainerModule>();

			// Animals in the way
			if (moduleCon.GetContainedObjectsByModule<AnimalDataProvider>().Any())
			{
				_messageBus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("remove_enclosure_blocked_by_animals_content"), Loca.Get("remove_enclosure_blocked_by_animals_title")));
			}
			// Check for loose charges
			else if (moduleCon.GetContainedObjectsByModule<EnclosureObjectDataProvider>().Any(e => e.GetModule<EnclosureObjectDataProvider>().Data.Charges > 0))
			{
				// Only Yes commits the removal; No has a null callback, so choosing it leaves the
				// enclosure in place.
				var notificationButtonYes = new NotificationButton(Loca.Get("alert_button_yes"), delegate (INotification not) { CommitEntityRemoval(); }, NotificationButtonType.Standard);
				var notificationButtonNo = new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard);
				var notification = new ShowTextMessage(this, Loca.Get("remove_enclosures_loose_charges_content"), Loca.Get("remove_enclosures_loose_charges_title"), string.Empty, new NotificationButton[] { notificationButtonYes, notificationButtonNo });
				_messageBus.Publish<ShowPopupMessage>(notification);
			}
			// Enclosure is still being built
			else if (Owner.GetModule<EntityConstructionModule>().UnderConstruction)
			{
				var notificationButtonYes = new NotificationButton(Loca.Get("alert_button_yes"), delegate (INotification not) { CommitEntityRemoval(); }, NotificationButtonType.Standard);
				var notificationButtonNo = new NotificationButton(Loca.Get("alert_button_no"), null, NotificationButtonType.Standard);
				var notification = new ShowTextMessage(this, Loca.Get("remove_entity_under_construction_content"), Loca.Get("remove_entity_under_construction_title"), string.Empty, new NotificationButton[] { notificationButtonYes, notificationButtonNo });
				_messageBus.Publish<ShowPopupMessage>(notification);
			}
			else
			{
				CommitEntityRemoval();
			}
		}

		/// <summary>
		/// The zookeeper is released first so no employee stays linked to an enclosure id that is
		/// about to disappear.
		/// </summary>
		public override void CommitEntityRemoval()
		{
			// Release an assigned zookeeper before the enclosure is removed
			DismissZookeeper(null);

			base.CommitEntityRemoval();
		}
		#endregion

		protected override RemoveEntityCommand RemoveEntityCommand()
		{
			// Removal is sent under the fixed action name "removeEnclosure", unlike create and
			// update, which use the fields set in the constructor.
			return new RemoveEnclosureCommand("removeEnclosure", this);
		}

		protected override UpdateEntityCommand CreateUpdateCommand()
		{
			return new UpdateEnclosureCommand(updateAction, this);
		}
	}
}
