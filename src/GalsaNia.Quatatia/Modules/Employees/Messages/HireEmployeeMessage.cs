/*
 * Carries one hire request: the target slot, the team template, the price, the contract days and
 * an optional product. EmployeeManager treats a product with a count above zero as a free hire and
 * then ignores price and days; otherwise it builds a paid hire request from them.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    public class HireEmployeeMessage : MessageBase
    {
        //===========================================================================
	    public HireEmployeeMessage(object sender, VOEmployeeSlot employeeSlot, VOEmployeeTeamTemplate employeeTeamTemplate, VOPrice price, int days, IUserProduct product = null) : base(sender)
	    {
		    EmployeeSlot = employeeSlot;
		    EmployeeTeamTemplate = employeeTeamTemplate;
		    Price = price;
		    Days = days;
		    Product = product;
	    }

	    public VOEmployeeSlot EmployeeSlot { get; private set; }
	    public VOEmployeeTeamTemplate EmployeeTeamTemplate { get; private set; }
	    public VOPrice Price { get; private set; }
	    public int Days { get; private set; }
	    /// <summary>
	    /// Null by default, which sends the request down the paid path.
	    /// </summary>
	    public IUserProduct Product { get; private set; }
    }
}
