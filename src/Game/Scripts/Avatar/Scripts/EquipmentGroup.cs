/*
 * Treats two equipment templates as equal when they share a GroupId, so Distinct keeps one
 * template per group.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Scripts
{
	using System.Collections.Generic;
	
	
	class EquipmentGroupComparer : IEqualityComparer<IEquipmentTemplate>
	{
		#region IEqualityComparer

		public bool Equals(IEquipmentTemplate x, IEquipmentTemplate y)
		{
			if (object.ReferenceEquals(x, y))
				return true;

			if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
				return false;

			return x.GroupId == y.GroupId;
		}

		public int GetHashCode(IEquipmentTemplate obj)
		{
			if(ReferenceEquals(obj, null))
				return 0;

			// GroupId must not be null here. Equal groups give equal hashes, as Equals requires.
			var hash = obj.GroupId.GetHashCode();

			return hash;
		}
		#endregion
	}
}
