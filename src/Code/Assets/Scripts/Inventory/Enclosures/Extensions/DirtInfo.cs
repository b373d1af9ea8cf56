/*
 * Holds two cell collections, one for simple dirt, one for heavy dirt.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Enclosures
{
	public class DirtInfo
	{
		public DirtInfo()
		{
		}

		public IEnumerable<Cell> SimpleDirt { get; set; }
		public IEnumerable<Cell> HeavyDirt { get; set; }
	}
}
