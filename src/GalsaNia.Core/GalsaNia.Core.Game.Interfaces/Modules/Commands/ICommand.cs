namespace GalsaNia.Quatatia.Modules.Commands
{
	using System.Collections.Generic;

	public interface ICommand
	{
		/// <summary>
		/// TransferData holds untyped values, so readers must cast each entry to the type its key
		/// expects.
		/// </summary>
		void Execute(); // is used as invoke method, since doService would be confusing

		string CommandName { get; }

		Dictionary<string, object> TransferData { get; }
	}
}
