/*
 * Message list reply: an inbox-enabled flag, offset and total counts, and the messages.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Friends {

    public class GetMessagesResult {

		public Boolean InboxEnabled;
		
		public int Offset;

		public int Total;

        public List<VOMessage> Data;

    }
}
