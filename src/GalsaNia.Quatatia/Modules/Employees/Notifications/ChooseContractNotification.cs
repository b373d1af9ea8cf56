/*
 * Shows a popup that lists contract choices for one employee team and slot, and publishes a hire
 * or extend message when one is picked. ProcessData copies the incoming data onto the labels, the
 * team image and private fields. Init reads two of those values, TeamImage.Template and
 * _extendContract, to build the list. For a new hire the list starts with matching warehouse
 * products, and the three fixed 7, 30 and 90 day contracts are always appended. The list provider
 * calls UpdateContractButton for each entry to set its discount. OnHireEmployee closes the popup
 * and publishes HireEmployeeMessage or ExtendEmployeeContractMessage, depending on the extend
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Employees.Commands;
using GalsaNia.Quatatia.Modules.Employees.Messages;
using GalsaNia.Quatatia.Modules.Employees.Scripts;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.ValueObjects.ExtensionData;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Notifications {
    public class ChooseContractNotificationData : BaseNotificationData {
        public override PopupPriority Priority {
            get{ return PopupPriority.PRIORITY_NORMAL; }
        }
        public VOEmployeeTeamTemplate EmployeeTeamTemplate { get; set; }
        public VOEmployeeSlot EmployeeSlot { get; set; }
        /// <summary>
        /// True sends both the list building and OnHireEmployee down the extend path; false means a
        /// fresh hire or a rehire.
        /// </summary>
        public bool ExtendContract { get; set; }
        public NotificationButton.NotificationDelegate OnClose { get; set; }

        public override WindowMode WindowMode {
            get { return WindowMode.ShowBalance; }
        }
    }

    public class ChooseContractNotification : AbstractNotification<ChooseContractNotificationData> {

        public Text Title;
        public Text Content;
        public ListConfig ContractButtonList;
        
        /// <summary>
        /// These same three instances are appended on every Init call. They have no Product, so
        /// UpdateContractButton prices them by HireDays alone.
        /// </summary>
        private List<ContractData> _baseContracts = new List<ContractData>() { 
            new ContractData() {HireDays = 7}, 
            new ContractData() {HireDays = 30}, 
            new ContractData() {HireDays = 90} 
        };

        /// <summary>
        /// Created on the first Init call and reused on later ones, so the delegate is wired only
        /// once.
        /// </summary>
        private ListProvider<ContractData, HireEmployeeButtonViewModel> _employeeTemplateContentProvider;
        
        public EmployeeTeamImage TeamImage;
        private VOEmployeeSlot _employeeSlot;
        private bool _extendContract;

        private IEmployeeManager _employeeManager;
        private IProductManager _products;

        protected override void ProcessData(ChooseContractNotificationData data) {
            Title.text = data.Title;
            Content.text = data.Content;
            _onClose = data.OnClose;
            // Assigning Template makes EmployeeTeamImage refresh its icons at once, and Init later
            // reads the team Id from it.
            TeamImage.Template = data.EmployeeTeamTemplate;
            _employeeSlot = data.EmployeeSlot;
            _extendContract = data.ExtendContract;
        }

        /// <summary>
        /// Sets the discount shown on one contract button from the extend flag, the product and
        /// HireDays. A null entry leaves DiscountPercent untouched.
        /// </summary>
        private void UpdateContractButton(HireEmployeeButtonViewModel comp, ContractData data) {

            comp.Contract = data;
            comp.EmployeeTeamTemplate = TeamImage.Template;
            comp.ExtendContract = _extendContract;

            // New hire: a product-backed entry gets 100 percent whatever its duration. Otherwise
            // 90 or more days uses the 90-day constant, 30 to 89 uses the 30-day constant, and
            // anything shorter gets 0. For example, 45 days takes the 30-day constant.
            if (!_extendContract && data != null) {
                if (data.Product != null) {
                    comp.DiscountPercent = 100;
                }
                else if (data.HireDays >= 90) {
                    comp.DiscountPercent = _serviceLocator.GetService<Services.IGameConstants>().GetNumber("employee_discount_90_days");
                }
                else if (data.HireDays >= 30) {
                    comp.DiscountPercent = _serviceLocator.GetService<Services.IGameConstants>().GetNumber("employee_discount_30_days");
                }
                else {
                    comp.DiscountPercent = 0;
                }
            }
            else if (data != null) {
                // Extend: Product is not checked here, and every duration gets a constant. For
                // example, 7 days falls through to the 7-day extend constant.
                if (data.HireDays >= 90) {
                    comp.DiscountPercent = _serviceLocator.GetService<Services.IGameConstants>().GetNumber("employee_extend_discount_90_days");
                }
                else if (data.HireDays >= 30) {
                    comp.DiscountPercent = _serviceLocator.GetService<Services.IGameConstants>().GetNumber("employee_extend_discount_30_days");
                }
                else {
                    comp.DiscountPercent = _serviceLocator.GetService<Services.IGameConstants>().GetNumber("employee_extend_discount_7_days");
                }
            }
        }

        protected override void registerServices() {
            base.registerServices();

            // Both managers are used later, the product manager in Init and the employee manager
            // in OnHireEmployee.
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
            _products = _serviceLocator.GetService<IProductManager>();
        }

        protected override void Init() {
            base.Init();

            //Content List
            if (_employeeTemplateContentProvider == null) {
                _employeeTemplateContentProvider =
                    new ListProvider<ContractData, HireEmployeeButtonViewModel>(ContractButtonList) {
                        UpdateDelegate = UpdateContractButton
                    };
            }

            List<ContractData> items = new List<ContractData>();

            // Extending offers only the base contracts; product entries are collected only for a
            // new hire.
            if (!_extendContract) {
                IEnumerable<IUserProduct> products = _products.GetWarehouse().GetProducts();
                IEnumerable<IUserProduct> employeesProducts =
                    products.Where(e => e.ProductTemplate.HasExtensionData<SpecialProductEmployee>());
                foreach (IUserProduct employee in employeesProducts) {
                    // A product is offered only while its count is positive and its
                    // SpecialProductEmployee data names this popup's team. Its HireDuration
                    // becomes the contract length.
                    if (employee.Count > 0) {
                        SpecialProductEmployee specialProduct =
                            employee.ProductTemplate.GetExtensionData<SpecialProductEmployee>();
                        if (specialProduct.EmployeeTeamId == TeamImage.Template.Id) {
                            items.Add(new ContractData()
                            {
                                HireDays = specialProduct.HireDuration,
                                Product = employee,
                            });
                        }
                    }
                }   
            }
            
            // Product entries come first in the list and the base contracts follow.
            items.AddRange(_baseContracts);
            _employeeTemplateContentProvider.UpdateData(items);
            
            
        }

        


        protected override void LateInit() {
            base.LateInit();
        }

        /// <summary>
        /// The popup closes before the message goes out. The button supplies the price, the
        /// contract length and, for a hire, the product.
        /// </summary>
        public void OnHireEmployee(HireEmployeeButtonViewModel hireEmployeeButton) {
            Close();
            if (!_extendContract) {
                _bus.Publish(new HireEmployeeMessage(this, _employeeSlot, hireEmployeeButton.EmployeeTeamTemplate,
                    hireEmployeeButton.PriceConfig.Price as VOPrice, hireEmployeeButton.Contract.HireDays,
                    hireEmployeeButton.Contract.Product));
            }
            else {

                // Extending looks up the team currently in the slot and sends no product, so
                // product contracts play no part here.
                _bus.Publish(new ExtendEmployeeContractMessage(this,
                    _employeeManager.GetEmployeeTeamForSlot(_employeeSlot),
                    hireEmployeeButton.PriceConfig.Price as VOPrice, hireEmployeeButton.Contract.HireDays));
            }
        }
    }
}
