/*
 * Handles the effect of a special product that grants an employee team. HandleEffect asks the
 * employee manager for a free slot. If there is one, it publishes a popup to choose a contract for
 * the team template that matches EmployeeTeamId. If there is no free slot and no employee
 * building, a message offers a button that opens the shop filtered to the employee building
 * product. If the building exists but no slot is free, the message offers OK and a button that
 * opens the employee window.
 */
using System.Linq;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Shop.Scripts;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Employees
{
	[System.Serializable]
    public class SpecialProductEmployee : ISpecialProductInfo
    {
        public IProductTemplate ProductTemplate { get; set; }

        public string EmployeeTeamId { get; set; }

        public int HireDuration { get; set; }

        public void HandleEffect()
        {
            var manager = ServiceLocator.Instance.GetService<IEmployeeManager>();
            var bus = ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>();
            var shop = ServiceLocator.Instance.GetService<IShopManager>();

            var employeeSlot = manager.GetFreeEmployeeSlot();

            if (employeeSlot != null)
            {
                // The popup gets an empty button array. ExtendContract false marks this as a hire
                // rather than an extension, and the free slot found above is handed along.
                bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof (ChooseContractNotification),
                    new NotificationButton[0],
                    new ChooseContractNotificationData
                    {
                        Title = Loca.Get("popup_choose_contract_title"),
                        Content = Loca.Get("popup_choose_contract_content"),
                        EmployeeTeamTemplate = manager.TeamTemplates.GetTemplateByType(EmployeeTeamId),
                        EmployeeSlot = employeeSlot,
                        ExtendContract = false
                    })));
            }
            else if (manager.EmployeeBuildingInstance == null)
            {
                bus.Publish(new ShowTextMessage(this, Loca.Get("missing_employee_building_text"), Loca.Get("missing_employee_building_title"), "icon_attention",
                new NotificationButton[]
                {
                    new NotificationButton(Loca.Get("button_to_shop"), delegate(INotification btn)
                    {
                        // The filter keeps only shop items whose Id equals
                        // product_building_employees.
                        shop.OpenShop(new ShopWindowAction(null, items => items.Where(item => item.Id.Value.Equals("product_building_employees"))));
                    },
                    NotificationButtonType.Standard)
                }));
            }
            else
            {
                // Reached when no free slot was found although the employee building exists.
                bus.Publish(new ShowTextMessage(this, Loca.Get("no_free_employee_slot_text"), Loca.Get("no_free_employee_slot_title"), "icon_attention", new[]
                {
                    new NotificationButton(Loca.Get("alert_button_ok"), type: NotificationButtonType.Standard),
                    new NotificationButton(Loca.Get("goto_employee_window"), btn =>
                    {
                        manager.ShowEmployeeWindow();
                    }, NotificationButtonType.Standard)
                }));
            }
        }
    }
}
