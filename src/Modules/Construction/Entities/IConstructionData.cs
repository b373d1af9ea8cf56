/*
 * Holds a settable completion time, as EpochTime, for something under construction.
 */
namespace GalsaNia.Quatatia.Modules.Construction.Entities
{
	using GalsaNia.Quatatia.Helper;

	public interface IConstructionData
	{
		EpochTime CompletionTime{ get; set; }
	}
}
