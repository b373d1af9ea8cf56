/*
 * Tip record deserialized from JSON, with its id, category, display type and ordered steps. Name
 * is looked up in localization on first access and then cached. Initialize links every step back
 * to this tip and numbers the steps from 1.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tips
{
    [Serializable]
    public class VOTip : ITip
    {
        [JsonProperty("_id")]
        public MongoId Id { get; set; }
        public List<VOTipStep> Steps { get; set; }
        public TipCategory Category { get; set; }
        public TipType Type { get; set; }

        private string _name;
        public string Name
        {
            get
            {
                if (_name == null)
                {
                    _name = Loca.Get("tips_" + (string)Id + "_name");
                }
                return _name;
            }
        }

        public void Initialize()
        {
            int step = 0;
            foreach(VOTipStep tipStep in Steps) {
                // The pre-increment starts numbering at 1, so three steps get 1, 2 and 3.
                tipStep.StepIndex = ++step;
                tipStep.Parent = this;
            }
        }
    }
}
