namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The kind of an entity (animals, buildings ...); the game defines its kinds as static instances of a subclass.
    /// Two types are equal when their names are.
    /// </summary>
    public class GameEntityType
    {
        /// <summary>The type of an entity that does not name one (visitors ...); equal to the game's "unknown" type.</summary>
        internal static readonly GameEntityType UNKNOWN = new GameEntityType("unknown");

        private readonly string _type;

        protected GameEntityType(string type)
        {
            _type = type;
        }

        public string Type
        {
            get { return _type; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as GameEntityType;
            return !ReferenceEquals(other, null) && other._type == _type;
        }

        public override int GetHashCode()
        {
            return _type == null ? 0 : _type.GetHashCode();
        }

        public static bool operator ==(GameEntityType a, GameEntityType b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(GameEntityType a, GameEntityType b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return _type;
        }
    }
}
