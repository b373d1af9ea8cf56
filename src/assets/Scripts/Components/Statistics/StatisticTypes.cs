/*
 * String keys under which statistic values are stored. Some constants are full keys; the ones
 * beginning with an underscore have the form of suffixes, like the two private ones that the
 * helper methods append to an id. The helpers build composed keys, lower-casing every part except
 * the product id.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Statistics
{
	public class StatisticTypes
	{
		/// <summary>
		/// Key for statistics whose type cannot be identified.
		/// </summary>
		public const string UNKNOWN = "unknown";
		
		public const string TYPE_BUILT                      = "_built";
		public const string TYPE_ENCLOSURE_EXTENSIONS_USED  = "enclosure_extensions_used";
		public const string TYPE_PARK_EXTENDED              = "park_extended";
		public const string TYPE_FRIENDS_HELPED             = "friends_helped";
		public const string TYPE_BOOSTER_OPENED             = "booster_opened";
		public const string TYPE_ANIMALS_BRED               = "_bred";
		public const string TYPE_TOTAL_ANIMALS_BRED         = "animals_bred";
		public const string TYPE_ANIMAL_BREEDING_BONUS      = "_breeding_bonus";
		public const string TYPE_FINISHED                   = "_finished";
		public const string TYPE_MINIGAME_FINISHED          = "_minigame_finished";
		public const string TYPE_WASTE_COLLECTED            = "waste_collected";
		public const string TYPE_PLANTS_WATERED             = "plants_watered";
		public const string TYPE_DAYS_PLAYED                = "days_played";
		public const string TYPE_ALL_EMPLOYEES_DAYS_HIRED   = "all_employees_days_hired";
		public const string TYPE_ANIMALS_FREED              = "_freed";
		public const string TYPE_ANIMALS_FREED_ADULT        = "_freed_adult";
		public const string TYPE_ANIMALS_FREED_BABY         = "_freed_baby";
		public const string TYPE_PRODUCTS_SOLD              = "_sold";
		public const string TYPE_FRIEND_INVITES             = "friend_invites";
		public const string TYPE_PHOTOS_SHARED              = "photos_shared";
		public const string TYPE_MONEY_COLLECTED_FROM_STORE = "money_collected_from_store";
		public const string TYPE_CASHBACK_PREMIUM_COUNT     = "cashback_premium_count";
		
		// ############
		// #      Upgradables
		// ############
		private const string TYPE_COLLECT                   = "_collected";
		/// <summary>
		/// Private, so it is only reachable through getProductConvertedField.
		/// </summary>
		private const string TYPE_CONVERTED                 = "_converted";
		public const string TYPE_UPGRADABLE_TYPE            = "_type_upgraded";
		public const string TYPE_UPGRADE                    = "_upgraded";
		public const string TYPE_UPGRADES_STARTED           = "upgrades_started";
		
		
		// ############
		// #      Collections
		// ############
		public const string TYPE_UNLOCKED                                 = "_unlocked";
		public const string TYPE_HARVEST_MATERIAL_SUPPLIER                = "_material_supplier_harvested";
		public const string TYPE_FISH_CATCHED                             = "_fish_catched";
		public const string TYPE_CONTAINER_OPENED                         = "_container_opened";
		public const string TYPE_CONTAINER_WITHOUT_KEY_OPENED             = "containers_opened_no_key";
		public const string TYPE_CONTAINER_WITH_KEY_OPENED                = "containers_opened_key";

		public const string TYPE_PROVIDER_TASKS_FINISHED    = "_tasks_finished";

		
		
		public const string TYPE_STATISTIC_SOCIAL_SCREENSHOTS                 = "social_screenshots";

		//Park Size
		public const string TYPE_MAX_INHABITANTS_IN_PARK = "max_inhabitants_in_park";

		/// <summary>
		/// Ends in an underscore, unlike the suffixes, so it has the shape of a prefix that a
		/// category name is appended to.
		/// </summary>
		public const string TYPE_PATTERN_CATEGORY_UNLOCKED = "pattern_category_unlocked_";

		/// <summary>
		/// For product id "apple" and a park type whose name is "Main", this gives
		/// "main_apple_collected"; the product id keeps its case.
		/// </summary>
		public static string getProductCollectedField(string productId, ParkType parkType)
		{
			return parkType.ToString().ToLower() +"_" + productId + TYPE_COLLECT;
		}

		
		/// <summary>
		/// Uses the enum member's name, lower-cased, so it builds the same key as the string
		/// overload given that name.
		/// </summary>
		public static string getCategoryCollectedField(ProductCategory category)
		{
			return getCategoryCollectedField(category.ToString().ToLower());
		}

		/// <summary>
		/// For "Fruit" this gives "category_fruit_collected"; a null category throws at ToLower.
		/// </summary>
		public static string getCategoryCollectedField(string category)
		{
			return "category_" + category.ToLower() + TYPE_COLLECT;
		}

		/// <summary>
		/// No prefix and no case change: "apple" gives "apple_converted".
		/// </summary>
		public static string getProductConvertedField(string productId)
		{
			return productId + TYPE_CONVERTED;
		}

			
	}
}
