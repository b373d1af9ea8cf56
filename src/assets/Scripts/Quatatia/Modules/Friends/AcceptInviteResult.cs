/*
 * Outcome of accepting an invite: a success flag and a ValidateInviteState value as the reason.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends {
    public class AcceptInviteResult {

        public AcceptInviteResult() {
        }

        public Boolean Success { get; set; }

        public ValidateInviteState Reason { get; set; }

    }
    
}
