/*
 * Boosters are handled by template id: the manager lists and looks up templates, adds and counts
 * boosters, rolls items for a level and opens boosters. It reveals single items and redeems a
 * whole booster, and also exposes the key product and the key amount.
 */
namespace GalsaNia.Quatatia.Modules.Booster
{
	using GalsaNia.Quatatia.Modules.Items;
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.Modules.Mongo;
	using System.Collections.Generic;

	public interface IBoosterManager
	{
		IEnumerable<IBoosterTemplate> Templates { get; }

		IBooster AddBooster(string templateId);
		
		int GetBoosterAmount(string templateId);
		
		IEnumerable<VOBoosterItem> RollBoosterItems(int level, string templateId);
		
		void OpenBooster(string templateId);
		
		void RevealItem(IBooster booster, IBoosterItem item);
		
		/// <summary>
		/// Takes the booster itself, while OpenBooster takes a template id.
		/// </summary>
		void RedeemItems(IBooster _booster);

		int GetKeyAmount();

		IProductTemplate GetKeyProduct();

		IBoosterTemplate GetTemplate(string templateId);
	}
}
