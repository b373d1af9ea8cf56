/*
 * Cutscene global action that switches the music loop to MusicID when triggered. When it ends, it
 * returns to the loop that was playing before the trigger, passing the same extra arguments both
 * times.
 */
using CinemaDirector;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Sound;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cutscenes
{
	[CutsceneItem("GalsaNia", "Play Music", CutsceneItemGenre.GlobalItem)]
	public class KAPlayMusic : CinemaGlobalAction
	{
		public string MusicID;

		private string _oldMusic;

		public override void End()
		{
			ServiceLocator.Instance.GetService<IMusicManager>().SetSoundLoop(_oldMusic, 0.5f, true);
		}

		public override void Trigger()
		{
			_oldMusic = ServiceLocator.Instance.GetService<IMusicManager>().GetCurrentSoundLoop();
			ServiceLocator.Instance.GetService<IMusicManager>().SetSoundLoop(MusicID, 0.5f, true);
		}
	}
}
