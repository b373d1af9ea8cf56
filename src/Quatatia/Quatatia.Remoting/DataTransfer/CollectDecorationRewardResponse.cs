/*
 * Response to collecting a decoration reward, holding only the next charge time as an EpochTime
 * read from "next_charge_time".
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;

namespace GalsaNia.Quatatia.WebServices.DataTransfer
{
    public class CollectDecorationRewardResponse
    {
        #region VARIABLES

        [JsonProperty("next_charge_time")]
        public EpochTime NextChargeTime;

        #endregion
    }
}
