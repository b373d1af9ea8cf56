/*
 * Models a closed set of building kinds, each a single instance registered under its string in a
 * static dictionary when the class is first used. Strings convert implicitly to the registered
 * instance, and equality compares the type strings. The comparison operators accept either another
 * instance or a raw string. A separate TypeConverter offers the registered strings as the only
 * allowed values to tools that use TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace GalsaNia.Quatatia.Park
{
    [TypeConverter(typeof(BuildingTypesConverter))]
    [Serializable]
    public class BuildingType
    {
        /// <summary>
        /// Keys are the exact type strings. Lookups are case-sensitive, so "Store" is not found.
        /// </summary>
        private static readonly Dictionary<string, BuildingType> _types = new Dictionary<string, BuildingType>();

        static BuildingType()
        {
            EMPLOYEE = Add("employee");
            BREEDING = Add("breeding");
            TRADE = Add("trade");
            STORE = Add("store");
            TICKET_OFFICE = Add("ticket_office");
			WASTE_BIN = Add("waste_bin");
        }

        private BuildingType(string type)
        {
            TypeString = type;
        }

        public static BuildingType EMPLOYEE { get; private set; }
        public static BuildingType BREEDING { get; private set; }
        public static BuildingType TRADE { get; private set; }
        public static BuildingType STORE { get; private set; }
        public static BuildingType TICKET_OFFICE { get; private set; }
		public static BuildingType WASTE_BIN { get; private set; }

        public string TypeString { get; private set; }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same string is registered twice.
        /// </summary>
        protected static BuildingType Add(string type)
        {
            BuildingType buildingType = new BuildingType(type);
            _types.Add(type, buildingType);
            return buildingType;
        }

        /// <summary>
        /// Value equality on TypeString, so any two instances with the same string are equal; null
        /// or an object of another type yields false.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is BuildingType) {
                var other = (BuildingType) obj;
                if (other.TypeString != null && other.TypeString.Equals(TypeString))
                    return true;
            }
            return false;
        }

        public override int GetHashCode() {
            return TypeString.GetHashCode();
        }

        /// <summary>
        /// "store" returns the shared STORE instance. An unregistered or differently cased string
        /// throws InvalidCastException, and null throws from ContainsKey.
        /// </summary>
        public static implicit operator BuildingType(string s)
        {
            if (_types.ContainsKey(s))
            {
                return _types[s];
            }

            throw new InvalidCastException("Cannot cast " + s + " to BuildingType: no type found for " + s);
        }

        public static bool operator ==(BuildingType a, BuildingType b)
        {
            // Casting to object compares references without re-entering this operator. Two nulls
            // are equal, and one null against an instance is not.
            if ((object)a == null || (object)b == null)
            {
                return (object)a == (object)b;
            }
            return a.Equals(b);
        }

        public static bool operator ==(BuildingType a, string b)
        {
            // A null on either side yields false, even when both are null. An unregistered string
            // such as "shop" throws instead of returning false, and != inherits both behaviours.
            if ((object)a == null || b == null)
            {
                return false;
            }
            if (!_types.ContainsKey(b))
            {
                throw new InvalidCastException("Cannot cast " + b + " to BuildingType: no type found for " + b);
            }
            return a.Equals(_types[b]);
        }

        public static bool operator !=(BuildingType a, BuildingType b) {
            return !(a == b);
        }

        public static bool operator !=(BuildingType a, string b) {
            return !(a == b);
        }
        

    }

    internal class BuildingTypesConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Type type = typeof(BuildingType);
            // GetProperties also returns public static properties, so the six BuildingType
            // properties are read with a null target; TypeString is a string and is skipped.
            PropertyInfo[] properties = type.GetProperties();
            List<string> values = new List<string>();

            foreach (PropertyInfo prop in properties)
            {
                if (prop.PropertyType == typeof(BuildingType))
                {
                    values.Add(((BuildingType)prop.GetValue(null, null)).TypeString);
                }
            }
            return new StandardValuesCollection(values);
        }
    }
}
