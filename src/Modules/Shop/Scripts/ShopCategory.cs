/*
 * Maps enclosure, decoration and building types to shop categories, with unmatched values giving
 * All. It also defines the serializable category button, which carries its sub-categories and a
 * parent category that is set only at runtime.
 */
using System;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Shop
{
    public static class ShopCategoryUtil {
		/// <summary>
		/// This overload is an extension method on EnclosureType, unlike the two below, which are
		/// called directly.
		/// </summary>
		public static ShopCategory GetCategory(this EnclosureType enclosureType)
		{
			switch (enclosureType)
			{
				case EnclosureType.Forest:
					return ShopCategory.Forest;
				case EnclosureType.Grass:
					return ShopCategory.Grass;
				case EnclosureType.Jungle:
					return ShopCategory.Jungle;
				case EnclosureType.Mountain:
					return ShopCategory.Mountain;
				case EnclosureType.Savanna:
					return ShopCategory.Savanna;
				case EnclosureType.Steppe:
					return ShopCategory.Steppe;
				default:
					return ShopCategory.All;
			}
		}

		public static ShopCategory GetCategory(DecorationSubType decorationType)
		{
			switch (decorationType)
			{
				case DecorationSubType.Border:
					return ShopCategory.Border;
				case DecorationSubType.Bush:
					return ShopCategory.Bush;
				case DecorationSubType.Flower:
					return ShopCategory.Flower;
				case DecorationSubType.Special:
					return ShopCategory.Special;
				case DecorationSubType.Tree:
					return ShopCategory.Tree;
				case DecorationSubType.Toilet:
					return ShopCategory.Toilet;
				default:
					return ShopCategory.All;
			}
		}

		/// <summary>
		/// The guarded case patterns behave as plain value comparisons. Breeding, employee and
		/// trade share Feature, and the ticket office gets None rather than falling through to All.
		/// </summary>
		public static ShopCategory GetCategory(BuildingType buildingType)
		{
			switch (buildingType)
			{
				case BuildingType t when t == BuildingType.BREEDING:
					return ShopCategory.Feature;
				
				case BuildingType t when t == BuildingType.EMPLOYEE:
					return ShopCategory.Feature;

				case BuildingType t when t == BuildingType.STORE:
					return ShopCategory.Shop;

				case BuildingType t when t == BuildingType.TICKET_OFFICE:
					// currently there is no category for that
					return ShopCategory.None;

				case BuildingType t when t == BuildingType.TRADE:
					return ShopCategory.Feature;

				case BuildingType t when t == BuildingType.WASTE_BIN:
					return ShopCategory.Wastebin;

				default:
					return ShopCategory.All;
			}
		}
	}

	/// <summary>
	/// Category and SubCategories are serialized for editing, while ParentCategory is excluded and
	/// must be filled at runtime.
	/// </summary>
	[Serializable]
	public class ShopCategoryButton
	{
		public ShopCategory Category;
		/// <summary>
		/// ShopCategoryViewModel plays the click sound only when this array is non-null and empty.
		/// </summary>
		public ShopCategory[] SubCategories;

		[NonSerialized]
		public ShopCategory? ParentCategory = null;
	}
}
