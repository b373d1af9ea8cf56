/*
 * Trigger action that grants Amount boosters of one template. Execute adds them one by one through
 * the booster manager and records each new booster id. AddParams then sends those ids and the
 * current user level as backend parameters, so it relies on Execute having run first in the same
 * action. The visualization methods describe the reward in the UI. They resolve the template
 * lazily through the service locator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using UnityEngine;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;

using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Description("Grants X boosters of the given id.")]
    public class AddBoosterAction : VOAction, IVisualizableAction
    {
        /// <summary>
        /// Cached template resolved on first use. It is kept out of serialization.
        /// </summary>
        [NonSerialized]
        IBoosterTemplate _booster;

        int _amount = 1;

        /// <summary>
        /// Ids of the boosters created by the latest Execute.
        /// </summary>
        [NonSerialized]
        List<string> _addedBoosters = new List<string>();

        #region Properties

        [ExcelField("booster", "identifier")]
        [TypeConverter(typeof(ExcelFieldConverter))]
        [JsonProperty("booster_id")]
        public string BoosterId { get; set; }

        [JsonProperty("amount")]
        [DefaultValue(1)]
        public int Amount
        {
            get
            {
                return _amount;
            }

            set
            {
                // Values of zero or below become 1. For example, 0 or -3 becomes 1, and 5 stays 5.
                _amount = value > 0 ? value : 1;
            }
        }

        [Description("Featured actions receive a special highlight in the UI.")]
        [DefaultValue(false)]
        [JsonProperty("featured")]
        public FeaturedType Featured { get; set; }

        [JsonIgnore]
        [Browsable(false)]
        public ActionSortValue SortValue { get { return ActionSortValue.Products; } }

        #endregion

        #region Utility

        /// <summary>
        /// Looks the template up only while the cache is null, so a failed lookup is retried on the
        /// next call.
        /// </summary>
        protected IBoosterTemplate GetBooster()
        {
            if (this._booster == null)
            {
                var boosterManager = ServiceLocator.Instance.GetService<IBoosterManager>();
                this._booster = boosterManager.GetTemplate(this.BoosterId);
            }

            return this._booster;
        }
        #endregion

        #region Actions

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            // The list is replaced on each run, so the backend parameters describe only this
            // execution.
            _addedBoosters = new List<string>();
            var boosterManager = ServiceLocator.Instance.GetService<IBoosterManager>();

            for (int i = 0; i < this.Amount; i++)
            {
                // Each loop iteration creates one booster. Amount 3 adds three boosters and
                // records three ids.
                var booster = boosterManager.AddBooster(this.BoosterId);
                _addedBoosters.Add(booster.Id);
            }
        }

        protected override void AddParams( Dictionary<string, object> backendParams )
        {
            base.AddParams( backendParams );

            backendParams.Add( "booster_ids", _addedBoosters );
            // Sends the level at the time of reporting, read again from the level provider.
            backendParams.Add( "booster_level", ServiceLocator.Instance.GetService<IUserLevelProvider>().Level.Level );
        }

        #endregion

        #region ActionVisualization

        public string GetAmountText()
        {
            return this.Amount + "x";
        }

        public string GetAmountWithName()
        {
            // For example, an Amount of 2 gives "2 " followed by the translated booster name.
            return this.Amount + " " + this.GetBooster().NameTranslation;
        }

        public string GetDescription()
        {
            return this.GetBooster().DescriptionTranslation;
        }

        public string GetIconName()
        {
            return this.GetBooster().IconSmall;
        }

        public Sprite GetIcon()
        {
            return IconUtils.GetIcon(this.GetBooster().IconSmall);
        }

        public Sprite GetSubIcon()
        {
            return null;
        }

        public IToolTipConfig GetToolTipConfig(ActionToolTipTrigger trigger)
        {
            var booster = this.GetBooster();
            return new ToolTipConfig(
                booster.NameTranslation,
                booster.DescriptionTranslation,
                trigger
            );
        }

        public bool PlayExecuteEffect(Vector3 startPos)
        {
            return false;
        }

        public ProductRarity GetRarity()
        {
            // Booster rewards are always shown with epic rarity, whatever their template.
            return ProductRarity.epic;
        }

        #endregion
    }
}
