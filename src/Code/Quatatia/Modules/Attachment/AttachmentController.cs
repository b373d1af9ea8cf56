/*
 * Keeps named transforms pinned to this GameObject: Attach registers a transform under a key,
 * LateUpdate copies this object's world position and rotation onto the registered transforms each
 * frame, and Detach removes a transform and hands it back. If a key is already used, a later
 * Attach is ignored, so the first transform registered under a name stays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
	public class AttachmentController : MonoBehaviour
	{
		public string AttachmentId;

		private Dictionary<string, Transform> _attachments = new Dictionary<string, Transform>();

		/// <summary>
		/// Returns a copied list, so callers such as DetachAll can detach while looping over it;
		/// removing entries while enumerating the live key collection would throw.
		/// </summary>
		public IEnumerable<string> AttachedAssetIds
		{
			get
			{
				return _attachments.Keys.ToList();
			}
		}

		public bool IsGameObjectAttached(string name)
		{
			return _attachments.ContainsKey(name);
		}

		public void Attach(string name, Transform trx)
		{
			if (_attachments.ContainsKey(name))
			{
				return;
			}
			_attachments.Add(name, trx);
		}

		/// <summary>
		/// Keys the entry by the GameObject's name, so objects with the same name compete for one
		/// slot.
		/// </summary>
		public void Attach(GameObject attachedObject, Transform trx)
		{
			if (_attachments.ContainsKey(attachedObject.name))
			{
				return;
			}
			_attachments.Add(attachedObject.name, trx);
		}

		public Transform Detach(string name)
		{
			if (_attachments.ContainsKey(name))
			{
				var t = _attachments[name];
				_attachments.Remove(name);
				return t;
			}
			return null;
		}

        /// <summary>
        /// LateUpdate runs after Update and animation, so followers get this frame's final pose;
        /// destroyed transforms compare equal to null and are skipped but stay registered.
        /// </summary>
        public void LateUpdate()
        {
            if (_attachments.Count > 0)
            {
                foreach (var attachment in _attachments.Values)
                {
                    if (attachment != null)
                    {
                        attachment.position = transform.position;
                        attachment.rotation = transform.rotation;
                    }
                }
            }
        }
	}
}
