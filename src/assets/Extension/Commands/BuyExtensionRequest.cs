/*
 * Payment request that buys one park extension at the extension's price. After the base command
 * has run, it counts the purchase in statistics, extends the park and shows fireworks for that
 * extension. AddTransferData adds the extension id to the data sent under the command name
 * buyExtension.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Payment.Requests;

namespace GalsaNia.Quatatia.Modules.Extension.Commands
{
    public class BuyExtensionRequest : BasePaymentRequest<BuyExtensionRequest>
    {
        // Private Properties:
        // -------------------

        private IParkExtension _extension;
		
		
		// Constructor:
		// ------------

		public BuyExtensionRequest(IParkExtension extension) : base(extension.Price, 1u)
		{
		    _extension = extension;
		}


		// Protected Methods:
		// ------------------

        protected override void ExecuteCommand()
        {
            // The base behaviour runs first, before the stat is counted and the park is extended.
            base.ExecuteCommand();

            _statistics.IncrementStat("park_extended", 1);

            var extensionManager = ServiceLocator.Instance.GetService<IExtensionManager>();
            extensionManager.ExtendPark((string)_extension.id);
            extensionManager.ShowFireWork((string)_extension.id);
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            base.AddTransferData(data);

            data.Add("extension_id", _extension.id);
        }
        
        // Public Properties:
        // ------------------
        public override string CommandName { get { return "buyExtension"; } }
	}
}
