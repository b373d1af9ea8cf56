/*
 * Drives a hire or extend button for an employee team contract. Every property setter re-runs
 * Refresh, which hides the whole object until both a team template and a contract are set. Refresh
 * works out the shown price from the template's per-day price, the contract's hire days and the
 * discount. It also sets the discount badge, picks hire or extend text, and swaps between the
 * standard and free buttons when the discount is exactly 100. A click passes this whole view model
 * upward, so a parent can read the contract, template, discount and extend flag from it.
 */
using GalsaNia.Quatatia.Modules.Employees.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Employees.Scripts
{
    public class HireEmployeeButtonViewModel : ViewModelBehavior
    {
        public PriceDisplayConfig PriceConfig;
        public Text ButtonText;
        public Text DiscountText;
        public Button StandardButton;
        public Button FreeEmployeeButton;

        private float _discountPercent;
        private ContractData _contract;
        private bool _extendContract;
        private VOEmployeeTeamTemplate _employeeTeamTemplate;
        private IGameConstants _gameConstants;

        public float DiscountPercent
        {
            get { return _discountPercent; }
            set
            {
                _discountPercent = value;
                Refresh();
            }
        }

        public ContractData Contract
        {
            get { return _contract; }
            set
            {
                _contract = value;
                Refresh();
            }
        }

        public bool ExtendContract
        {
            get { return _extendContract; }
            set
            {
                _extendContract = value;
                Refresh();
            }
        }

        public VOEmployeeTeamTemplate EmployeeTeamTemplate
        {
            get { return _employeeTeamTemplate; }
            set
            {
                _employeeTeamTemplate = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            // Setters can run in any order, so the button stays hidden until both required values
            // have arrived.
            if(EmployeeTeamTemplate == null || _contract == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (PriceConfig != null)
            {
                if (_contract.Product != null)
                {
                    // A contract that has a product gets no computed price, and the price display
                    // receives null.
                    PriceConfig.Price = null;
                }
                else
                {
                    // A new VOPrice is built so the multiplication and discount below leave the
                    // template's own price unchanged.
                    var priceCopy = new VOPrice(EmployeeTeamTemplate.Price.Amount, EmployeeTeamTemplate.Price.Currency);
                    // Example: 10 per day for 30 hire days gives 300. The floored product is cast
                    // to uint.
                    priceCopy.Amount = (uint) Mathf.Floor(priceCopy.Amount * Contract.HireDays);

                    if(_discountPercent > 0)
                    {
                        // Example: 300 at 15 percent is 300 - 300 / 100 * 15 = 255. The floor
                        // rounds any fractional result down before the uint cast.
                        priceCopy.Amount = (uint)Mathf.Floor(priceCopy.Amount - (float)priceCopy.Amount / 100 * _discountPercent);
                    }

                    PriceConfig.Price = priceCopy;
                }
            }

            if (DiscountText != null)
            {
                // Exactly 100 counts as free. The badge shown or hidden is the parent object of
                // DiscountText.
                if (_discountPercent == 100)
                {
                    DiscountText.text = Loca.Get("lbl_for_free");
                    DiscountText.transform.parent.gameObject.SetActive(true);
                }
                else if (_discountPercent > 0)
                {
                    DiscountText.text = "-"+_discountPercent+"%";
                    DiscountText.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    DiscountText.transform.parent.gameObject.SetActive(false);
                }
            }
            
            if (ButtonText != null)
            {
                if(!_extendContract)
                {
                    ButtonText.text = Loca.Get("hire_button_text", "days", _contract.HireDays.ToString());
                }else
                {
                    ButtonText.text = Loca.Get("extend_button_text", "days", _contract.HireDays.ToString());
                }
            }

            if(FreeEmployeeButton != null)
            {
                // These two checks are exact opposites, so only one of the two buttons is visible
                // at a time.
                FreeEmployeeButton.gameObject.SetActive(_discountPercent == 100);
            }
            if (StandardButton != null)
            {
                StandardButton.gameObject.SetActive(_discountPercent != 100);
            }

            // Reactivated last, because an earlier Refresh may have hidden this object.
            gameObject.SetActive(true);
        }
        
        protected override void registerServices()
        {
            base.registerServices();
            _gameConstants = _serviceLocator.GetService<IGameConstants>();
        }

        public void OnClick()
        {
            gameObject.SendMessageUpwards("OnHireEmployee", this);
        }
    }
}
