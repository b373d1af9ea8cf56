/*
 * Serializable integer margins for the four sides.
 */
namespace GalsaNia.Quatatia.Helper
{
	using System;
	
	[Serializable]
	public struct Margin
	{
		public int Top;
		public int Bottom;
		public int Left;
		public int Right;
	}
}
