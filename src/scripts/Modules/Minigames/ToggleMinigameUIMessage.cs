/*
 * Bus message, sent with the game as its sender, that asks the MinigameUI matching the game's Type
 * to show or hide.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class ToggleMinigameUIMessage : MessageBase
    {
        public IMinigame Game { get; private set; }
        public bool Show { get; private set; }

        public ToggleMinigameUIMessage(IMinigame game, bool show) : base(game)
        {
            Game = game;
            Show = show;
        }
    }
}
