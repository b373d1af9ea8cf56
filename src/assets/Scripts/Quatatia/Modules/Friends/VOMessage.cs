/*
 * Friend message: the sender id, the creation time as EpochTime and the text. It has no JSON
 * attributes, so properties bind by their own names.
 */
using System;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Avatar;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Friends {

	public class VOMessage : IFriendMessage {

		public VOMessage () {
		}

		public MongoId Sender { get; set; }
		public EpochTime Created { get; set; }
		public String Message { get; set; }
	}
}
