/*
 * List item for one equipment group. Assigning Equipment shows or hides it, and its button opens
 * the window's color picker for that group.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Scripts 
{
	using UnityEngine;
	
	public class EquipmentGroupViewModel : MonoBehaviour 
	{
		private IEquipmentTemplate _equipment;

		public IEquipmentTemplate Equipment
		{
			get { return _equipment; }
			set { _equipment = value; Refresh(); }
		}

		public void OnChooseColorClicked()
		{
			SendMessageUpwards("StartColorSelection", _equipment);
		}

		private void Refresh()
		{
			if(Equipment == null)
				gameObject.SetActive(false);
			else
				gameObject.SetActive(true);
		}
	}
}
