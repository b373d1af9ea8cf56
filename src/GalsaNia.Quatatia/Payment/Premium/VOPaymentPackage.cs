/*
 * JSON data object for an unlocked payment package, holding its Mongo id and the epoch time at
 * which it expires.
 */
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Payment.Premium
{
    public class VOPaymentPackage
    {
        public VOPaymentPackage()
        {

        }
        
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
         
        [JsonProperty("package_expiration_time")]
        public EpochTime PackageExpirationTime { get; set; }
    }
}
