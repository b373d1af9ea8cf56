/*
 * Queues play requests for named sounds and plays them once their clips are in the repository,
 * starting a resource load the first time a name that is not yet stored is asked for. PlaySound
 * only enqueues a request with a deadline. TimedUpdate, driven by the updater, drops expired
 * requests at the head and then plays requests in order until it reaches one whose clip is not
 * loaded yet. When no source is free, or a given source is busy, the request is discarded and
 * processing stops until the next update. SoundRepository publishes a ResourceMessage whenever a
 * clip is added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using System;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine.Audio;

namespace GalsaNia.Quatatia.Modules.Sound
{
	public class SoundManager : ISoundManager , IUpdatable
	{
		private readonly SoundRepository _soundRepository;
		private readonly IResourceManager _resourceManager;
		
		/// <summary>
		/// First in, first out; a head request still waiting for its clip holds back every request
		/// behind it.
		/// </summary>
		private readonly Queue<PlayRequest> _playQueue;
		/// <summary>
		/// Names for which a load has been started, so the resource manager is asked at most once
		/// per name.
		/// </summary>
		private readonly HashSet<string> _requestedSounds;

		/// <summary>
		/// Used when a request has no source of its own; the first one that is not playing is
		/// picked.
		/// </summary>
		private List<IAudioSource> _defaultSources;
		private AudioMixer _masterMixer;
		
		public SoundManager(SoundRepository soundRepository, IResourceManager resourceManager)
		{
			_soundRepository = soundRepository;
			_resourceManager = resourceManager;
			_playQueue = new Queue<PlayRequest>();
			_requestedSounds = new HashSet<string>();
			_defaultSources = new List<IAudioSource>();
		}

		public void RegisterDefaultAudioSource(IAudioSource source)
		{
			_defaultSources.Add(source);
		}

		public void SetMasterMixer(AudioMixer mixer)
		{
			_masterMixer = mixer;
		}

		/// <summary>
		/// Exposed mixer parameter "MasterVolume"; without a mixer, reads give 0 and writes are
		/// ignored.
		/// </summary>
		public float MasterVolume 
		{ 
			get   
			{
				if(_masterMixer == null)
				{
					return 0;
				}
				
				float volume = 0;
				_masterMixer.GetFloat("MasterVolume", out volume);
				return volume;
			}
			set
			{
				if(_masterMixer == null)
				{
					return;
				}
				
				_masterMixer.SetFloat("MasterVolume", value);
			}
		}
		
		/// <summary>
		/// Same pattern as MasterVolume, on the "SFXVolume" parameter.
		/// </summary>
		public float SFXVolume
		{ 
			get   
			{
				if(_masterMixer == null)
				{
					return 0;
				}
				
				float volume = 0;
				_masterMixer.GetFloat("SFXVolume", out volume);
				return volume;
			}
			set
			{
				if(_masterMixer == null)
				{
					return;
				}
				
				_masterMixer.SetFloat("SFXVolume", value);
			}
		}

		/// <summary>
		/// Uses a 0.5 second deadline: queued at Time.time 10, the request has MaxTime 10.5 and is
		/// dropped by an update at 10.6 if it has not played yet.
		/// </summary>
		public void PlaySound(string name, IAudioSource source = null, bool ignoreAlreadyPlaying = false, bool loop = false)
		{
			PlaySound(name, 0.5f, source, ignoreAlreadyPlaying, loop);
		}
		
		/// <summary>
		/// Without a source, stops the first default source that is playing this clip; with a
		/// source, stops it only if it is playing this clip.
		/// </summary>
		public void StopSound(string name, IAudioSource source = null)
		{
			if (source == null)
			{
				source = _defaultSources.FirstOrDefault(e => e.IsPlaying && e.ClipName == name);
			}
			else if (!source.IsPlaying || source.ClipName != name)
				return;

			if (source == null) 
				return;
			
			source.StopSound();
		}

		public void PlaySound(string name, float maxDelay, IAudioSource source, bool ignoreAlreadyPlaying, bool loop = false)
		{
			// Zero is allowed and means the request must play in the next update that sees its
			// clip loaded.
			if (maxDelay < 0)
			{
				throw new ArgumentOutOfRangeException("maxDelay");
			}

			// The load starts before the request is queued, so the clip may arrive before the
			// deadline passes.
			ConditionallyAddRequest(name);

			_playQueue.Enqueue(new PlayRequest{MaxTime = Time.time + maxDelay, Name = name, Source = source, IgnoreAlreadyPlaying = ignoreAlreadyPlaying, Loop = loop});
		}

		private void ConditionallyAddRequest(string name)
		{
			if (_requestedSounds.Contains(name))
			{
				return;
			}

			if (_soundRepository.Contains(name))
			{
				return;
			}

			_resourceManager.LoadResource(name);

			_requestedSounds.Add(name);
		}

		public void SetUpdater(IUpdater updater)
		{
			updater.AddUpdatable(this);
		}
		
		public bool TimedUpdate(float dtime)
		{
			// Only the head is checked, so an expired request behind one that has not expired
			// stays queued until it reaches the head.
			while (_playQueue.Count > 0 && _playQueue.Peek().MaxTime < Time.time)
			{
				_playQueue.Dequeue();
			}
			
			while (_playQueue.Count > 0)
			{
				var req = _playQueue.Peek();

				// The head stays queued, and the requests behind it wait, until its clip is
				// stored.
				if (!_soundRepository.Contains(req.Name))
				{
					return true;
				} 

				_playQueue.Dequeue();

				// An explicit source is used even if it is playing; the default fallback only ever
				// yields an idle source.
				var source = req.Source ?? _defaultSources.FirstOrDefault(e => !e.IsPlaying);

				// The request was already dequeued, so with every default source busy it is
				// discarded.
				if (source == null)
				{
					return true;
				}

				// Only an explicit source can reach this while playing; the request is discarded
				// rather than requeued.
				if (source.IsPlaying && !req.IgnoreAlreadyPlaying)
				{
					return true;
				}
				
				source.PlaySound(_soundRepository.GetEntry(req.Name), req.Loop);
			}

			return true;
		}
		
		public bool OnFixedUpdate(float dtime)
		{
			return true;
		}
		
		private class PlayRequest
		{
			public float MaxTime;
			public string Name;
			public IAudioSource Source;
			public bool IgnoreAlreadyPlaying;
			public bool Loop;
		}
	}
	
	public class SoundRepository : Definitions<string, AudioClip>
	{
		private IMessageBus _messageBus;
		
		public SoundRepository(IMessageBus messageBus)
		{
			_messageBus = messageBus;
		}

		internal void Add(string p, AudioClip sound)
		{
			AddDefinition(p, sound);
			_messageBus.Publish(new ResourceMessage(this,p,null));
		}
	}
}
