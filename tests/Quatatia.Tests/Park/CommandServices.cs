/*
 * Swaps out the services that all commands share through static fields, so that one test's
 * commands can be given that test's services and the earlier ones restored afterwards. Keep saves
 * and clears the fields and must run before the test's services are set up; GiveBack restores them
 * from the saved array and needs Keep to have run first.
 */
using System.Collections.Generic;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Util;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.WebServices.Batches;

namespace Quatatia.Tests.Park
{
    // the commands take their services once for all (static): this test's commands get this test's
    // services, and the others' are given back afterwards
    internal class CommandServices : AbstractCommand
    {
        /// <summary>
        /// The seven saved services, kept in the order GiveBack reads them back by index.
        /// </summary>
        private static object[] _kept;

        /// <summary>
        /// The command members are empty; the class is used only for its static methods.
        /// </summary>
        public override string CommandName
        {
            get { return string.Empty; }
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
        }

        public static void Keep()
        {
            _kept = new object[] { _batchManager, _messageBus, _productManager, _instanceManager, _statistics, _systemlog, _coroutineStarter };
            _batchManager = null;
            _messageBus = null;
            _productManager = null;
            _instanceManager = null;
            _statistics = null;
            _systemlog = null;
            _coroutineStarter = null;
        }

        public static void GiveBack()
        {
            _batchManager = (IBatchManager)_kept[0];
            _messageBus = (IMessageBus)_kept[1];
            _productManager = (IProductManager)_kept[2];
            _instanceManager = (IInstanceManager)_kept[3];
            _statistics = (IStatistics)_kept[4];
            _systemlog = (ISystemlog)_kept[5];
            _coroutineStarter = (ICoroutineStarter)_kept[6];
        }
    }
}
