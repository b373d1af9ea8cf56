/*
 * Bus message published when a cutscene ends. It carries the id, the cutscene object's position
 * and the actor references, whose FinalPosition has been filled in and whose transforms have been
 * restored. The actor list may be null.
 */
using GalsaNia.Core.Messages;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cutscenes.Messages
{
    public class CutsceneFinishedMessage : MessageBase
    {
        public CutsceneFinishedMessage(string cutsceneId, Vector3 position, object sender, List<CutsceneActorReference> actors = null) : base(sender)
        {
            CutsceneId = cutsceneId;
            Position = position;
            Actors = actors;
        }

        public string CutsceneId { get; set; }
        public Vector3 Position { get; set; }
        public List<CutsceneActorReference> Actors { get; set; }
    }
}
