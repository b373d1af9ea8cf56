/*
 * Music and ambience controller. SoundConfig injects its two FadingAudioSources and the master
 * mixer from the scene. Loop changes pass a clip name through the sound manager to one of the
 * sources and return the previous clip name. Volume fades run as a coroutine that steps the
 * mixer's "MusicVolume" parameter each frame. InitializeSelf must run before FadeVolume, because
 * FadeVolume reads the settings manager fetched there.
 */
using System.Collections;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.Modules.Sound.Scripts;
using GalsaNia.Quatatia.Park;
using UnityEngine;
using UnityEngine.Audio;

namespace GalsaNia.Quatatia.Modules.Sound
{
	public class MusicManager : InitializableService, IMusicManager
	{
		private FadingAudioSource _loopSource;
    private IEnumerator _currentFade;
    private ICoroutineStarter _coroutineStarter;
    private ISoundManager _soundManager;
    private float _loopDefaultVolume = -1;
    private ISettingsManager _settingsManager;
	  private IInstanceManager _instanceManager;
    private bool _loadingScreenVisible = true;
	  private AudioMixer _mixer;
	  private bool _playerInShadow;

    public MusicManager(IMessageBus bus, ISoundManager soundManager, ICoroutineStarter starter) : base(bus)
		{
      _soundManager = soundManager;
      _coroutineStarter = starter;
		}

		protected override void InitializeSelf()
		{
			_settingsManager = ServiceLocator.Instance.GetService<ISettingsManager>();
			_instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();

			IsInitializedSelf = true;
		}

		protected override void DeInitializeSelf()
		{
		}

		private FadingAudioSource _atmoLoopSource;
    public void SetAmbientSource(FadingAudioSource source)
    {
      _atmoLoopSource = source;
    }

    public void SetDefaultMusicSource(FadingAudioSource source)
    {
      _loopSource = source;
    }

	  public void SetMasterMixer(AudioMixer mixer)
	  {
	    _mixer = mixer;
	  }

	  public void FadeVolume(bool fadeIn, float fadeSeconds = 1.5f)
    {
      // The target is re-read from settings on every call, so fades follow the current setting.
      _loopDefaultVolume = _settingsManager.MusicVolume;

      // Stops an unfinished fade first so two coroutines never write the volume at once.
      if (_currentFade != null)
      {
        _coroutineStarter.StopCoroutine(_currentFade);
      }

      if (fadeIn)
      {
        _currentFade = UpdateFade(_loopDefaultVolume, fadeSeconds);
      }
      else
      {
        // Fade-out target: v - (80 - |v|) / 3. For example, a setting of -10 fades to -10 - 70/3,
        // about -33.3, and 0 fades to about -26.7.
        _currentFade = UpdateFade(_loopDefaultVolume - (80 - (Mathf.Abs(_loopDefaultVolume))) / 3f, fadeSeconds);
      }

      _coroutineStarter.StartCoroutine(_currentFade);
    }

    private IEnumerator UpdateFade(float fadeTo, float seconds)
    {
      // The step is the remaining difference divided by Application.targetFrameRate, and the step
      // count is floor(seconds × targetFrameRate).
      float volumeFadePerFrame = (fadeTo - MusicVolume) / Application.targetFrameRate;
      int frames = Mathf.FloorToInt(seconds * Application.targetFrameRate);

      for (int i = 0; i < frames; ++i)
      {
        MusicVolume += volumeFadePerFrame;
        yield return new WaitForEndOfFrame();
      }

      // Snaps to the exact target after the stepping loop.
      MusicVolume = fadeTo;
    }

    public string SetAtmoLoop(string name, float fadeSpeed = 0.5f)
    {
      // Captured before PlaySound replaces the clip. It is null when nothing was playing.
      string oldLoopName = _atmoLoopSource.Clip != null ? _atmoLoopSource.Clip.name : null;
      // Set before playing so the new clip's fade uses this speed.
      _atmoLoopSource.FadeSpeed = fadeSpeed;
      _soundManager.PlaySound(name, _atmoLoopSource, true, true);
      return oldLoopName;
    }

    public string SetSoundLoop(string name, float fadeSpeed = 0.5f, bool loop = true)
    {
      string oldLoopName = _loopSource.Clip != null ? _loopSource.Clip.name : null;
      _loopSource.FadeSpeed = fadeSpeed;
      _soundManager.PlaySound(name, _loopSource, true, loop);
      return oldLoopName;
    }

    public string GetCurrentSoundLoop()
    {
      return _loopSource.Clip != null ? _loopSource.Clip.name : null;
    }

	  public float MusicVolume
	  {
	    get
	    {
	      // Reads 0 and ignores writes until SetMasterMixer has been called.
	      if (_mixer == null)
	      {
	        return 0;
	      }

	      float retVal;
	      _mixer.GetFloat("MusicVolume", out retVal);
	      return retVal;
	    }
	    set
	    {
	      if (_mixer == null)
	      {
	        return;
	      }

	      _mixer.SetFloat("MusicVolume", value);
	    }
	  }
	}
}
