/*
 * Message announcing that the set of unlocked payment packages changed, optionally carrying the
 * newly unlocked package; NewPackage is null when none is given.
 */
using GalsaNia.Core.Messages;
using Alvario.Modules.Payment;

public class UnlockedPaymentPackagesChangedMessage : MessageBase
{
	private VOPaymentConfig _newPackage;

	public UnlockedPaymentPackagesChangedMessage (object sender, VOPaymentConfig newPackage = null) : base(sender)
	{
		_newPackage = newPackage;
	}

	public VOPaymentConfig NewPackage {
		get {
			return _newPackage;
		}
	}
}
