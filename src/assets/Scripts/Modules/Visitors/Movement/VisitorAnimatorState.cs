/*
 * Value type holding a visitor animator's blend values, velocity and direction, plus whether a
 * scripted animation is active. It also provides easing from one state toward another.
 */
using Vectrics;
using System;

namespace GalsaNia.Quatatia.Modules.Visitors
{
    public struct VisitorAnimatorState
    {
        public enum VisualState
        {
            Motion,
            Animation
        }

        public static VisitorAnimatorState Neutral = default(VisitorAnimatorState);
        public static VisitorAnimatorState Animate = new VisitorAnimatorState { State = VisualState.Animation };
        public float Velocity;
        public float Direction;
        public VisualState State;

        public static VisitorAnimatorState Towards(VisitorAnimatorState from, VisitorAnimatorState target, float agility, float dt)
        {
            // The returned state always has State left at its default, Motion, whatever the inputs
            // are.
            return new VisitorAnimatorState
            {
                Velocity = Towards(from.Velocity, target.Velocity, agility, dt),
                Direction = Towards(from.Direction, target.Direction, agility, dt)
            };
        }

        private static float Towards(float from, float to, float agility, float dt)
        {
            // The step passed to CgMath.Towards grows with the remaining gap. Easing from 0 toward
            // 10 with agility 2 and dt 0.1 gives a step of 2 × 10 × 0.1 = 2.
            float maxStep = agility * Math.Abs(to - from);
            return CgMath.Towards(from, to, (maxStep * dt));
        }
    }
}
