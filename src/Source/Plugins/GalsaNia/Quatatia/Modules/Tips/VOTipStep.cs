/*
 * One step of a tip, read from JSON with its step_id and image name. Its description and title are
 * looked up in localization on first access, from keys built from StepId, and then cached.
 * StepIndex and Parent are set by VOTip.Initialize after loading.
 */
using System;
using System.Runtime.Serialization;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.Modules.Tips
{
    [Serializable]
    public class VOTipStep
    {
        [JsonProperty("step_id")]
        public string StepId { get; set; }
        public int StepIndex { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Parent points back to the tip whose Steps contain this step, so excluding it keeps
        /// serializers from following that loop.
        /// </summary>
        [JsonIgnore, IgnoreDataMember]
        public ITip Parent { get; set; }

        private string _description;
        public string Description
        {
            get
            {
                if (_description == null)
                {
                    _description = Loca.Get(StepId + "_description");
                }
                return _description;
            }
        }

        private string _title;
        public string Title
        {
            get
            {
                if (_title == null)
                {
                    _title = Loca.Get(StepId + "_title");
                }
                return _title;
            }
        }
    }
}
