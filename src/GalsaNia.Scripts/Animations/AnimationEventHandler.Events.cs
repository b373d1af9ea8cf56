/*
 * Handles three animation events. Each reads its settings from the event's properties and acts
 * only when the target it needs is present: it detaches an attachment, fires the event to the
 * animation module, or plays a sound.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Attachment;
using GalsaNia.Unity.AnimationSystem.Config;

namespace GalsaNia.Scripts.Animations
{
    /// <summary>
    /// The animation events that reach the entity's modules and the sound.
    /// </summary>
    public partial class AnimationEventHandler
    {
        void DetachObject(AnimationEventConfig animationEvent)
        {
            // Nothing is detached without an OverrideSourceID property or without an attachment
            // module on the entity.
            var overrideID = animationEvent.GetPropertyValue("OverrideSourceID", (string)null);
            if (overrideID != null && Entity != null && Entity.HasModule<AttachmentModule>())
            {
                Entity.GetModule<AttachmentModule>().Detach(overrideID);
            }
        }

        // a hit is handed to the listeners of the entity's animation module, with the event's properties
        void HitEvent(AnimationEventConfig animationEvent)
        {
            if (Entity != null && Entity.HasModule<AnimationModule>())
            {
                // ToDictionary throws if two properties share the same name.
                var data = animationEvent.Properties.Items.ToDictionary(p => p.Name, p => p.Value);
                Entity.GetModule<AnimationModule>().FireEvent(animationEvent.Type, data);
            }
        }

        void Sfx(AnimationEventConfig animationEvent)
        {
            var sound = animationEvent.GetPropertyValue<string>("Sound", null);
            if (!string.IsNullOrEmpty(sound) && _SoundManager != null)
            {
                // IgnoreAlreadyPlaying and Loop default to false when the event lacks them.
                _SoundManager.PlaySound(sound, null, animationEvent.GetPropertyValue("IgnoreAlreadyPlaying", false), animationEvent.GetPropertyValue("Loop", false));
            }
        }
    }
}
