/*
 * Trigger action that requests a tip popup by publishing a ShowTipMessage with tip_id on the
 * message bus. TipManager handles that message by looking up the tip and opening a
 * TipNotification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Tips.Messages;
using GalsaNia.Quatatia.Modules.Triggers;
using GalsaNia.WonderlandEditor;

namespace GalsaNia.Quatatia.Modules.Triggers.Actions
{
    [Serializable]
    [Description("Displays a tip notification.")]
    public class ShowTipAction : VOAction
    {
        /// <summary>
        /// Identifier of the tip to show, matched against tip ids by TipManager.GetTip.
        /// </summary>
        [ExcelField("tips", "identifier", false), TypeConverter(typeof(ExcelFieldConverter))]
        public string tip_id { get; set; }

        public override void Execute(Dictionary<GlobalActionParam, object> globalActionParams)
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Publish(new ShowTipMessage(this, tip_id));
        }
    }
}
