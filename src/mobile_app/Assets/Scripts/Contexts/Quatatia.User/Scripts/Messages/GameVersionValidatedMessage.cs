/*
 * Bus message carrying the server's answer on the game version, published by LoginManager.
 */
namespace GalsaNia.Quatatia.User.Messages
{
	using GalsaNia.Core.Messages;

	public class GameVersionValidatedMessage : MessageBase
	{
		public GameVersionValidatedMessage(object sender, bool versionValid) : base(sender)
		{
			VersionValid = versionValid;
		}

		public bool VersionValid { get; private set; }
	}
}
