namespace GalsaNia.Quatatia.Input
{
	using GalsaNia.Quatatia.Input.Scripts;

	/// <summary>
	/// Indicates that the input handler is my own and need my own UI.
	/// </summary>
	public interface ICommittableInputMode
	{
		/// <summary>
		/// Sets the button provider that is used to forward callbacks
		/// </summary>
		/// <value>The button provider.</value>
		PlacementButtonProvider ButtonProvider { set; }
	}
}
