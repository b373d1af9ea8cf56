/*
 * Holds the login reward templates returned by the server's getLoginRewardTemplates request.
 */
using GalsaNia.Quatatia.Modules.LoginReward;

namespace GalsaNia.Quatatia.Modules.LoginReward {
    [System.Serializable]
    public class GetLoginRewardTemplatesResponse {
        public GetLoginRewardTemplatesResponse() {
        }

        public VOLoginRewardTemplate[] Templates { get; set; }
    }
}
