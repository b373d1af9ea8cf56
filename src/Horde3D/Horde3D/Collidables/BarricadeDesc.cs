namespace Horde
{
    public class BarricadeDesc : CollidableDesc
    {
        public BarricadeDesc(string name)
        {
            Name = name;
            Flags |= (int)StaticHordeFlags.Barricade;
        }

        public BarricadeDesc(BarricadeDesc other) : base(other)
        {
            InnerRadius = other.InnerRadius;
            OuterRadius = other.OuterRadius;
            Height = other.Height;
        }

        public float InnerRadius = 0.2f; // Hard collision distance from the line
        public float OuterRadius = 0.4f; // Soft (repulsion) distance from the line
        public float Height = 2f;
    }
}
