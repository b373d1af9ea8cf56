/*
 * Component naming the equipment type that AvatarWindow.FilterEquipment lists.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Scripts 
{
	using UnityEngine;
	
	public class EquipmentFilter : MonoBehaviour 
	{
		public EquipmentType EquipmentType;
	}
}
