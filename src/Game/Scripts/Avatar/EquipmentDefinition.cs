/*
 * Holds the male and female skin prefab names and the resource pack for one equipment group.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	public class EquipmentDefinition
	{
		public string MaleSkin { get; set; }
		public string FemaleSkin { get; set; }
		public string ResourcePack { get; set; }

	}
}
