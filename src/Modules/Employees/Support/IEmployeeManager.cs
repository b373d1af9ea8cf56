/*
 * Employee teams are tied to slots. The manager holds team templates and the team list, maps teams
 * and slots both ways, and finds a free slot. It spawns whole teams or single employees as game
 * entities, removes teams and their entities, logs work and opens the employee window.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
	using GalsaNia.Core.Game.Entities;
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Park.Factories;
	using System.Collections.Generic;
	using UnityEngine;

	public interface IEmployeeManager 
	{
		GameEntity EmployeeBuildingInstance { get; }

		TemplateRepository<VOEmployeeTeamTemplate> TeamTemplates { get; }

		List<VOEmployeeTeam> EmployeeTeams { get; }

		GameEntity GetEmployeeEntity(MongoId employeeId);

		IEnumerable<VOEmployeeTemplate> GetTemplates();

		IEnumerable<IEmployee> GetEmployees();

		/// <summary>
		/// Separate from RemoveEmployeeEntities, which takes the same team argument.
		/// </summary>
		void RemoveEmployee(VOEmployeeTeam employeeTeam);

		void RemoveEmployeeEntities(VOEmployeeTeam employeeTeam);

		VOEmployeeTeam GetEmployeeTeamForSlot(VOEmployeeSlot slot);

		VOEmployeeSlot GetFreeEmployeeSlot();

		VOEmployeeSlot GetSlotForEmployee(VOEmployeeTeam employeeTeam);

		/// <summary>
		/// randomPosition defaults to false here and in SpawnEmployee.
		/// </summary>
		GameEntity SpawnEmployeeTeam(VOEmployeeTeam employeeTeam, bool randomPosition = false);

		GameEntity SpawnEmployee(VOEmployee data, bool randomPosition = false);

        /// <summary>
        /// amount defaults to 1; collectedXP is given on each call together with the work type.
        /// </summary>
        void UpdateWorkLog(IEmployee employee, EmployeeWorkType workType, int collectedXP, int amount = 1);


		void ShowEmployeeWindow (EmployeeWindowAction action = null);
	}
}
