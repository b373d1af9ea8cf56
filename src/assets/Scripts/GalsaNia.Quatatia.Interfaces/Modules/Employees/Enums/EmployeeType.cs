/*
 * Employee kinds with fixed values 0 to 2. Unlike its sibling enums it has no StringEnumConverter,
 * so Json.NET writes numbers by default.
 */
namespace GalsaNia.Quatatia.Modules.Employees
{
	using System;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	[Serializable]
	public enum EmployeeType
	{
		Gardener = 0,
		Garbageman = 1,
		Zookeeper = 2
	}
}
