/*
 * Reads a park from JSON token by token instead of loading it whole. ReadJson remembers the last
 * property name and assigns the matching VOPark field when a scalar token follows it. When a token
 * without a value follows, such as an array or object start, ReadJson hands the reader to
 * ParseObjectList, ParseStringList or ParseObject. Each of these consumes that whole container and
 * leaves the reader on its closing token. Element objects are rebuilt as JSON text and
 * deserialized through the shared RemoteServices converter, except decoration items, which go
 * through their own converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Animals.Park;
using GalsaNia.Quatatia.Modules.Decoration;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.EnclosureDeco;
using GalsaNia.Quatatia.Modules.EnclosureObjects;
using GalsaNia.Quatatia.Modules.Enclosures;
using GalsaNia.Quatatia.Modules.Grounds;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Waste.Entities;
using GalsaNia.Quatatia.Modules.Visitors.Purchase;
using GalsaNia.Quatatia.Park;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Quatatia.ValueObjects
{
    /// <summary>
    /// Applied through the JsonConverter attribute on GetCompleteParkOfUserResponse.park.
    /// </summary>
    class VOParkConverter : JsonCreationConverter<VOPark> 
    {
        public VOParkConverter() : base() 
        {
            
        }

        /// <summary>
        /// Returns an empty park; ReadJson below builds its own instance and does not call this.
        /// </summary>
        protected override VOPark Create(Type objectType, JObject jObject)
        {
            return new VOPark();
        }

        /// <summary>
        /// Expects the reader on the park's StartObject. Fields are matched by the last property
        /// name seen, not by nesting depth, and properties missing from the switches are passed
        /// over token by token.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            VOPark result = new VOPark();
            // Empty means no property is pending; each PropertyName token sets it, and each token
            // without a value clears it.
            string key = string.Empty;
            
            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    var content = reader.Value;
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        key = content.ToString();
                    }

                    // Json.NET reports integer tokens as long values, so the cast below holds for
                    // numbers that fit in a long.
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        switch (key)
                        {
                            case "last_sim_update":
                                var epoche = (long)reader.Value;
                                result.last_sim_update = DateUtils.FromUnixTime(epoche);
                                break;
                            case "last_sim_tick":
                                result.last_sim_tick = CastToInt(content);
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.String)
                    {
                        switch (key)
                        {
                            case "_id":
                                result.Id = (MongoId)content.ToString();
                                break;
                            case "type":
                                result.ParkType = EnumConverter<ParkType>.Convert(content.ToString(), true);
                                break;
                        }
                    }
                    else if (reader.TokenType == JsonToken.Float)
                    {
                        switch (key)
                        {
                            case "pending_waste":
                                // The float is parsed again from its text form.
                                result.PendingWaste = float.Parse(content.ToString());
                                break;
                        }
                    }
                }
                else
                {
                    // Tokens without a value are StartArray, StartObject, EndArray, EndObject and
                    // null. If the pending key names a container field, the helper reads the whole
                    // container and leaves the reader on its closing token.
                    switch (key)
                    {
                        case "animals":
                            result.Animals = ParseObjectList<VOAnimal>(reader);
                            break;
                        case "buildings":
                            result.Buildings = ParseObjectList<VOBuilding>(reader);
                            break;
                        case "decoration":
                            result.Decoration = ParseObjectList<VODecoration>(reader, new VODecorationConverter());
                            break;
                        case "enclosures":
                            result.Enclosures = ParseObjectList<VOEnclosure>(reader);
                            break;
                        case "enclosure_objects":
                            result.EnclosureObjects = ParseObjectList<VOEnclosureObject>(reader);
                            break;
                        case "enclosure_decos":
                            result.EnclosureDecos = ParseObjectList<VOEnclosureDeco>(reader);
                            break;
                        case "grounds":
                            result.Grounds = ParseObjectList<VOGround>(reader);
                            break;
                        case "employee_teams":
                            result.EmployeeTeams = ParseObjectList<VOEmployeeTeam>(reader);
                            break;
                        case "waste":
                            result.Waste = ParseObjectList<VOWaste>(reader);
                            break;
                        case "unlocked_extensions":
                            result.UnlockedExtensions = ParseStringList(reader);
                            break;
                        case "available_extensions":
                            result.AvailableExtensions = ParseStringList(reader);
                            break;
                        case "purchase_info":
                            result.PurchaseInfo = ParseObject<VOPurchaseInfo>(reader);
                            break;
                    }

                    // The loop ends on an EndObject only when no key is pending. After
                    // purchase_info, JObject.Load leaves the reader on that object's EndObject
                    // with the key still set, so the loop goes on instead of stopping there.
                    if (reader.TokenType == JsonToken.EndObject && key == string.Empty)
                    {
                        break;
                    }

                    // Once the key is cleared, an EndObject that follows with no new property name
                    // in between ends the loop.
                    key = string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Parses the text form with int.Parse; values outside the int range throw
        /// OverflowException.
        /// </summary>
        private int CastToInt(object value)
        {
            return int.Parse(value.ToString());
        }

        /// <summary>
        /// JObject.Load reads from the current StartObject through its matching EndObject; the
        /// object is written back as compact text and deserialized as T.
        /// </summary>
        T ParseObject<T>(JsonReader reader)
        {
            JObject jObject = JObject.Load(reader);
            return GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<T>(jObject.ToString(Formatting.None));
        }

        List<string> ParseStringList(JsonReader reader)
        {
            var list = new List<string>();

            // The array's EndArray has the same depth as its start token, so the loop stops there.
            // An empty array stops on the first read and yields an empty list, and only String
            // tokens are collected.
            int depth = reader.Depth;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.String)
                {
                    list.Add(reader.Value.ToString());
                }

                if (reader.Depth <= depth)
                {
                    break;
                }
            }

            return list;
        }

        List<T> ParseObjectList<T>(JsonReader reader)
        {
            var list = new List<T>();

            // JObject.Load leaves the reader on each element's EndObject, one level deeper than
            // the array, so the depth test fires only at EndArray. For example, [{...},{...}]
            // yields two items and [] yields none.
            int depth = reader.Depth;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.StartObject)
                {
                    JObject jObject = JObject.Load(reader);
                    T obj = GalsaNia.Core.WebServices.RemoteServices.Converter.DeserializeObject<T>(jObject.ToString(Formatting.None));
                    list.Add(obj);
                }

                if (reader.Depth <= depth)
                {
                    break;
                }
            }

            return list;
        }

        /// <summary>
        /// The given converter reads each object element, with the type, existing value and
        /// serializer arguments passed as null. The depth test that follows expects the converter
        /// to stop inside the array.
        /// </summary>
        List<T> ParseObjectList<T>(JsonReader reader, JsonCreationConverter<T> converter)
        {
            var list = new List<T>();
            
            int depth = reader.Depth;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.StartObject)
                {
                    list.Add((T) converter.ReadJson(reader, null, null, null));
                }

                if (reader.Depth <= depth)
                {
                    break;
                }
            }

            return list;
        }

        /// <summary>
        /// Advances past the current container and returns an empty dictionary; no entries are read
        /// into it.
        /// </summary>
        Dictionary<TKey, TValue> ParseDictionary<TKey, TValue>(JsonReader reader)
        {
            var result = new Dictionary<TKey, TValue>();

            int depth = reader.Depth;

            while (reader.Read())
            {
                if (reader.Depth <= depth)
                {
                    break;
                }
            }

            return result;
        }
    }
}
