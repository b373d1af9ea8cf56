/*
 * Holds the fixed physical body descriptions for fallen and falling bodies, the dwarf variants,
 * the orc variants and the giant. Each one is built once in the static constructor with a radius,
 * an estimated radius and a maximum mass, plus overrides for drag, restitution, friction,
 * repulsion and flags. Properties a descriptor does not set keep whatever BodyDesc gives them by
 * default.
 */
namespace Horde.Game
{
    using System.Collections.Generic;

    public static class BodyDescriptions
    {
        public static BodyDesc FallingBody;
        public static BodyDesc FallenBody;
        public static BodyDesc LightDwarf;
        public static BodyDesc Dwarf;
        public static BodyDesc HeavyDwarf;
        public static BodyDesc OrcTank;
        public static BodyDesc OrcBerzerker;
        public static BodyDesc Giant;

        /// <summary>
        /// Builds a new list on each access containing five descriptors: HeavyDwarf, OrcTank,
        /// OrcBerzerker, Giant and FallingBody. LightDwarf, Dwarf and FallenBody are not included.
        /// </summary>
        public static IList<BodyDesc> All
        {
            get
            {
                var result = new List<BodyDesc>();
                result.Add(HeavyDwarf);
                result.Add(OrcTank);
                result.Add(OrcBerzerker);
                result.Add(Giant);
                result.Add(FallingBody);
                return result;
            }
        }

        /// <summary>
        /// Runs once, before the first access to any field, so every field is populated before use.
        /// </summary>
        static BodyDescriptions()
        {
            FallingBody = new BodyDesc("Falling Body", radius: 0.65f, estimatedRadius: 1.2f, maxMass: 250)
            {
                ConstMotionDrag = 1f,
                LinearMotionDrag = 0f,
                QuadMotionDrag = 0.1f,
                ConstRotationDrag = 1f,
                LinearRotationDrag = 0f,
                QuadRotationDrag = 0.1f,
                Flags = HordeFlags.Parse("Body"),
            };

            // Unlike FallingBody it has radius 0, zero repulsion, pull and friction, and much
            // stronger drag. For example, constant motion drag is 3 against 1 and linear motion
            // drag is 10 against 0.
            FallenBody = new BodyDesc("Fallen Body", radius: 0.0f, estimatedRadius: 1.2f, maxMass: 250)
            {
                ConstMotionDrag = 3f,
                LinearMotionDrag = 10f,
                QuadMotionDrag = 0.5f,
                ConstRotationDrag = 5f,
                LinearRotationDrag = 20f,
                QuadRotationDrag = 0.5f,
                RepulsionFactor = 0f,
                PullFactor = 0f,
                Friction = 0f,
                Flags = HordeFlags.Parse("Body"),
            };

            // The dwarf variants all carry the Good flag and Height 3. They differ in radius,
            // mass, drag and DazedImpulse; HeavyDwarf doubles DazedImpulse to 1000.
            LightDwarf = new BodyDesc("Light Dwarf Body", radius: 0.85f, estimatedRadius: 1.3f, maxMass: 90)
            {
                Restitution = 0.5f,
                Friction = 0.8f,
                RepulsionFactor = 25f,
                Height = 3f,
                QuadMotionDrag = 0.15f,
                LinearMotionDrag = 2f,
                DazedImpulse = 500,
                Flags = HordeFlags.Parse("Body", "Good"),
            };

            Dwarf = new BodyDesc("Dwarf Body", radius: 0.75f, estimatedRadius: 1.2f, maxMass: 120)
            {
                Restitution = 0.5f,
                Friction = 0.8f,
                RepulsionFactor = 25f,
                Height = 3f,
                QuadMotionDrag = 0.25f,
                DazedImpulse = 500,
                Flags = HordeFlags.Parse("Body", "Good"),
            };

            HeavyDwarf = new BodyDesc("Heavy Dwarf Body", radius: 0.75f, estimatedRadius: 1.2f, maxMass: 160)
            {
                Restitution = 0.5f,
                Friction = 0.8f,
                RepulsionFactor = 25f,
                Height = 3f,
                DazedImpulse = 1000,
                LinearMotionDrag = 3f,
                QuadMotionDrag = 0.25f,
                Flags = HordeFlags.Parse("Body", "Good"),
            };

            // OrcTank and OrcBerzerker differ only in name and maxMass (120 against 100). Both
            // share the Evil flag and RepulsionExponent 2 with Giant.
            OrcTank = new BodyDesc("Orc Tank Body", radius: 0.65f, estimatedRadius: 1.1f, maxMass: 120)
            {
                Restitution = 0.3f,
                Friction = 0.6f,
                RepulsionExponent = 2f,
                LinearRotationDrag = 5f,
                Flags = HordeFlags.Parse("Body", "Evil"),
            };

            OrcBerzerker = new BodyDesc("Orc Zerker Body", radius: 0.65f, estimatedRadius: 1.1f, maxMass: 100)
            {
                Restitution = 0.3f,
                Friction = 0.6f,
                RepulsionExponent = 2f,
                LinearRotationDrag = 5f,
                Flags = HordeFlags.Parse("Body", "Evil"),
            };

            Giant = new BodyDesc("Giant Body", radius: 1.2f, estimatedRadius: 1.6f, maxMass: 500)
            {
                Restitution = 0.5f,
                Friction = 0.6f,
                RepulsionExponent = 2f,
                Flags = HordeFlags.Parse("Body", "Evil"),
            };
        }
    }
}
