/*
 * Sends the new name as the "login" field of the transfer data. Executing the command changes
 * nothing locally, so every effect comes from the server's answer. ActionDone starts from a
 * response that holds the requested name, overwrites it with the answer's fields and applies the
 * name only on success. ActionFailed publishes a failed response, so listeners hear back in both
 * cases.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Settings;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using Newtonsoft.Json;

namespace GalsaNia.Quatatia.User.Commands
{
    /// <summary>
    /// Asks the server to give the user's login a new name, at once. On the server's answer the user and the
    /// settings take the name (validated), and UserNameChangedMessage tells the answer; a refused name
    /// (State "user_exists") leaves them as they are.
    /// </summary>
    public class SetLoginPasswordCommand : AbstractCommand
    {
        private readonly IUserManager _userManager;
        private readonly ISettingsManager _settingsManager;
        private readonly string _newName;

        public SetLoginPasswordCommand(IUserManager userManager, ISettingsManager settingsManager, string newName)
        {
            _userManager = userManager;
            _settingsManager = settingsManager;
            _newName = newName;

            // The instant batch type sends the batch at once instead of leaving the command to
            // wait in the lazy batch.
            _batchType = BatchType.Instant;
        }

        public override string CommandName
        {
            get { return "setLoginPassword"; }
        }

        /// <summary>
        /// Empty: nothing changes locally until the server answers.
        /// </summary>
        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("login", _newName);
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);

            // Username starts as the requested name, so an answer without data still reports it.
            // Success stays false unless the answer's data sets it.
            var response = new ChangeUserNameResponse { Username = _newName };
            if (result.data != null)
            {
                RemoteServices.Converter.PopulateObject(response, result.data.ToString(Formatting.None), false);
            }

            if (response.Success)
            {
                _userManager.User.Username = response.Username;
                _settingsManager.Settings.UsernameValidated = true;
            }

            _messageBus.Publish(new UserNameChangedMessage(this, response));
        }

        public override void ActionFailed(ExecutionBatchResult result)
        {
            base.ActionFailed(result);

            _messageBus.Publish(new UserNameChangedMessage(this, new ChangeUserNameResponse { Success = false, Username = _newName }));
        }
    }
}
