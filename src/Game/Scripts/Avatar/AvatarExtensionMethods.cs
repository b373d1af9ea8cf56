/*
 * Maps each equipment type to its pixel rectangle in the composed avatar texture.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using UnityEngine;

	public static class AvatarExtensionMethods
	{
		/// <summary>
		/// Returns x, y, width and height as SetPixels takes them. Hair (512, 512, 256, 512) covers
		/// columns 512-767 and rows 512-1023. UpperClothes and any other unlisted type use the
		/// default block.
		/// </summary>
		public static Vector4 GetTextureBounds(this EquipmentType type)
		{
			switch (type)
			{
				case EquipmentType.Hair:
					return new Vector4(512f, 512f, 256f, 512f);
				case EquipmentType.Headdress:
					return new Vector4(768f, 0f, 256f, 256f);
				case EquipmentType.LowerClothes:
					return new Vector4(0f, 0f, 512f, 512f);
				case EquipmentType.Shoes:
					return new Vector4(768f, 256f, 256f, 256f);
				case EquipmentType.Skin:
					return new Vector4(768f, 512f, 256f, 512f);
				default:
					return new Vector4(0f, 512f, 512f, 512f);
			}
		}
	}
}
