/*
 * Immutable record of a completed park switch: the previous and new instances, the sender, and an
 * IsOwn flag that is taken as given from the constructor rather than derived from the new
 * instance.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Park;

namespace Assets.Quatatia.Park.Messages
{
	public class ParkSwitchedMessage : IMessage
	{
		readonly Instance _old;
		readonly Instance _new;
		readonly object _sender;
		bool _isOwn;

		public ParkSwitchedMessage(Instance old, Instance @new, object sender, bool isOwn)
		{
			_old = old;
			_new = @new;
			_sender = sender;
			_isOwn = isOwn;
		}

		public Instance Old
		{
			get { return _old;  }
		}

		public Instance New
		{
			get { return _new; }
		}

		public object Sender
		{
			get { return _sender; }
		}

		public bool IsOwn
		{
			get { return _isOwn; }
		}
	}
}
