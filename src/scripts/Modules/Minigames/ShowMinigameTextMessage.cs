/*
 * Bus message carrying a text for a minigame to show, fixed at construction.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class ShowMinigameTextMessage : MessageBase
    {
        public string Text { get; private set; }

        public ShowMinigameTextMessage(object sender, string text) : base(sender)
        {
            Text = text;
        }
    }
}
