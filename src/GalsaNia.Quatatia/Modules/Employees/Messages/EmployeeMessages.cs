using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Employees.Messages
{
    #region Messages

    /// <summary>
    /// Message for EmployeesChanged.
    /// </summary>
    public class EmployeesChangedMessage : MessageBase
    {
        //===========================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeesChangedMessage"/> class.
        /// </summary>
        /// <param name="sender">The object which sent the message.</param>
        public EmployeesChangedMessage(object sender) : base(sender)
        {
        }
    }
    /// <summary>
    /// Message for EmployeeHired.
    /// </summary>
    public class EmployeeHiredMessage : MessageBase
    {
        //===========================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="EmployeeHiredMessage"/> class.
        /// </summary>
        /// <param name="sender">The object which sent the message.</param>
        /// <param name="employeeEntity">The hired employee entity.</param>
        public EmployeeHiredMessage(object sender, GameEntity employeeEntity) : base(sender)
        {
            // The window checks this entity for a ZookeeperModule to decide whether to close and
            // assign or place it.
            EmployeeEntity = employeeEntity;
        }

        /// <summary>
        /// Gets the employee entity.
        /// </summary>
        /// <value>The employee entity.</value>
        public GameEntity EmployeeEntity { get; private set; }
    }

    /// <summary>
    /// Requests a contract extension for an existing team at the given price.
    /// </summary>
    public class ExtendEmployeeContractMessage : MessageBase
    {
	    public ExtendEmployeeContractMessage(object sender, VOEmployeeTeam employeeTeam, VOPrice price, int days) : base(sender)
	    {
		    EmployeeTeam = employeeTeam;
		    Price = price;
		    // Days is stored as passed; no range is checked here.
		    Days = days;
	    }

	    /// <summary>
	    /// Properties are set only in the constructor, so handlers see the values the sender
	    /// published.
	    /// </summary>
	    public VOEmployeeTeam EmployeeTeam { get; private set; }
	    public VOPrice Price { get; private set; }
	    public int Days { get; private set; }
    }

    #endregion Messages
}
