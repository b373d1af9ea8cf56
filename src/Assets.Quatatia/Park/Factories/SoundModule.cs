/*
 * Plays sounds by name through an injected ISoundManager, always passing a null audio source and
 * false for both remaining flags.
 */
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Sound.Scripts;

namespace Assets.Quatatia.Park.Factories
{
    class SoundModule
    {
        private ISoundManager _soundManager;

        public SoundModule(ISoundManager soundManager)
        {
            _soundManager = soundManager;
        }

        public void PlaySound(string soundName)
        {
            _soundManager.PlaySound(soundName, (IAudioSource)null, false, false);
        }
    }
}
