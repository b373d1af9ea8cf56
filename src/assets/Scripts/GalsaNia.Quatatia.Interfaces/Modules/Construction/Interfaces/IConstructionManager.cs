/*
 * Looks up a construction plan by object id string.
 */
namespace GalsaNia.Quatatia.Modules.Construction
{
	public interface IConstructionManager
	{
		IConstructionPlan GetPlanForObject(string objectId);
	}
}
