/*
 * A closed set of decoration types, plant and object, registered by string in a static dictionary,
 * with string conversion and equality that compare by TypeString.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Park
{
    [Serializable]
    public class DecorationType
    {
        static private Dictionary<string, DecorationType> _types;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each type string can be registered only
        /// once.
        /// </summary>
        static DecorationType()
        {
            _types = new Dictionary<string, DecorationType>();
            PLANT = Add("plant");
            OBJECT = Add("object");
        }

        private DecorationType(string type)
        {
            TypeString = type;
        }

        public static DecorationType PLANT { get; private set; }

        public static DecorationType OBJECT { get; private set; }

        public string TypeString { get; private set; }

        protected static DecorationType Add(string type)
        {
            DecorationType candidate = new DecorationType(type);
            _types.Add(type, candidate);
            return candidate;
        }

        /// <summary>
        /// Equality depends only on TypeString, so two separate instances with the same string
        /// compare equal. A null TypeString on the other instance never matches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DecorationType)
            {
                DecorationType other = (DecorationType) obj;
                if (other.TypeString != null && other.TypeString.Equals(TypeString))
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return TypeString.GetHashCode();
        }

        /// <summary>
        /// Only registered strings convert: "plant" returns the shared PLANT instance, an unknown
        /// string throws InvalidCastException, and null throws ArgumentNullException from the
        /// dictionary lookup.
        /// </summary>
        public static implicit operator DecorationType(string s)
        {
            if (_types.ContainsKey(s))
            {
                return _types[s];
            }
            throw new InvalidCastException("Cannot cast " + s + " to BuildingType: no type found for " + s);
        }

        public static bool operator ==(DecorationType a, DecorationType b)
        {
            // Two null references are equal; null against a non-null instance is not.
            if ((object) a == null || (object) b == null)
            {
                return (object) a == (object) b;
            }
            return a.Equals(b);
        }

        public static bool operator ==(DecorationType a, string b)
        {
            // With a string operand, a null on either side gives false. A non-null unknown string
            // throws InvalidCastException instead of returning false, so PLANT == "tree" throws.
            if ((object) a == null || b == null)
            {
                return false;
            }
            if (!_types.ContainsKey(b))
            {
                throw new InvalidCastException("Cannot cast " + b + " to BuildingType: no type found for " + b);
            }
            return a.Equals(_types[b]);
        }

        public static bool operator !=(DecorationType a, DecorationType b)
        {
            return !(a == b);
        }

        public static bool operator !=(DecorationType a, string b)
        {
            return !(a == b);
        }
    }
}
