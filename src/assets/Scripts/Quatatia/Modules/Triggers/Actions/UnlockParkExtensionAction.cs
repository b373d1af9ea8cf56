/*
 * Trigger action that makes a park extension available for purchase and, when GrantExtension is
 * set, also extends the park with it and counts the park_extended statistic. As a visualizable
 * action, it supplies the UI with localized text, an icon, a tooltip, a sort value and a rarity.
 * PlayExecuteEffect runs only for granted extensions. It starts fireworks, focuses on the
 * extension's centre cell and hides all windows. The extension manager is looked up lazily through
 * the ServiceLocator and then cached.
 */
using Newtonsoft.Json;
using GalsaNia.Quatatia.Modules.Extension;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.ToolTips;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Triggers.Actions.ToolTip;
using GalsaNia.Core.Game;
using GalsaNia.Core.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.WonderlandEditor;
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions {
    [Serializable]
    [Description ("Used to unlock Park Extensions.")]
    public class UnlockParkExtensionAction : VOAction, IVisualizableAction {
        /// <summary>
        /// Cache for the lazy lookup in ExtensionManager.
        /// </summary>
        private IExtensionManager _extensionManager;

        public UnlockParkExtensionAction () : base () {}

        [JsonProperty ("extension_id")]
        [TypeConverter (typeof (ExtensionFieldConverter))]
        public String ExtensionId { get; set; }

        [Description ("If false: just makes the extension available to buy. If true: unlocks extension for the user, no purchase required.")]
        [JsonProperty ("grant_extension")]
        public Boolean GrantExtension { get; set; }

        [Description ("Featured actions receive a special highlight in the UI.")]
        [DefaultValue (false)]
        [JsonProperty ("featured")]
        public FeaturedType Featured { get; set; }

        /// <summary>
        /// Resolves the service on first use, so the action can be deserialized before services are
        /// registered.
        /// </summary>
        IExtensionManager ExtensionManager {
            get {
                if (_extensionManager == null) {
                    _extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
                }
                return _extensionManager;
            }
        }

        /// <summary>
        /// Availability is set in every case, even when granting, and before ExtendPark.
        /// </summary>
        public override void Execute (Dictionary<GlobalActionParam, object> globalActionParams) {
            ExtensionManager.MakeExtensionAvailable (ExtensionId);
            if (GrantExtension) {
                // The statistic is incremented before the park is extended, and only when the
                // extension is granted.
                ServiceLocator.Instance.GetService<IStatistics>().IncrementStat ("park_extended", 1);
                ExtensionManager.ExtendPark (ExtensionId);
            }
        }

        /// <summary>
        /// Hidden from the editor property grid and kept out of JSON, since the value is fixed.
        /// </summary>
        [Browsable (false)]
        [JsonIgnore]
        public ActionSortValue SortValue {
            get { return ActionSortValue.Products; }
        }

        /// <summary>
        /// This action has no amount, so the amount text is empty.
        /// </summary>
        public String GetAmountText () {
            return string.Empty;
        }

        public String GetDescription () {
            return Loca.Get ("tt_unlock_extension_action_text");
        }
        
        public string GetAmountWithName()
        {
            return Loca.Get("unlock_park_extension_name");
        }

        public string GetIconName () {
            return "icon_enlargen_enclosure";
        }

        public Sprite GetIcon () {
            return IconUtils.GetIcon("icon_enlargen_enclosure");
        }

        /// <summary>
        /// No secondary icon is shown for this action.
        /// </summary>
        public Sprite GetSubIcon () {
            return null;
        }

        public IToolTipConfig GetToolTipConfig ( ActionToolTipTrigger trigger ) {
            return new ToolTipConfig ( Loca.Get ( "tt_unlock_extension_action_title" ), Loca.Get ( "tt_unlock_extension_action_text" ), trigger );
        }

        /// <summary>
        /// Returns true only when an effect was played, which happens only for granted extensions.
        /// </summary>
        public bool PlayExecuteEffect(Vector3 startPos)
        {
            IParkExtension extension;
            if (GrantExtension)
            {
                extension = ExtensionManager.ShowFireWork(ExtensionId);
                IMessageBus msgBus = ServiceLocator.Instance.GetService<IMessageBus>();

                // Focuses on the extension's centre cell using integer halves. For example, CellX
                // 10 with Width 5 gives x 12, and CellY 4 with Height 3 gives y 5, with z always
                // 0.
                msgBus.Publish(new FocusMessage(Cell.GetCell(extension.CellX + (extension.Width / 2), extension.CellY + (extension.Height / 2), 0), this));
                // Windows are hidden after the focus message is published.
                msgBus.Publish(new HideAllWindowsMessage(this));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always reports common rarity.
        /// </summary>
        public ProductRarity GetRarity()
        {
            return ProductRarity.common;
        }
    }
}
