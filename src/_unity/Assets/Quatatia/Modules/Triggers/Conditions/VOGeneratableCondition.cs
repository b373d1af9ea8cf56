/*
 * Base for JSON-described condition generators, the condition-side twin of VOGeneratableAction.
 * Subclasses must carry ConditionGeneratorAttribute; _id is the class name, type is the
 * attribute's ConditionGeneratorClass name, and the converter uses _id to pick the class to
 * create. Each generator also carries calc_start_count and a chance value for generation.
 */
using System;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using Newtonsoft.Json.Serialization;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions.Generation
{
    [JsonConverter(typeof(VOGeneratableConditionConverter))]

    public abstract class VOGeneratableCondition
    {
        private string _generateType;

        public VOGeneratableCondition()
        {
            Type conditionType = this.GetType();
            // The check uses inherit set to true, so the attribute may sit on a base class; a
            // subclass without it throws when constructed.
            if (!conditionType.IsDefined(typeof(ConditionGeneratorAttribute), true))
            {
                throw new Exception("ConditionGeneratorAttribute is missing on class " + conditionType.Name);
            }
        }


        [JsonProperty("_id")]
        [Browsable(false)]
        public string Id
        {
            get { return this.GetType().Name; }
            set { }
        }


        [JsonProperty("calc_start_count")]
        public virtual bool CalcStartCount { get; set; }

        /// <summary>
        /// DefaultValue does not assign the property, so a new instance has Chance 0 until it is
        /// set, for example from JSON.
        /// </summary>
        [JsonProperty("chance")]
        [Description("You can define a chance (1-100) for generating this condition. There must be at least 1 condition with 100% on any task.")]
        [DefaultValue(100)]
        public int Chance { get; set; }

        [JsonProperty("type")]
        [Browsable(false)]
        public string GenerateType
        {
            get
            {
                // Resolved once from the attributes and cached; the empty setter keeps JSON from
                // overriding it.
                if (String.IsNullOrEmpty(_generateType))
                {
                    object[] runtimeAttributes = this.GetType().GetCustomAttributes(true);
                    foreach (object runtimeAttribute in runtimeAttributes)
                    {
                        var generatorAttribute = runtimeAttribute as ConditionGeneratorAttribute;
                        if (generatorAttribute == null)
                        {
                            continue;
                        }

                        _generateType = generatorAttribute.ConditionGeneratorClass.Name;
                        break;
                    }
                }

                return _generateType;
            }
            set { }
        }
    }

    class VOGeneratableConditionConverter : JsonCreationConverter<VOGeneratableCondition>
    {
        protected override VOGeneratableCondition Create(Type objectType, JObject jObject)
        {
            // Looks in the Conditions namespace, so concrete generators must live there rather
            // than in Generation; a name that is not found yields null and leads to the exception
            // below.
            Type type = Type.GetType("GalsaNia.Quatatia.Modules.Triggers.Conditions." + jObject["_id"].ToString());

            if (type == null)
            {
                throw new NotImplementedException("GalsaNia.Quatatia.Modules.Triggers.Conditions." + jObject["_id"] + " is not implemented");
            }

            return (VOGeneratableCondition)Activator.CreateInstance(type);
        }
    }
}
