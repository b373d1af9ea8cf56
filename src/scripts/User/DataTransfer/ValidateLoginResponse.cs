/*
 * Login validation reply carrying an auth value, localization strings available before login, and
 * the server time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.DataTransfer
{
	public class ValidateLoginResponse
	{
		public string Auth;

		[JsonProperty("loca")]
		public Dictionary<string, string> PreLoginLoca;

		[JsonProperty("server_time")]
		public DateTime ServerTime
		{
			get;
			set;
		}
	}
}
