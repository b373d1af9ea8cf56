/*
 * A command named "photoShared" that adds one to the "photos_shared" statistic and sends no extra
 * data.
 */
namespace GalsaNia.Quatatia.Modules.PhotoShare.Commands
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using GalsaNia.Quatatia.Modules.Commands;

    [UsedImplicitly]
    public class PhotoSharedCommand : AbstractCommand
    {
        public override string CommandName { get { return "photoShared"; } }

        #region implemented abstract members of AbstractCommand

        protected override void AddTransferData(Dictionary<string, object> data)
        {
        }

        protected override void ExecuteCommand()
        {
            // PhotosSharedCondition reads the same key, so the two strings must match.
            _statistics.IncrementStat("photos_shared", 1f);
        }
        #endregion
    }
}
