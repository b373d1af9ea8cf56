/*
 * Bus message that carries a tool name and a position, both stored in public fields that can be
 * changed.
 */
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Effects.Messages
{
    public class AnimationTriggerEffectMessage:MessageBase
    {
        public string Tool;
        public Vector3 Position;

        public AnimationTriggerEffectMessage(object sender, string tool, Vector3 position) 
            : base(sender)
        {
            Tool = tool;
            Position = position;
        }
    }
}
