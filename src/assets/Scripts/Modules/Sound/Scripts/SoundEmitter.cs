/*
 * Sets up randomized timing for sound emission. Awake picks a random starting elapsed time below
 * IntervalRangeMax and a first interval spread uniformly between the two range bounds.
 */
using System;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
	public class SoundEmitter : MonoBehaviour
	{
		public IAudioSource source;

	  /// <summary>
	  /// Range attributes only limit the inspector sliders. Code can still assign other values.
	  /// </summary>
	  [Range(0f, 100f)]
    public float IntervalRangeMin = 100f;

    [Range(0f, 100f)]
    public float IntervalRangeMax = 100f;

    [Range(0f, 1f)]
    public double EmittingProbability = 1;

    public string[] Sounds;

    private ISoundManager _soundManager;
    private System.Random _random;
    private float _currentTimePassed;
    private float _nextInverval;

    private void Awake()
    {
      _soundManager = ServiceLocator.Instance.GetService<ISoundManager>();

      _random = new System.Random();
      _currentTimePassed = (float)_random.NextDouble() * IntervalRangeMax;
      // Example: min 20, max 100 and a random draw of 0.5 give an interval of 60.
      _nextInverval = IntervalRangeMin + (float)_random.NextDouble() * (IntervalRangeMax - IntervalRangeMin);
    }

		private void Update()
		{
		}
	}
}
