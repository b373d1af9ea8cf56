/*
 * Base for JSON-described action generators. Every subclass must carry ActionGeneratorAttribute,
 * which the constructor checks. It serializes its own class name as _id and the attribute's
 * ActionClass name as type, and VOGeneratableActionConverter reads _id back to choose the concrete
 * class to create.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using Newtonsoft.Json.Serialization;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions.Generation
{
    [JsonConverter(typeof(VOGeneratableActionConverter))]

    public abstract class VOGeneratableAction
    {
        private string _generateType;

        public VOGeneratableAction()
        {
            // Throwing here means a subclass without the attribute cannot be instantiated at all;
            // with inherit set to true, an attribute on a base class also counts.
            Type actionType = this.GetType();
            if (!actionType.IsDefined(typeof(ActionGeneratorAttribute), true))
            {
                throw new Exception("ActionGeneratorAttribute is missing on class " + actionType.Name);
            }
        }

        [JsonProperty("_id")]
        [Browsable(false)]
        public string Id
        {
            get { return this.GetType().Name; }
            set { }
        }

        [JsonProperty("type")]
        [Browsable(false)]
        public string GenerateType
        {
            get
            {
                // The name is looked up once and cached in _generateType; the empty setter
                // discards incoming values, so JSON never overrides it.
                if (String.IsNullOrEmpty(_generateType))
                {
                    object[] runtimeAttributes = this.GetType().GetCustomAttributes(true);
                    foreach (object runtimeAttribute in runtimeAttributes)
                    {
                        var generatorAttribute = runtimeAttribute as ActionGeneratorAttribute;
                        if (generatorAttribute == null)
                        {
                            continue;
                        }

                        _generateType = generatorAttribute.ActionClass.Name;
                        break;
                    }
                }

                return _generateType;
            }
            set { }
        }
    }

    class VOGeneratableActionConverter : JsonCreationConverter<VOGeneratableAction>
    {
        protected override VOGeneratableAction Create(Type objectType, JObject jObject)
        {
            // Resolves _id under the Actions namespace, not Generation, so concrete generators
            // must be declared there; an unknown name makes Type.GetType return null, which leads
            // to the exception below.
            Type type = Type.GetType("GalsaNia.Quatatia.Modules.Triggers.Actions." + jObject["_id"].ToString());

            if (type == null)
            {
                throw new NotImplementedException("GalsaNia.Quatatia.Modules.Triggers.Actions." + jObject["_id"] + " is not implemented");
            }

            return (VOGeneratableAction)Activator.CreateInstance(type);
        }
    }
}
