/*
 * Construction plan as a product extension: a settable object id, a category and placement XP.
 */
namespace GalsaNia.Quatatia.Modules.Construction
{
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.ValueObjects.ExtensionData;

	public interface IConstructionPlan : IProductTemplateExtension, IExtensionData
	{
		string ObjectId { get; set; }

		ConstructionCategory Category { get; }

		int PlacementXp { get; }
	}
}
