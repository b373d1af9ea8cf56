/*
 * Marks the transform that follows an attachment and its default target.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
	public class AttachmentTarget : MonoBehaviour
	{
		public string TargetId;
		public GameObject TargetParent;
	}
}
