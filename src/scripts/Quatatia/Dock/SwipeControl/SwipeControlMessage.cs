/*
 * Bus message asking the swipe control system to block every swipe list or to release them, chosen
 * by the Type string constants.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Helper
{
    public class SwipeControlMessage : MessageBase
    {
        public const string BLOCK_SWIPECONTROLS = "block";
        public const string RELEASE_SWIPECONTROLS = "release";

        public SwipeControlMessage(object sender, string type) : base(sender)
        {
            Type = type;
        }

        public string Type { get; set; }
    }
}
