/*
 * Message carrying its sender and the Type of the window that opened, set once.
 */
using System;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Navigator.Messages
{
	public class WindowOpenedMessage : MessageBase
	{
		public WindowOpenedMessage (object sender, Type windowType): base(sender)
		{
			WindowType = windowType;
		}

		public Type WindowType { get; private set; }
	}
}
