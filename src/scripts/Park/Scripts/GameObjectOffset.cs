/*
 * Rescales an object's starting local position component by component, using Vector3.one rotated
 * about Y, so the offset follows a Y rotation; Awake must run before AdjustOffset.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Scripts
{
	public class GameObjectOffset : MonoBehaviour
	{
        Vector3 _baseOffset;
        Transform _mTransform;
		
		private void Awake()
		{
			_mTransform = transform;
            _baseOffset = _mTransform.localPosition;
		}
		
		public void AdjustOffset(float rotation)
		{
			// A rotation of 180 gives a scale of about (-1, 1, -1), turning a base offset of (2,
			// 0, 3) into (-2, 0, -3).
			Quaternion rot = Quaternion.Euler(0, -rotation, 0);
            Vector3 newScale = rot * Vector3.one;
            Vector3 finalOffset = _baseOffset;
            finalOffset.Scale(newScale);

            _mTransform.localPosition = finalOffset;
		}
	}
}
