/*
 * Holds motion tuning values in the inspector. Its "updateMotionParams" context menu copies them
 * into the AnimalMotionModule of the entity found on a parent GameEntityComponent and applies them
 * by rebuilding that module's body descriptions.
 */
using Assets.Scripts;
using GalsaNia.Quatatia.Modules.Animals.Modules;
using UnityEngine;

namespace Assets.Scripts.Motion
{
	public class AnimalMotion : MonoBehaviour
	{
        [Tooltip("factor for external forces, influences translation force and length")]
        public float External2Walk = 10f;
        [Tooltip("states at which distance to a move goal the actor should focus it")]
        public float AheadDistance = 3f;
        [Tooltip("states at which distance to a move goal the actor should slow down")]
        public float StopDistance = 0.5f;
        [Tooltip("inner radius of the actors bounds")]
        public float InnerRadius = 1f;
        [Tooltip("outer radius of the actors bounds when the actor is moving")]
        public float OuterRadius = 1.5f;
        [Tooltip("the actors mass, influences movement")]
        public float Mass = 1000f;
        [Tooltip("chance to move, else an idle animation is played")]
        public float MoveChance = 0.5f;
        
        [ContextMenu("updateMotionParams")]
        public void UpdateMotionParams()
        {
            var gec = GetComponentInParent<GameEntityComponent>();

            // Without a GameEntityComponent in the parents nothing happens; an entity that lacks
            // the module makes the null assignments below throw.
            if (gec != null)
            {
                var moduel = gec.GameEntity.GetModule<AnimalMotionModule>();

                moduel.External2Walk = External2Walk;
                moduel.AheadDistance = AheadDistance;
                moduel.StopDistance = StopDistance;
                moduel.InnerRadius = InnerRadius;
                moduel.OuterRadius = OuterRadius;
                moduel.Mass = Mass;
                moduel.MoveChance = MoveChance;
                // Needed because the radii and mass are read only when the body descriptions are
                // built; the rebuild pushes the new values into the live body.
                moduel.DebugFunctionResetBodyDescs();
            }
        }
    }
}
