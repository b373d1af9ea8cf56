/*
 * Holds the friend suggestion list in its data field.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends {
	public class GetFriendSuggestionsResult {

        public List<VOFriendSuggestion> data;
        
    }
}
