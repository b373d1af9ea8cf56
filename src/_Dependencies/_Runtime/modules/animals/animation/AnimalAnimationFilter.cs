/*
 * Picks one animation config at random, weighted by each config's "chance" property (0 when
 * absent), and returns null when the weights sum to zero or less.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Unity.AnimationSystem;
using GalsaNia.Unity.AnimationSystem.Config;
using GalsaNia.Quatatia.Modules.Animals.Park;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Animals
{
	public class AnimalAnimationFilter: IAutoAnimationFilter {

        AnimalDataProvider _animal;

		/// <summary>
		/// The list is static, so every filter instance shares it, and it is cleared at the start
		/// of each call.
		/// </summary>
		private static List<AutoAnimationAnimConfig> _filteredAnims = new List<AutoAnimationAnimConfig>();

        public AnimalAnimationFilter(AnimalDataProvider animal) {
            _animal = animal;
        }

		public AutoAnimationAnimConfig FilterAnimations(AutoAnimationController sender, IEnumerable<AutoAnimationAnimConfig> animations)
		{
			_filteredAnims.Clear();

			float sumOfWeights = 0f;

			for (int i = 0; i < animations.Count(); ++i)
			{
				var set = animations.ElementAt (i);
				_filteredAnims.Add (set);
				sumOfWeights += set.Properties.GetProperty<float> ("chance", 0f);
			}

			if (sumOfWeights > 0)
			{
				// Example: with chances 1 and 3 the sum is 4; a roll of 2.5 minus 1 leaves 1.5,
				// minus 3 leaves -1.5, so the second config is chosen, while a roll of 1 picks the
				// first.
				var randVal = UnityEngine.Random.Range (0f, sumOfWeights);
				for (var i = 0; i < _filteredAnims.Count; ++i)
				{
					var anim = _filteredAnims [i];
					randVal -= anim.Properties.GetProperty<float> ("chance", 0f);
					if (randVal <= 0f)
					{
						return anim;
					}
				}
			}
			return null;
		}
	}
}
