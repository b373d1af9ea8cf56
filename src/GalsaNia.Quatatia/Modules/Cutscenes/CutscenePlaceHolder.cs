/*
 * Marks the spot where a cutscene prefab places the actor matching ActorType.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cutscenes
{
    public class CutscenePlaceHolder : MonoBehaviour
    {
        public CutsceneActor ActorType;
    }
}
