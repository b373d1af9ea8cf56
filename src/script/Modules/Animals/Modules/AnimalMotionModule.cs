/*
 * Motion module that feeds an animal's animator from two states. The intrinsic state comes from
 * the animal's own steering through Override and Aim, and the extrinsic state comes from external
 * pushes. The animator reads the two merged, placement clears both, and the tuning values are
 * copied from the AnimalMotion component in the prefab's children.
 */
using System;
using Assets.Scripts.Motion;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Scripts.Motion;
using UnityEngine;
using Vectrics;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Animals.Modules
{
    public class AnimalMotionModule : AbstractMotionModule, IAnimalAnimatorStateProvider, IDisposable
    {
        public float MoveChance = .5f;
        AnimalAnimatorState _intrinsic = default(AnimalAnimatorState);
        AnimalAnimatorState _extrinsic = default(AnimalAnimatorState);

        public AnimalMotionModule(IStageManager stageManager) : base(stageManager)
        {
        }

        /// <summary>
        /// Set by the agent module's culling check.
        /// </summary>
        public bool Cull { get; set; }

        public AnimalAnimatorState GetActorAnimatorState()
        {
            return AnimalAnimatorState.Merge(_intrinsic, _extrinsic);
        }

        protected override void LoadMotionConfig(GameObject go)
        {
            AnimalMotion motion = go.GetComponentInChildren<AnimalMotion>();
            AheadDistance = motion.AheadDistance;
            External2Walk = motion.External2Walk;
            StopDistance = motion.StopDistance;
            InnerRadius = motion.InnerRadius;
            OuterRadius = motion.OuterRadius;
            Mass = motion.Mass;
            MoveChance = motion.MoveChance;
        }

        public override void ClearIntrinsic()
        {
            _intrinsic = AnimalAnimatorState.Neutral;
        }

        public override void FollowExternalPush(Vector2D translation)
        {
            Vector2D directionInLocalSpace = base.WorldToLocal(translation);
            // A progressive push that points along the root direction (dot product of at least
            // 0.5) turns the animal with zero force. Any other push produces a force ramp and zero
            // direction instead.
            if (Progressive && (directionInLocalSpace.Dot(this.RootDirection) >= 0.5f))
            {
                float dirRad = Angle.ConeAngleRadian(this.RootDirection, directionInLocalSpace);

                _extrinsic.Direction = CgMath.SaturateSigned(Angle.NormalizeRad(dirRad));
                _extrinsic.Force = 0;
                _extrinsic.Move = CgMath.SaturateSigned(base.External2Walk*directionInLocalSpace);
            }
            else
            {
                // The force rises smoothly from 0 at a scaled push length of 0.5 to 1 at 1.5. With
                // External2Walk 1 and a push of length 1, the force is 0.5.
                _extrinsic.Force = CgMath.Smoothstep(.5f, 1.5f, base.External2Walk * translation.Length);
                _extrinsic.Move = CgMath.SaturateSigned(base.External2Walk * directionInLocalSpace);
                _extrinsic.Direction = 0;
            }
        }

        public override void ClearExtrinsic()
        {
            _extrinsic = AnimalAnimatorState.Neutral;
        }

        public override void Override(Vector2D move, float direction, float velocity, int force)
        {
            _intrinsic.Move = move;
            _intrinsic.Direction = direction;
            _intrinsic.Velocity = velocity;
            _intrinsic.Force = force;
        }

        public override void Aim(Vector2D aim2D)
        {
            // Aim is stored as a unit vector pointing from the root position towards the target.
            _intrinsic.Aim = (aim2D - RootPosition).Normalized();
        }

        protected override void PlacementStarted()
        {
            ClearIntrinsic();
            ClearExtrinsic();
        }

        public void Dispose()
        {
            RemoveActor();
        }
    }
}
