/*
 * Outcome of validating an invite: success, an IsEmail flag, a username, the ValidateInviteState
 * and an email.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Friends {
    public class ValidateInviteResult {
        
        public Boolean Success;
        
        public Boolean IsEmail;

        public String Username;
        
        public ValidateInviteState State;
        
        public String Email;

    }
}
