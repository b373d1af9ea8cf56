/*
 * Holds the offset, total and friend_jobs counts along with the list of friends.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends {
    public class GetFriendsResult {
        
        public int offset;
        
        public int total;
        
        public int friend_jobs;
        
        public List<VOFriend> data;

    }

}
