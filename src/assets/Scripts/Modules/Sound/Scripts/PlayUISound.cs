/*
 * Plays the sound named in the inspector through the sound manager, with no particular source and
 * no looping.
 */
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound.Scripts
{
    public class PlayUISound : MonoBehaviour
    {
        public string Sound;

        public void PlaySound()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlaySound(Sound, null, false, false);
        }
    }
}
