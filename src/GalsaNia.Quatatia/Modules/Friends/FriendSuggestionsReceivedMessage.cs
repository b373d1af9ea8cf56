using System.Collections.Generic;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Friends
{
    /// <summary>
    /// The server's suggestions of players to invite as friends have come.
    /// </summary>
    public class FriendSuggestionsReceivedMessage : MessageBase
    {
        public FriendSuggestionsReceivedMessage(object sender, IEnumerable<VOFriendSuggestion> suggestions) : base(sender)
        {
            Suggestions = suggestions;
        }

        public IEnumerable<VOFriendSuggestion> Suggestions { get; private set; }
    }
}
