/*
 * Carries the enclosure an employees window was opened for, so a newly hired zookeeper is assigned
 * to it.
 */
using GalsaNia.Quatatia.Modules.Windows;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeWindowAction : BaseWindowAction
	{
		public EmployeeWindowAction(Enclosures.EnclosureDataProvider enclosure)
		{
			Enclosure = enclosure;
		}

        public Enclosures.EnclosureDataProvider Enclosure { get; private set; }
	}
}
