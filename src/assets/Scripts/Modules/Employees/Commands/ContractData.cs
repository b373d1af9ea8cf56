using GalsaNia.Quatatia.Modules.Items.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tutorial.Commands;
using GalsaNia.Quatatia.Repository;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Core.Service;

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
