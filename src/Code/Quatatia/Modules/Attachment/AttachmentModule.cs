/*
 * Lets a game entity take prefab instances from the object pool, pin them to its named
 * AttachmentControllers, and release them again. InitAttachmentContollers must run first, because
 * Attach, both Detach overloads and GetAttachmentPosition read the controller dictionary it
 * builds; DetachAll and Dispose return early if it was never called. Attach can hook the
 * instance's AutoAnimationController to the target's master controller, and it publishes an
 * AttachMessage. Detach stops that listening and, by default, returns the instance's root to the
 * pool.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Quatatia.Modules.Attachment.Messages;
using GalsaNia.Quatatia.Resource;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Attachment
{
	internal class AttachmentModule : IGameEntityModule, IDisposable
	{
		private IGameObjectPool _gameObjectPool;
		private AnimationRepository _animationRepository;
		private Dictionary<string, AttachmentController> _attachmentControllers;
		private IMessageBus _messageBus;
		
		public GameEntity Owner { get; set; }

		public AttachmentModule(IGameObjectPool gameObjectPool, IMessageBus messageBus)
		{
			_gameObjectPool = gameObjectPool;
			_messageBus = messageBus;
		}

		public void SetAnimationRepository(AnimationRepository animationRepository)
		{
			_animationRepository = animationRepository;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two controllers share an AttachmentId, and
		/// ArgumentNullException for a null id.
		/// </summary>
		public void InitAttachmentContollers(IEnumerable<AttachmentController> controllers)
		{
			_attachmentControllers = new Dictionary<string, AttachmentController>();
			foreach (var controller in controllers)
			{
				_attachmentControllers.Add(controller.AttachmentId, controller);
			}
		}

		public void DetachAll()
		{
			if (_attachmentControllers == null)
			{
				return;
			}
			foreach (var attachmentController in _attachmentControllers.Values)
			{
				foreach (string attachedAssetId in attachmentController.AttachedAssetIds)
				{
					Detach(attachedAssetId);
				}
			}
		}

		public Transform Detach(string assetId, string targetId, bool disable = true)
		{
			if (_attachmentControllers.ContainsKey(targetId))
			{
				var target = _attachmentControllers[targetId];
				if (target.IsGameObjectAttached(assetId))
				{
					var trx = target.Detach(assetId);
					// Stops following the master animations before the object leaves, whether or
					// not it then goes back to the pool.
					var animController = trx != null ? trx.root.GetComponent<AutoAnimationController>() : null;
					if (animController != null)
					{
						animController.StopListenForMasterAnimations();
					}
					if (trx != null)
					{
						// return detached gameobject to pool
						if (disable)
						{
							// With disable false the object stays in the scene where it was last
							// placed, no longer moved by the controller, and only the caller holds
							// it.
							_gameObjectPool.ReturnPrefabInstanceToPool(trx.root.gameObject);
						}
					}
					return trx;
				}
			}
			return null;
		}

		public Transform Detach(string assetId, bool disable = true)
		{
			// special case: check all attachment controllers for this asset
			foreach (var target in _attachmentControllers.Values)
			{
				// Only the first controller found holding assetId is used; its id is passed on to
				// the targeted overload.
				if (target.IsGameObjectAttached(assetId))
				{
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
                // An AttachmentTarget anywhere in the prefab supplies a default targetId and makes
                // its own transform, not the root, the one that follows. Example: Attach("hat") on
                // a prefab whose child carries TargetId "head" pins that child to controller
                // "head".
                var attachTarget = go.GetComponentInChildren<AttachmentTarget>();
                if (attachTarget != null)
                {
                    if (string.IsNullOrEmpty(targetId)) {
                        targetId = attachTarget.TargetId;
                    }
                    trx = attachTarget.transform;
                }

	            if (_attachmentControllers.ContainsKey(targetId))
				{
					var target = _attachmentControllers[targetId];
                    // Animation syncing needs a master AutoAnimationController above the target
                    // and one on the instance's root; it also reads _animationRepository, so
                    // SetAnimationRepository must have been called before.
                    var mgr = target.GetComponentInParent<AutoAnimationController>();

                    var attachAnimController = go.GetComponent<AutoAnimationController>();
                    if (attachAnimController!=null && mgr!=null)
                    {
                        attachAnimController.Initialize(go.GetComponent<SimpleMecanimAnimationPlayer>(), _animationRepository.GetAnimationResourceProvider(assetId), new AnimationFilter());
                        attachAnimController.StartListenForMasterAnimations(mgr);

                    }


	                // With a TargetParent set, the entry is keyed by TargetParent's name rather
	                // than assetId, and Detach must then be called with that name.
	                if (attachTarget != null && attachTarget.TargetParent != null) {
		                target.Attach (attachTarget.TargetParent, trx);
	                } else {
		                target.Attach (assetId, trx);
	                }
	                // Only reached when targetId names a known controller.
	                _messageBus.Publish(new AttachMessage(this, target, go));
                }
			}
		}

		/// <summary>
		/// Returns the controller's transform object itself, so the result follows the attachment
		/// point as it moves; null for an unknown id.
		/// </summary>
		public Transform GetAttachmentPosition(string targetId)
		{
			if (_attachmentControllers.ContainsKey(targetId))
			{
				var target = _attachmentControllers[targetId];
				return target.transform;
			}
			return null;
		}

		public void Dispose()
		{
			DetachAll();
		}
    }
}
