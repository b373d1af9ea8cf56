/*
 * Records which tips the user knows by string id, lists and finds tips, and marks a tip as read.
 */
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tips {
    public interface ITipManager {

        List<string> KnownTips { get; }
        IEnumerable<ITip> GetTips();
        bool UserKnowsTip(string id);
        void TipRead(ITip tip);
        ITip GetTip(string id);
    }
}
