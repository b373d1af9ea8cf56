/*
 * Result of a payment call: its result identifier, the failure reason read from "error_reason", an
 * exception text, and the request it answers.
 */
using Newtonsoft.Json;
using System;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Payment {
	public class PaymentResponse {
		public PaymentResultIdent Result { get; set; }
		[JsonProperty("error_reason")] public PaymentFailure ErrorReason { get; set; }
        public string Exception { get; set; }
        public IPaymentRequest Request { get; set; }
		
		public PaymentResponse() {
		}
	}
}
