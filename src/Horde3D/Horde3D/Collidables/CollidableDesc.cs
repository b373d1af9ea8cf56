/*
 * Holds the properties shared by all collidable objects: name, flags, restitution, friction, and
 * the factor and exponent of the repulsion and pull curves.
 */
namespace Horde
{
    public class CollidableDesc
    {
        public CollidableDesc()
        {
        }

        /// <summary>
        /// The copy takes only the fields declared here, so copying a derived description such as
        /// BodyDesc drops its extra fields.
        /// </summary>
        public CollidableDesc( CollidableDesc other )
        {
            Name = other.Name;
            Flags = other.Flags;
            PullExponent = other.PullExponent;
            PullFactor = other.PullFactor;
            RepulsionExponent = other.RepulsionExponent;
            RepulsionFactor = other.RepulsionFactor;
            Restitution = other.Restitution;
            Friction = other.Friction;
        }

        public string Name { get; protected set; }
        public int Flags	= 0;
	    public float Restitution = 0.5f;
	    public float Friction = 0.5f;
	    public float RepulsionFactor = 50f;
	    public float RepulsionExponent = 3f;
	    public float PullFactor = 10f;
	    public float PullExponent = 2f;

        /// <summary>
        /// Returns Name, which stays null unless a derived constructor or the copy constructor set
        /// it.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
