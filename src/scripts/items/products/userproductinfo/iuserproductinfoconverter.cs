/*
 * Json.NET creation converter for IUserProductInfo. It reads the object's "type" field and
 * instantiates the class of that name in the UserProductInfo namespace through its parameterless
 * constructor.
 */
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using System;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo
{
    class IUserProductInfoConverter : JsonCreationConverter<IUserProductInfo>
    {
        protected override IUserProductInfo Create(Type objectType, JObject jObject)
        {
            // Type.GetType with an unqualified name searches only the calling assembly and
            // mscorlib. An unknown "type" yields null, and Activator.CreateInstance then throws
            // ArgumentNullException.
            var baseType = Type.GetType("GalsaNia.Quatatia.Modules.Items.Products.UserProductInfo." + jObject["type"]);
            return (IUserProductInfo)Activator.CreateInstance(baseType);
        }
    }
}
