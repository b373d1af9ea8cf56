/*
 * Avatar equipment slots with explicit values 0 to 5, so stored numbers stay stable if members are
 * reordered.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	public enum EquipmentType
	{
		Hair = 0,
		Headdress = 1,
		UpperClothes = 2,
		LowerClothes = 3,
		Shoes = 4,
		Skin = 5
	}
}
