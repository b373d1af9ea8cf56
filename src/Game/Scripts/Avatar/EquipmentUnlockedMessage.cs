/*
 * Bus message carrying the equipment that was just bought; AvatarWindow equips it when the message
 * arrives.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using GalsaNia.Core.Messages;

	public class EquipmentUnlockedMessage : MessageBase
	{
		public EquipmentUnlockedMessage(object sender, IEquipmentTemplate equipment)
			: base(sender)
		{
			this.Equipment = equipment;
		}

		public IEquipmentTemplate Equipment { get; private set; }
	}
}
