/*
 * Flies collected-resource sprites to a target on the overlay layer. Below five units it spawns
 * one sprite per unit, each with a sound, and only the last one carries OnDone. Five or more spawn
 * a single sprite labelled with the amount. Example: amount 3 gives three unlabelled sprites, with
 * OnDone on i = 2, and amount 7 gives one sprite labelled "7". At zero or below nothing spawns and
 * OnDone is never called.
 */
namespace GalsaNia.Quatatia.Modules.Effects
{
	using UnityEngine;
	using UnityEngine.UI;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Modules.Sound;
	using GalsaNia.Quatatia.Modules.Effects.Interfaces;

	internal class CollectEffect : MoveSpriteVisualEffect
	{
		private int _amount;
		private bool _playDrop;

		public CollectEffect(Sprite sprite, Vector3 from, Vector3 to, int amount, bool playDrop = true, string effectPrefab = "DroppedResourceEffect") : base(sprite, from, to, EffectLayer.Overlay, effectPrefab) {
			_amount = amount;
			_playDrop = playDrop;
		}

		public override void Start()
		{
			if (_amount >= 5)
				showRessourceEffect();
			else {
				for(int i = 0; i < _amount; i++)
                    showRessourceEffect(true, i == _amount -1);
			}
		}

        public void showRessourceEffect(bool multipleSpawn = false, bool last = true)
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound("resource_plop", null);
            RandomMoveTo timer = Instantiate();
            if (last)
            {
                timer.StartMove(_to, true, OnDone, _playDrop, true);
            }
            else
            {
                timer.StartMove(_to, true, null, _playDrop, true);
            }

			if (!multipleSpawn) {
				timer.gameObject.GetComponentInChildren<Text>().text = _amount.ToString();
			}
        }
	}
}
