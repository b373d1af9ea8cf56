/*
 * Holds a user product and a number of hire days as two public fields, with an empty constructor.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Employees.Notifications
{
    public class ContractData
    {
        public IUserProduct Product;
        public int HireDays;

        public ContractData()
        {
        }
    }
}
