namespace GalsaNia.Quatatia.Input.ContextMenu
{
	public enum ContextMenuButtonPriority
	{
		//NOTE: negative values lead to "first" execution

		Highest = -5,
		VeryHigh = -4,
		High = -3,

		/// <summary>
		/// Normal is -1, not 0, so it still sorts before every positive priority.
		/// </summary>
		Normal = -1,

		Low = +3,
		VeryLow = +4,
		Lowest = +5,
	}
}
