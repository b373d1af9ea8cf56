/*
 * A statistic-based condition counting tasks finished for one provider. The watched statistic is
 * the provider id plus "_tasks_finished", so "baker" watches "baker_tasks_finished". The task text
 * comes from the localization key "condition_tasks_finished_for_<id>_text". Icons, the extra icon
 * text and the tooltip are all null, and a click does nothing.
 */
using System;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Cache;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Services;
using GalsaNia.WonderlandEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Construction;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Upgrades;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Modules.Mongo;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public class TasksFinishedByProviderCondition : StatisticChangedCondition
	{
		public TasksFinishedByProviderCondition() { }

	    /// <summary>
	    /// Editor attributes tie the value to the "villagers"/"identifier" field, and JSON stores
	    /// it as "provider_id".
	    /// </summary>
	    [ExcelField("villagers", "identifier", false)]
	    [TypeConverter(typeof(ExcelFieldConverter))]
	    [JsonProperty("provider_id")]
	    public string ProviderId { get; set; }

        protected override string StatisticField
        {
            // A null ProviderId concatenates as empty, giving "_tasks_finished".
            get { return ProviderId + "_tasks_finished"; }
        }

		/// <summary>
		/// Callers get null for the icon and must cope with having no icon.
		/// </summary>
		public override Sprite GetIcon()
        {
            return null;
        }

        public override Sprite GetAdditionalIcon()
        {
            return null;
        }

        public override string GetAdditionalIconText()
        {
            return null;
        }

        /// <summary>
        /// The localization key is built per provider, so each provider id needs its own entry.
        /// </summary>
        public override string GetTaskText()
        {
            return Loca.Get("condition_tasks_finished_for_" + ProviderId + "_text");
        }

        public override string GetTooltip()
        {
            return null;
        }

        /// <summary>
        /// Clicking this condition is a no-op.
        /// </summary>
        public override void OnClick()
        {
        }
	}
}
