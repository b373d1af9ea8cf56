namespace GalsaNia.Quatatia.Helper
{
	/// <summary>
	/// Service with <c>Ensured</c> flag, which sets with the first millisecond after 00:00.
	/// <example>
	/// Example of such service is ServerTime service, which count hours between two activities.
	/// Every hour , the <c>Ensured</c> will be false.
	/// </example>
	/// </summary>
	public interface IEnsuredService
	{
		/// <summary>
		/// Read-only; implementations decide when it changes, and callers only observe it.
		/// </summary>
		bool Ensured { get; }
	}
}
