/*
 * Mutable description of one level by name, position, and caching and shadow flags; ForceShadow
 * starts false.
 */
namespace GalsaNia.Quatatia.Park
{
	public class LevelInfo
	{
		public LevelInfo()
		{
			ForceShadow = false;
		}
		public string Name { get; set; }
		public int PosX { get; set; }
		public int PosY { get; set; }
		public int PosZ { get; set; }
		public bool Cache { get; set; }
		public bool ForceShadow { get; set; }
	}
}
