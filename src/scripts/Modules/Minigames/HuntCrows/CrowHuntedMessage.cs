/*
 * Bus message published when a crow is removed, carrying its world position and entity so the crow
 * game can count it and place the collect effect.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames.HuntCrows
{
    public class CrowHuntedMessage : MessageBase
    {
        public CrowHuntedMessage(object sender, Vector3 worldPos, GameEntity obj) : base(sender)
        {
            WorldPos = worldPos;
            Crow = obj;
        }

        public Vector3 WorldPos { get; internal set; }
        public GameEntity Crow { get; internal set; }
    }
}
