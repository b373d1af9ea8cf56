/*
 * Scene component that decides which database tables go into the local cache and supplies the
 * shared BinaryFormatter used for it. Awake stores the component in the static Instance. IsCached
 * reads Instance without a null check, so Awake must have run first. _allowedTables is a fixed
 * list, and ExcludeTables set in the Inspector removes entries from it.
 */
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cache
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;

    public class DBCacheConfig : MonoBehaviour 
    {
        private static List<string> _allowedTables = new List<string>() { "getBuyOptions", "getExtensions", "getGameConstantsTable", "getGamePrototypes", "getPaymentPrototypes", "getLevels", "getProducts", "getTaskData", "getTips", "LocaPart", "Textures" };

        public static DBCacheConfig Instance;
        public bool FilterEnabled;
        public string[] ExcludeTables;

        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// With the filter off, every name counts as cached. With it on, a name must be in the
        /// allowed list and not in ExcludeTables; for example, adding getTips to ExcludeTables
        /// makes it uncached. ExcludeTables must then be non-null.
        /// </summary>
        public static bool IsCached(string s)
        {
            return !Instance.FilterEnabled || (_allowedTables.Contains(s) && !Instance.ExcludeTables.Contains(s));
        }

        /// <summary>
        /// Returns a new list on each call: the allowed tables minus ExcludeTables, regardless of
        /// FilterEnabled. It returns the full list when Instance or ExcludeTables is null.
        /// </summary>
        public static List<string> Tables
        {
            get
            {
                List<string> tables = new List<string>();
                foreach (var table in _allowedTables)
                {
                    if (Instance == null || Instance.ExcludeTables == null || !Instance.ExcludeTables.Contains(table))
                    {
                        tables.Add(table);
                    }
                }
                return tables;
            }
        }

        private static BinaryFormatter _bFormatter;
        /// <summary>
        /// Built once on first access and then shared. Its SurrogateSelector registers surrogates
        /// for JObject, JArray, Cell and Rectangle2D in every streaming context, so values of those
        /// types can be written and read.
        /// </summary>
        public static BinaryFormatter BinaryFormatter
        {
            get
            {
                if (_bFormatter == null)
                {
                    _bFormatter = new BinaryFormatter();

                    var surrogateSelector = new System.Runtime.Serialization.SurrogateSelector();
                    var ctx = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All);

                    var jobjectSurrogate = new JObjectSerializationSurrogate();

                    surrogateSelector.AddSurrogate(typeof(Newtonsoft.Json.Linq.JObject), ctx, jobjectSurrogate);


                    var jarraySurrogate = new JArraySerializationSurrogate();

                    surrogateSelector.AddSurrogate(typeof(Newtonsoft.Json.Linq.JArray), ctx, jarraySurrogate);

                    var cellSurrogate = new CellSerializationSurrogate();

                    surrogateSelector.AddSurrogate(typeof(GalsaNia.Core.Game.Cell), ctx, cellSurrogate);

                    var rectSurrogate = new Rectangle2DSerializationSurrogate();

                    surrogateSelector.AddSurrogate(typeof(GalsaNia.Core.Game.Rectangle2D), ctx, rectSurrogate);

                    _bFormatter.SurrogateSelector = surrogateSelector;
                }

                return _bFormatter;
            }
        }
    }
}
