/*
 * Looks up equipment templates and definitions by id, exposes the current avatar, answers and
 * performs unlocks, and offers an explicit SaveChanges call.
 */
namespace GalsaNia.Quatatia.Modules.Avatar
{
	using System.Collections.Generic;

	public interface IAvatarManager
	{
		IEnumerable<IEquipmentTemplate> Equipment { get; }

		IEquipmentTemplate GetEquipment(string id);

		VOAvatar Avatar { get; }

		void SaveChanges();

		/// <summary>
		/// Takes an id string, while UnlockEquipment takes the template itself.
		/// </summary>
		bool HasEquipmentUnlocked(string equipmentId);

		void UnlockEquipment(IEquipmentTemplate equipment);

		EquipmentDefinition GetEquipmentDefinition(string id);
	}
}
