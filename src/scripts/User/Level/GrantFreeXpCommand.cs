/*
 * Command that grants a fixed XP amount. ExecuteCommand applies it locally through the user level
 * provider. AddTransferData sends the same amount under "amount", with grantXp as the command
 * name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.User.Messages;
using UnityEngine;

namespace GalsaNia.Quatatia.User.Level
{
	public class GrantFreeXpCommand : AbstractCommand
	{
		private int 	_amount;

		public GrantFreeXpCommand(int amount)
		{
			_amount = amount;
		}

		public override string CommandName
		{
			get { return "grantXp"; }
		}

		protected override void AddTransferData(Dictionary<string, object> data)
		{
			data.Add("amount", _amount);
		}

		protected override void ExecuteCommand()
		{
			ServiceLocator.Instance.GetService<IUserLevelProvider>().GrantXp(_amount, Vector3.zero, false, false);
		}
	}
}
