/*
 * Employee team: contract time, member list, the two ids EmployeesTeamId and Id, and an expired
 * flag.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
	using GalsaNia.Quatatia.Helper;
	using GalsaNia.Quatatia.Modules.Mongo;
	using System.Collections.Generic;

	public interface IEmployeeTeam
	{
		EpochTime ContractTime { get; set; }

		List<VOEmployee> Employees { get; set; }

		MongoId EmployeesTeamId { get; set; }

		bool Expired { get; set; }

		MongoId Id { get; set; }
	}
}
