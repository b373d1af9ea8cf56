/*
 * Defines two task conditions about employees. AllEmployeesDaysHiredCondition follows the
 * statistic all_employees_days_hired through its base class and shows a calendar icon.
 * EmployeesInParkCondition counts employees in teams that are not expired. It recounts whenever
 * the employee list is received or changed, and opens the employee window on click.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Statistics.Messages;
using GalsaNia.Quatatia.Services;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Employees;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[System.Serializable]
	[Description("Checks how long all contracts for all employees are. Eg.: 1 Gardener for 30 days and 2 Garbagemen for 90 days = 210")]
	public class AllEmployeesDaysHiredCondition : StatisticChangedCondition
	{
		protected override string StatisticField
		{
			get { return "all_employees_days_hired"; }
		}

		public override Sprite GetIcon()
		{
			return IconUtils.GetIcon("calendar");
		}

		public override string GetTaskText() 
		{
			return Loca.Get("task_all_employees_days_hired_text");
		}

		public override string GetTooltip() 
		{
			return string.Empty;
		}

		public override void OnClick() 
		{
		}

		public override Sprite GetAdditionalIcon() 
		{
			return null;
		}

		public override string GetAdditionalIconText() 
		{
			return null;
		}
		
	}

	[System.Serializable]
	[Description("Have X employees")]
	public class EmployeesInParkCondition : VOTaskCondition
	{
		/// <summary>
		/// Not serialized and set only in Init, so CalcProgress and OnClick rely on Init having run
		/// first.
		/// </summary>
		[System.NonSerialized]
		IEmployeeManager _employeeManager;

		/// <summary>
		/// Hidden from property grids. The override only passes through to the base value.
		/// </summary>
		[Browsable(false)]
		public override bool CalcStartCount
		{
			get
			{
				return base.CalcStartCount;
			}
			set
			{
				base.CalcStartCount = value;
			}
		}

		protected override int CalcProgress()
		{
			int result = 0;
			// Example: active teams with 1 and 2 employees plus an expired team with 3 give a
			// progress of 3.
			foreach (var team in _employeeManager.EmployeeTeams.Where(e => !e.Expired))
			{
				result += team.Employees.Count;
			}
			return result;
		}

		protected override void Init()
		{
			_employeeManager = ServiceLocator.Instance.GetService<IEmployeeManager>();
			// Both messages trigger a recount, so progress follows the first load of employees as
			// well as later changes.
			Subscribe(_bus.Subscribe<Employees.EmployeesReceivedMessage>(OnEmployeesChanged));
			Subscribe(_bus.Subscribe<Employees.Messages.EmployeesChangedMessage>(OnEmployeesChanged));
		}

		private void OnEmployeesChanged(Core.Messages.MessageBase msg)
		{
			RefreshProgress();
		}

		public override Sprite GetIcon()
		{
			return IconUtils.GetIcon("icon_achievement_employee_expert");
		}

		public override string GetTaskText()
		{
			// Target is joined to an empty string to pass it as the text for the amount
			// placeholder.
			return Loca.Get("task_employees_in_park_text", "amount", Target + "");
		}

		public override string GetTooltip()
		{
			return string.Empty;
		}

		public override void OnClick()
		{
			_employeeManager.ShowEmployeeWindow();
		}

		public override Sprite GetAdditionalIcon()
		{
			return null;
		}

		public override string GetAdditionalIconText()
		{
			return null;
		}

	}
}
