/*
 * Pairs a scene object with the cutscene actor role it plays. It snapshots the object's position
 * and rotation when constructed, so CutsceneComponent can restore it after playback. FinalPosition
 * is filled in at cutscene end with where the actor was left.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cutscenes
{
    public class CutsceneActorReference
    {
        public CutsceneActorReference(GameObject actorGameObject, CutsceneActor actorType)
        {
            ActorGameObject = actorGameObject;
            ActorType = actorType;
            OriginalPosition = actorGameObject.transform.position;
            OriginalRotation = actorGameObject.transform.rotation;
        }
        
        public GameObject ActorGameObject { get; private set; }
        public CutsceneActor ActorType { get; private set; }
        public Vector3 OriginalPosition { get; private set; }
        public Vector3 FinalPosition { get; set; }
        public Quaternion OriginalRotation { get; private set; }
    }
}
