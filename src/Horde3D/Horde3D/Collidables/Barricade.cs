using System;
using Vectrics;

namespace Horde
{
    /// <summary>
    /// A static obstacle along a line segment: bodies collide with it within the inner radius and
    /// are pushed off within the outer radius.
    /// </summary>
    public class Barricade : Collidable
    {
        public enum Sides
        {
            Both,
            Left,
            Right
        }

        private LineSegment2D _line;
        private float _zPosition;

        public Barricade(BarricadeDesc desc, LineSegment2D line, float zPosition = 0) : base(desc)
        {
            _line = line;
            _zPosition = zPosition;
            ContactSides = Sides.Both;
            NavigationInfluenceRadius = desc.OuterRadius + DefaultNavigationMargin;
        }

        public LineSegment2D Line { get { return _line; } }

        /// <summary>
        /// The sides bodies come from; navigation links leading into the barricade from there are cut.
        /// </summary>
        public Sides ContactSides;

        /// <summary>
        /// How far past the outer radius the navigation grid is cut by default: half a park cell,
        /// so that a grid of cell spacing has nodes within reach on both sides of the line.
        /// </summary>
        public const float DefaultNavigationMargin = 0.5f;

        /// <summary>
        /// The distance from the line within which the navigation grid is cut.
        /// </summary>
        public float NavigationInfluenceRadius;

        private BarricadeDesc Desc { get { return (BarricadeDesc)Description; } }

        public float InnerRadius { get { return Desc.InnerRadius; } }
        public float OuterRadius { get { return Desc.OuterRadius; } }

        public override float ZPosition
        {
            get { return _zPosition; }
            set { _zPosition = value; }
        }

        public override float ZHeight { get { return Desc.Height; } }

        public override Vector2D Snapped(Vector2D pos)
        {
            return _line.Snapped(pos);
        }

        public override bool Overlaps(Vector2D pos)
        {
            return _line.DistanceSquared(pos) < OuterRadius * OuterRadius;
        }

        public override bool Overlaps(Rectangle2D aabb)
        {
            return aabb.DistanceSquared(_line) < OuterRadius * OuterRadius;
        }

        public override bool Overlaps(Vector2D position, float radius)
        {
            float distance = OuterRadius + radius;
            return _line.DistanceSquared(position) < distance * distance;
        }

        public override bool Overlaps(LineSegment2D ray, float radius = 0)
        {
            float distance = OuterRadius + radius;
            return _line.DistanceSquared(ray) < distance * distance;
        }

        public bool InfluenceOverlaps(Vector2D position, float radius)
        {
            return _line.DistanceSquared(position) <= radius * radius;
        }

        public override Rectangle2D CalculateAABB(float margin = 0)
        {
            return _line.CalculateAABB(OuterRadius + margin);
        }

        public Rectangle2D CalculateInfluenceAABB(float margin = 0)
        {
            return _line.CalculateAABB(NavigationInfluenceRadius + margin);
        }

        // Barricades do not move.
        internal override void SubStep(float targetTime)
        {
        }

        internal override void FinishTimeStep()
        {
        }

        internal override void StartTimeStep(float step)
        {
        }

        internal override void ClearForces()
        {
        }
    }
}
