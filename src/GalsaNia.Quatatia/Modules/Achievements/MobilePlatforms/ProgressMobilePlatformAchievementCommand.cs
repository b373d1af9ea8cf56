/*
 * Command that sends an achievement template's Id to the server under the name
 * progressMobilePlatformAchievement. Once the batch result reports success, it hands the task back
 * to whichever mobile platform manager is registered, so that manager can update the platform.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Achievements.MobilePlatforms
{
    public class ProgressMobilePlatformAchievementCommand : AbstractCommand
    {
        private AchievementTask _task;
        public ProgressMobilePlatformAchievementCommand(AchievementTask task)
        {
            _task = task;
        }

        public override string CommandName
        {
            get
            {
                return "progressMobilePlatformAchievement";
            }
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("id", _task.Template.Id);
        }

        protected override void ExecuteCommand()
        {
        }

        /// <summary>
        /// ExecuteCommand does no local work, and a failed result leaves the platform untouched.
        /// </summary>
        public override void ActionDone(ExecutionBatchResult result)
        {
            if (result.success)
            {
                ServiceLocator.Instance.GetService<IMobilePlatformManager>().ProgressResponseReceived(_task);
            }
        }
    }
}
