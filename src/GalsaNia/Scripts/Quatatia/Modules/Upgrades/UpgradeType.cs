/*
 * Keeps a string-keyed registry of upgrade kinds, and the static constructor creates one shared
 * instance per known name. The implicit string cast and the string comparison operator look names
 * up in that dictionary and throw InvalidCastException for names it does not hold. Equality and
 * hashing go by TypeString, so two instances with the same name compare equal. The constructor is
 * private, so outside code gets instances through the static properties or the string cast.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace GalsaNia.Quatatia.Modules.Upgrades {
   
    /// <summary>
    /// 
    /// You can get instances via implicit cast from string.
    /// 
    /// Example:
    /// 
    ///   UpgradeType upgradeType = "experience_factor"; //upgradeType will contain the assigned type: UpgradeType.EXPERIENCE_FACTOR
    ///   Equals(upgradeType, UpgradeType.EXPERIENCE_FACTOR); //This should always be true.
    /// 
    /// Important: If you need to define a new type, make sure you implement a static method for that type and register it in the static constructor.
    /// 
    /// </summary>
    [Serializable]
    [JsonObject]
    public class UpgradeType {
        
        /// <summary>
        /// Filled by the static constructor through Add; the cast and the string operators look
        /// names up here.
        /// </summary>
        private static Dictionary<string, UpgradeType> _types;

        #region Statics ReadOnlys

        public static UpgradeType NONE { get; private set; }

        // Attribute Changes
        public static UpgradeType EXPERIENCE_FACTOR { get; private set; }
        public static UpgradeType REPAIR { get; private set; }

        // Values Changes
        public static UpgradeType WAREHOUSE_SPACE { get; private set; }
        public static UpgradeType MONEY_CAP { get; private set; }

       #endregion

        static UpgradeType()
        {
            _types = new Dictionary<string, UpgradeType>();

            NONE = Add("none");

            // Attribute Changes
            EXPERIENCE_FACTOR = Add("experience_factor");
            REPAIR = Add("repair");

            // Values Changes
            WAREHOUSE_SPACE = Add("warehouse_space");
            MONEY_CAP = Add("money_cap");
        }

        private UpgradeType(string type)
        {
            TypeString = type;
        }

        public string TypeString { get; private set; }

        protected static UpgradeType Add(string type) {
            UpgradeType t = new UpgradeType(type);
            // Dictionary.Add throws ArgumentException for a name that is already registered, so
            // each name can be added only once.
            _types.Add(type, t);
            return t;
        }

        #region Overrides

        /// <summary>
        /// Matches by name only; null or an object of another type gives false.
        /// </summary>
        public override bool Equals(object obj) {

            if (obj is UpgradeType) {
                UpgradeType other = (UpgradeType)obj;
                if (other.TypeString != null) { 
                    if(other.TypeString.Equals(this.TypeString)) {
                        return true;
                    }
                } 
            }
            
            return false;
        }
        
        /// <summary>
        /// Hashes TypeString, so it agrees with Equals.
        /// </summary>
        public override int GetHashCode() {
            return this.TypeString.GetHashCode();
        }
        
        public static implicit operator UpgradeType(string s) {
            if (_types.ContainsKey(s)) {
                return _types[s];
            }
            
            throw new InvalidCastException("Cannot cast " + s + " to SkillType: no type found for " + s);
        }

        public static bool operator ==(UpgradeType a, UpgradeType b)
        {

            // Two nulls are equal and one null is not; the casts to object keep this operator from
            // calling itself.
            if ((object)a == null || (object)b == null) {
                return (object)a == (object)b;
            }

            return a.Equals(b);
        }

        public static bool operator ==(UpgradeType a, string b) {
            
            // A null on either side returns false before any lookup, so an unknown name throws
            // only when both sides are non-null.
            if ((object)a == null || b == null) {
                return false;
            }

            if (!_types.ContainsKey(b)) {
                throw new InvalidCastException("Cannot cast " + b + " to SkillType: no type found for " + b);
            }
            
            return a.Equals(_types[b]);
        }
        
        public static bool operator !=(UpgradeType a, UpgradeType b) {
            return !(a == b);
        }

        public static bool operator !=(UpgradeType a, string b) {
            return !(a == b);
        }

        #endregion
    }
}
