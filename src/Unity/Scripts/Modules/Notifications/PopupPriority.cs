namespace GalsaNia.Quatatia.Modules.Notifications
{
	/// <summary>
	/// Enum for popup priority levels
	/// </summary>
	public enum PopupPriority
	{
		/// <summary>
		/// The priority error
		/// </summary>
		PRIORITY_ERROR = 100,
		/// <summary>
		/// The priority normal
		/// </summary>
		PRIORITY_NORMAL = 80
	}
}
