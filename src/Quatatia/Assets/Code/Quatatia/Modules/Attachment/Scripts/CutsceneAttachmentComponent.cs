/*
 * MonoBehaviour counterpart of AttachmentModule's pool-backed attach and detach logic, without
 * animation syncing or published messages. Each OnEnable fetches the object pool from the
 * ServiceLocator and rebuilds the controller dictionary from the AttachmentControllers in this
 * object's hierarchy, so the component must have been enabled before any attach or detach call.
 * Attach pins a pooled prefab instance to a controller; Detach unpins it and by default returns
 * its root to the pool.
 */
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Attachment.Messages;
using GalsaNia.Quatatia.Resource;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment.Scripts
{
    public class CutsceneAttachmentComponent : MonoBehaviour
    {
        private IGameObjectPool _gameObjectPool;
        private AnimationRepository _animationRepository;
        private Dictionary<string, AttachmentController> _attachmentControllers;

        /// <summary>
        /// Runs on every enable, so the dictionary is rebuilt each time; entries already held
        /// inside the controllers survive.
        /// </summary>
        private void OnEnable() {
            _gameObjectPool = ServiceLocator.Instance.GetService<IGameObjectPool>();
            // GetComponentsInChildren includes this GameObject and, by default, only active
            // children.
            InitAttachmentContollers(gameObject.GetComponentsInChildren<AttachmentController>());
        }

        public void SetAnimationRepository(AnimationRepository animationRepository)
        {
            _animationRepository = animationRepository;
        }

        public void InitAttachmentContollers(IEnumerable<AttachmentController> controllers)
        {
            _attachmentControllers = new Dictionary<string, AttachmentController>();
            foreach (var controller in controllers)
            {
                // Two controllers with the same AttachmentId make Add throw, leaving the
                // dictionary partly filled.
                _attachmentControllers.Add(controller.AttachmentId, controller);
            }
        }

        public Transform Detach(string assetId, string targetId, bool disable = true) {
            if (_attachmentControllers.ContainsKey(targetId)) {
                var target = _attachmentControllers[targetId];
                if (target.IsGameObjectAttached(assetId))
                {
                    var trx = target.Detach(assetId);
                    if (trx != null)
                    {
                        // return detached gameobject to pool
                        if (disable) {
                            // Pooling the root rather than the stored transform releases the whole
                            // prefab instance even when a child AttachmentTarget was the transform
                            // attached.
                            _gameObjectPool.ReturnPrefabInstanceToPool(trx.root.gameObject);
                        }
                    }
                    return trx;
                }
            }
            return null;
        }

        public Transform Detach(string assetId, bool disable = true) {
            // special case: check all attachment controllers for this asset
            foreach (var target in _attachmentControllers.Values) {
                if (target.IsGameObjectAttached(assetId)) {
                    // Only the first controller found holding assetId is used.
                    return Detach(assetId, target.AttachmentId, disable);
                }
            }
            return null;
        }

        public void Attach(string assetId, string targetId = null)
        {
            var go = _gameObjectPool.GetPrefabInstance(assetId);
            if (go != null)
            {
                Transform trx = go.transform;
                // Example: a prefab whose child AttachmentTarget has TargetId "hand", attached
                // without a targetId, pins that child to controller "hand".
                var attachTarget = go.GetComponentInChildren<AttachmentTarget>();
                if (attachTarget != null)
                {
                    if (string.IsNullOrEmpty(targetId))
                    {
                        targetId = attachTarget.TargetId;
                    }
                    trx = attachTarget.transform;
                }

                if (_attachmentControllers.ContainsKey(targetId))
                {
                    var target = _attachmentControllers[targetId];
                    
                    // A TargetParent makes its name, not assetId, the key that Detach later needs.
                    if (attachTarget != null && attachTarget.TargetParent != null)
                    {
                        target.Attach(attachTarget.TargetParent, trx);
                    }
                    else
                    {
                        target.Attach(assetId, trx);
                    }
                }
            }
        }

        public Transform GetAttachmentPosition(string targetId)
        {
            if (_attachmentControllers.ContainsKey(targetId))
            {
                var target = _attachmentControllers[targetId];
                return target.transform;
            }
            return null;
        }

        /// <summary>
        /// Unity does not call this, and the class does not implement IDisposable, so the owner
        /// must call it; AttachedAssetIds is a copy, so detaching inside the loop does not break
        /// enumeration.
        /// </summary>
        public void Dispose()
        {
            foreach (var attachmentController in _attachmentControllers.Values)
            {
                foreach (var attachedAssetId in attachmentController.AttachedAssetIds)
                {
                    Detach(attachedAssetId);
                }
            }
        }
    }
}
