/*
 * Bus message asking for the game to end, carrying the kind of termination, an optional web error
 * and whether a popup should be shown.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.WebServices;

namespace GalsaNia.Quatatia.Modules.Error
{
    public class TerminateGameMessage : MessageBase
    {
        public TerminateGameMessage(object sender, TerminateError type, WebError error, bool showPopup = true)
            : base(sender)
        {
            ErrorType = type;
            Error = error;
            ShowPopup = showPopup;
        }

	    /// <summary>
	    /// With this constructor Error stays null; ShowPopup defaults to true in both constructors.
	    /// </summary>
	    public TerminateGameMessage(object sender, TerminateError type, bool showPopup = true)
            : base(sender)
		{
			ErrorType = type;
            ShowPopup = showPopup;
		}

		public WebError Error       { get; set; }
		public TerminateError ErrorType { get; set; }
        public bool ShowPopup { get; set;}
	}
}
