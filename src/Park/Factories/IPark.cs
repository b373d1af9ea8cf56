/*
 * Park state: the last simulation update time and tick, the unlocked extension ids and the pending
 * waste.
 */
using System;
using System.Collections.Generic;
namespace GalsaNia.Quatatia.Park {
    public interface IPark {

        DateTime last_sim_update { get; set; }
        int last_sim_tick { get; set; }
        List<string> UnlockedExtensions { get; set; }

        float PendingWaste { get; }
    }
}
