/*
 * Base for serializable trigger actions, plus the JSON converter that rebuilds them. Each action
 * writes its runtime class name as type, and IActionConverter turns that name back into an
 * instance of the class of that name in this namespace. Subclasses implement Execute and may
 * override MayExecute and AddParams.
 */
using System.ComponentModel;
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [JsonObject(MemberSerialization.OptOut)]
    public abstract class VOAction : IAction
    {
        public abstract void Execute(Dictionary<GlobalActionParam, object> globalActionParams);

        [JsonProperty("type")]
        [Browsable(false)]
        public string Type
        {
            get { return this.GetType().Name; }
            set { }
        }

        protected VOAction()
        {

        }

        public virtual bool MayExecute(out string reason)
        {
            reason = string.Empty;
            return true;
        }

        /// <summary>
        /// Builds a fresh dictionary on each call and lets the subclass fill it through AddParams.
        /// </summary>
        public Dictionary<string, object> GetParams()
        {
            var paramDic = new Dictionary<string, object>();
            AddParams(paramDic);
            return paramDic;
        }

        protected virtual void AddParams(Dictionary<string, object> backendParams)
        {

        }

        public override string ToString()
        {
            return Type;
        }
    }

    class IActionConverter : JsonCreationConverter<IAction>
    {
        protected override IAction Create(Type objectType, JObject jObject)
        {
            // Example: type RemoveTriggerAction resolves to
            // GalsaNia.Quatatia.Modules.Triggers.Actions.RemoveTriggerAction, which is created
            // through its parameterless constructor.
            Type type = Type.GetType("GalsaNia.Quatatia.Modules.Triggers.Actions." + jObject["type"].ToString());
            return (IAction)Activator.CreateInstance(type);
        }
    }
}
