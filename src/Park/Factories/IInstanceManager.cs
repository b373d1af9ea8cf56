/*
 * Tracks park instances: all of them, the main one, a friend's and the current one. It also
 * reports whether the current one is main, whether it is own, and whether a switch is in progress.
 */
using System.Collections.Generic; 

namespace GalsaNia.Quatatia.Park { 
    public interface IInstanceManager { 

        Instance Main { get; } 
        Instance Friend { get; } 
        Instance Current { get; } 
        
        IEnumerable<Instance> Instances { get; }

        bool IsMain { get; }
        bool IsOwn { get; }

        bool Switching { get; }

    }
}
