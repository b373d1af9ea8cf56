/*
 * Sends the given settings object to the server as the "saveSettings" command and, once the batch
 * result comes back, copies its low-memory flag into PlayerPrefs. Executing the command does
 * nothing locally; its whole effect comes from the transfer data and the completion callback.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Settings.Commands
{
	public class SaveSettingsCommand : AbstractCommand
	{
        private ISettings _settings;

        public SaveSettingsCommand(ISettings settings)
        {
            _settings = settings;

            _batchType = BatchType.Instant;
        }

	    protected override void ExecuteCommand ()
	    {
	    }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("settings", _settings);
        }

        public override string CommandName
        {
            get { return "saveSettings"; }
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // Written as "True" or "False", the same form SettingsManager writes under this key.
            PlayerPrefs.SetString("low_memory_active", _settings.LowMemoryActive.ToString());
        }
    }
}
