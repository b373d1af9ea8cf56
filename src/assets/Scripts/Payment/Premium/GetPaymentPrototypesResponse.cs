/*
 * JSON shape of the payment prototypes response: payment configs, item templates and package
 * templates, each read from its snake_case key.
 */
using System.Collections.Generic;
using Assets.Quatatia.Payment.Premium;
using Newtonsoft.Json;
using Alvario.Modules.Payment;

namespace GalsaNia.Quatatia.Payment.Premium
{
	public class GetPaymentPrototypesResponse
	{
		[JsonProperty("payment_configs")]
		public List<VOPaymentConfig> PaymentConfigs { get; set; }
		
		[JsonProperty("payment_items")]
		public List<VOPaymentItemTemplate> PaymentItems { get; set; }
		
		[JsonProperty("payment_packages")]
		public List<VOPaymentPackageTemplate> PaymentPackages { get; set; }
	}

}
