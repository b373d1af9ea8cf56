/*
 * Command sent as "paymentPackageExpired" with the package's Id under "package_id"; executing it
 * removes that package from the premium payment manager locally.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Commands;

namespace GalsaNia.Quatatia.Payment.Premium.Commands
{
	public class PaymentPackageExpiredCommand : AbstractCommand
	{
		private VOPaymentPackage _package;

		private IPremiumPaymentManager _premiumPaymentManager;

		public PaymentPackageExpiredCommand(VOPaymentPackage package, IPremiumPaymentManager premiumPaymentManager)
		{
			_package = package;
			_premiumPaymentManager = premiumPaymentManager;
		}

		public override string CommandName
		{
			get{ return "paymentPackageExpired"; }
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			// Only the package Id is sent with this command.
			data.Add("package_id", _package.Id);
		}

		protected override void ExecuteCommand()
		{
			_premiumPaymentManager.RemovePaymentPackage(_package.Id);
		}
	}
}
