/*
 * Rarity rule: a float chance, a fixed amount and the product rarity.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Items.Products;

	public interface IBoosterRarity
	{
		float Chance{ get; }
		
		int FixedAmount{ get; }
		
		ProductRarity Rarity{ get; }
	}
}
