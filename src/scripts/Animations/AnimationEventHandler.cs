/*
 * Acts on animation events raised by the AnimationEventProvider on the same GameObject. Each event
 * goes first to every registered IAnimationEventListener and is then dispatched by its Type string
 * to attach, detach, visibility, hit or sound handling. Other types reach only the listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Unity.AnimationSystem.Events;
using GalsaNia.Core.Service;
using GalsaNia.Unity.AnimationSystem.Config;
using GalsaNia.Quatatia.Modules.Sound;

namespace GalsaNia.Scripts.Animations
{
	[RequireComponent(typeof(AnimationEventProvider))]
	public partial class AnimationEventHandler : MonoBehaviour
	{
		public GameEntity Entity;
		ISoundManager _soundManager;
		HashSet<IAnimationEventListener> _listeners = new HashSet<IAnimationEventListener>();

		void Awake()
		{
			GetComponent<IAnimationEventProvider>().AnimationEvent += OnAnimationEvent;
		}

		private ISoundManager _SoundManager
		{
			get
			{
				if (_soundManager == null)
				{
					_soundManager = ServiceLocator.Instance.GetService<ISoundManager>();
				}
				return _soundManager;
			}
		}

		void OnAnimationEvent(object sender, AnimationEventEventArgs args)
		{
			// Iterating over a snapshot lets a listener register or unregister during its callback
			// without changing the set being enumerated.
			foreach (var eachListener in _listeners.ToArray())
			{
				eachListener.OnAnimationEvent(args.EventConfig);
			}
			switch (args.EventConfig.Type)
			{
				case "attachment": AttachObject(args.EventConfig); break;
				case "detachment": DetachObject(args.EventConfig); break;
				case "visibility": Visibility(args.EventConfig); break;
				case "hit": HitEvent(args.EventConfig); break;
				case "sfx": Sfx(args.EventConfig); break;
			}
		}

		void AttachObject(GalsaNia.Unity.AnimationSystem.Config.AnimationEventConfig animationEvent)
		{
			var overrideID = animationEvent.GetPropertyValue("OverrideSourceID", (string)null);
			// Attaching needs both an OverrideSourceID and an Entity; without them the event does
			// nothing.
			if (overrideID != null && Entity != null)
			{
				Entity.GetModule<AttachmentModule>().Attach(overrideID, animationEvent.GetPropertyValue<string>("TargetNode", null));
			}
		}

		void Visibility(GalsaNia.Unity.AnimationSystem.Config.AnimationEventConfig animationEvent)
		{
			var isVisible = animationEvent.GetPropertyValue("IsVisible", false);
			var assetId = animationEvent.GetPropertyValue<string>("OverrideSourceID", null);
			// Passing true includes inactive objects, so a hidden part can be found and shown
			// again. IsVisible defaults to false, so an event without that property hides the
			// match.
			var transforms = GetComponentsInChildren<Transform>(true);
			var varInst = transforms.FirstOrDefault(each => each.gameObject.name == assetId);
			if (varInst != null)
				varInst.gameObject.SetActive(isVisible);
		}

		public void Register(IAnimationEventListener listener)
		{
			// The set holds each listener once, so registering it twice has no effect.
			_listeners.Add(listener);
		}

		public void UnRegister(IAnimationEventListener listener)
		{
			_listeners.Remove(listener);
		}
	}
}
