/*
 * Kinds of employee work with fixed values; Unknown is last, at 6.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
	using System;
	
	[Serializable]
	public enum EmployeeWorkType
	{
		Waste = 0,
		Wastebin = 1,
		Water = 2,
		SatisfyNeedFood = 3,
		SatisfyNeedCare = 4,
		SatisfyNeedPlay = 5,
		Unknown = 6
	}
}
