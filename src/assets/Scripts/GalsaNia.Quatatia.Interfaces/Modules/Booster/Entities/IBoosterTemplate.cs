/*
 * Booster definition: base price, boosted items, name, description and content strings, two icons,
 * id, rarity rules and a price lookup by level.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Mongo;
	using GalsaNia.Quatatia.Payment;

	public interface IBoosterTemplate
	{
		IPrice BasePrice { get; }
		
		IBoostedItem[] Boosted { get; }

		string NameTranslation { get; }

		string DescriptionTranslation { get; }

		string ContentDescriptionTranslation { get; }

		string Icon { get; }

		string IconSmall { get; }

		MongoId Id { get; }

		IBoosterRarity[] Rarities { get; }

		/// <summary>
		/// Takes a level, unlike BasePrice, which takes none.
		/// </summary>
		IBasePrice GetPrice(int level);
	}
}
