/*
 * Base that treats a set of conditions as one gate: Register hooks each condition's OnFullfilled
 * and registers it, and every fulfilment rechecks all of them, calling OnAllConditionsFulfilled
 * once each one is Fulfilled. GetConditions is called anew on each pass, so it must return the
 * same conditions every time.
 */
using System;

namespace GalsaNia.Quatatia.Modules.Triggers.Conditions
{
	[Serializable]
	public abstract class ConditionValidator
	{
		protected ConditionValidator()
		{
		}

		protected abstract ICondition[] GetConditions();
		protected abstract void OnAllConditionsFulfilled();

		public void Register()
		{
			var conditions = GetConditions();
			foreach (ICondition condition in conditions)
			{
				// The handler is attached before Register, so a fulfilment raised during Register
				// is already seen.
				condition.OnFullfilled += OnConditionFulfilled;
				condition.Register();
			}
		}

		public void DeRegister()
		{
			var conditions = GetConditions();
			foreach (ICondition condition in conditions)
			{
				condition.OnFullfilled -= OnConditionFulfilled;
				condition.DeRegister();
			}
		}

		void OnConditionFulfilled(ICondition sender)
		{
			CheckAllFullfilled();
		}
		
		void CheckAllFullfilled()
		{
			var conditions = GetConditions();
			var allFullfilled = true;
			foreach (ICondition condition in conditions)
			{
				// An empty condition array leaves allFullfilled true, so OnAllConditionsFulfilled
				// is still called.
				allFullfilled = allFullfilled && condition.Fulfilled;
			}
			if (allFullfilled)
			{
				OnAllConditionsFulfilled();
			}
		}

        public void ResetConditions()
        {
            var conditions = GetConditions();
            foreach (ICondition condition in conditions)
            {
                condition.DeRegister();
                condition.Register();
                // Removing before adding keeps exactly one handler attached even if Register
                // attached it earlier; the final check catches conditions that are already
                // fulfilled.
                condition.OnFullfilled -= OnConditionFulfilled;
                condition.OnFullfilled += OnConditionFulfilled;
            }

            CheckAllFullfilled();
        }
	}
}
