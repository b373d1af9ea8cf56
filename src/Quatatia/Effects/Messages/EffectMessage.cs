/*
 * Wraps a single effect for the message bus; EffectManager queues the effect and ignores a null
 * one.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class EffectMessage : MessageBase
    {
        /// <summary>
        /// Assigned only in the constructor and exposed read-only.
        /// </summary>
        private IEffect _effect;

        public IEffect Effect
        {
            get { return _effect; }
        }

        public EffectMessage(object sender, IEffect effect) : base(sender)
        {
            _effect = effect;
        }
    }
}
