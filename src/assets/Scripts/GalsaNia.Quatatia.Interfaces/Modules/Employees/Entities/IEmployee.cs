/*
 * Employee record: id, settable enclosure and team ids, template id and work log list.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using System.Collections.Generic;

	public interface IEmployee
	{
		MongoId Id{ get; }

		MongoId EnclosureId { get; set; }

		string TemplateId { get; }

		List<VOEmployeeWork> WorkLog { get; }

		MongoId EmployeeTeamId{ get; set; }
	}
}
