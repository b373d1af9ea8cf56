/*
 * Carries the options for opening the friends window: which friend to select first, and whether to
 * open that friend's messages.
 */
using GalsaNia.Quatatia.Modules.Windows;
namespace GalsaNia.Quatatia.Modules.Friends.Scripts
{
    public class FriendsWindowAction : BaseWindowAction
    {
        public FriendsWindowAction(IFriend selectedFriend, bool showMessages)
        {
            this.SelectedFriend = selectedFriend;
            this.ShowMessages = showMessages;
        }
        /// <summary>
        /// The setter is public because FriendsWindow clears this value after using it once.
        /// </summary>
        public IFriend SelectedFriend { get; set; }
        public bool ShowMessages { get; private set; }
    }
}
