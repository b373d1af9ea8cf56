/*
 * Eases the object's yaw toward a target angle around the world up axis: each frame Rotate slerps
 * the current rotation 10% of the remaining way toward the angle held in _rotation.
 */
using UnityEngine;

using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Animals.Needs;
using GalsaNia.Quatatia.Modules.Animals.Needs.Care;
using GalsaNia.Quatatia.Modules.Animals.Needs.Play;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class SlerpRotator : MonoBehaviour {

		private Quaternion _rotationTarget;

		private float _rotation;

		public float StartRotation
		{
			get {
				return _rotation;
			}
			set {
				this._rotation = value;
			}
		}

		public float Rotation
		{
			get{
				return _rotation;
			}
			// Snaps the transform to the previous target angle before storing the new one, so each
			// new turn eases from where the last target lay rather than from a pose partway
			// through the slerp; StartRotation sets the angle without snapping.
			set {
				var rotStart = Quaternion.AngleAxis(_rotation, Vector3.up);
				transform.rotation = rotStart;
				_rotation = value;
			}
		}

		void Update ()
		{
				Rotate ();
		}

		private void Rotate ()
		{
			_rotationTarget = Quaternion.AngleAxis(_rotation, Vector3.up);

			transform.rotation = Quaternion.Slerp(transform.rotation, _rotationTarget, 0.1f );
		}

		/// <summary>
		/// Destroys only this component; the GameObject keeps its last rotation.
		/// </summary>
		public void Remove ()
		{
			Destroy (this);
		}

	}
}
