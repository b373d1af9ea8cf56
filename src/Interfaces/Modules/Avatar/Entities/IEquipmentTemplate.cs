/*
 * Describes an equipment item as a product template extension: its slot type, a settable group id
 * and a color.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using GalsaNia.Quatatia.Modules.Items.Products;
	using GalsaNia.Quatatia.ValueObjects.ExtensionData;
	using UnityEngine;

	public interface IEquipmentTemplate : IProductTemplateExtension, IExtensionData
	{
		EquipmentType Type { get; }

		string GroupId { get; set; }

		Color Color { get; }
	}
}
