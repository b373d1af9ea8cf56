/*
 * Static entry point for sounds: constant clip names plus calls that forward to the ISoundManager
 * service. The service is looked up on first use and cached.
 */
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Core.Service;
using GalsaNia.Core.Application;
using UnityEngine;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Sound
{
	public static class Sounds
	{
		/// <summary>
		/// These values are resource names: SoundManager loads and looks up clips by exactly this
		/// string.
		/// </summary>
		public const string COLLECT_MONEY = "collect_coin";
		public const string COLLECT_XP = "xp_einsammeln";
		public const string CLEAN_ENCLOSURE = "schrubben";
		public const string HANDLE_WATER = "watering_can";
		public const string REMOVE_TRASH = "remove_trash";
		public const string EMPTY_DUSTBIN = "empty_bin";
		public const string LEVEL_UP = "level_up";
		public const string ACHIEVEMENT_UNLOCKED = "achievment_erreicht";
		public const string UPGRADE = "upgrade";
		public const string THROW = "throw";
		public const string MINIGAME_CROW_01 = "kraehe_01";
		public const string MINIGAME_CROW_02 = "kraehe_02";
		public const string MINIGAME_CROW_03 = "kraehe_03";
		public const string BALL_DROP = "ball_drop";
		public const string BALL_KICK = "ball_kick";
		public const string NEW_TASK = "neues_quest";
		public const string APPLAUSE = "applause";
		
		private static ISoundManager _soundManager;

		/// <summary>
		/// Cached after the first non-null lookup; a null result is looked up again on the next
		/// call.
		/// </summary>
		private static ISoundManager SoundManager
		{
			get { return _soundManager ?? (_soundManager = ServiceLocator.Instance.GetService<ISoundManager>()); }
		}


		/// <summary>
		/// Forwards without a delay argument, so SoundManager's 0.5 second default deadline
		/// applies.
		/// </summary>
		public static void PlaySound(string name, IAudioSource source = null, bool ignoreAlreadyPlaying = false)
		{
			SoundManager.PlaySound(name, source, ignoreAlreadyPlaying);
		}
		
		/// <summary>
		/// Passes an explicit deadline in seconds; a negative value makes SoundManager throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static void PlaySound(string name, float maxDelay, IAudioSource source, bool ignoreAlreadyPlaying)
		{
			SoundManager.PlaySound(name, maxDelay, source, ignoreAlreadyPlaying);
		}
	}
}
