/*
 * Tracks one achievement across its levels. The constructor copies each level's conditions, and
 * from the start level onward its actions. It marks earlier levels complete and subscribes to the
 * conditions of the remaining levels. When a condition is fulfilled it is deregistered, and if
 * every condition of the current level (NextAchievementLevel) is fulfilled, OnProgressed fires.
 * The owner then calls Progress, which moves to the next level and fires OnProgressed again at
 * once if that level is already complete. Activate and Deactivate register or deregister the
 * conditions of all levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Modules.Triggers.Conditions;
using GalsaNia.Quatatia.Services;

using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements
{
	public delegate void AchievementProgressChange(AchievementTask achievement, ICondition condition);
	public delegate void AchievementConditionProgressChange(AchievementTask achievement, ICondition condition);
	public delegate void AchievementFulfilled(AchievementTask achievement);

	public class AchievementTask
	{
		public event AchievementConditionProgressChange OnConditionProgressChange;
		public event AchievementProgressChange OnProgressed;
		public event AchievementFulfilled OnFulfilled;

		private VOAchievement _template;
		private Dictionary<int, VOAction[]> _actions;
		private Dictionary<int, VOCondition[]> _conditionsByLevel;

		string[] _levelTitles;
		public bool Fulfilled { get; set; }


		/// <summary>
		/// Throws KeyNotFoundException for a level outside the template; a level with no conditions
		/// counts as fulfillable.
		/// </summary>
		public bool MayFulfill(int level)
		{
			return _conditionsByLevel[level].All(c => c.Fulfilled);
		}


		public AchievementTask(VOAchievement achievement, int initializeAtLevel = 0)
		{
			_template = achievement;
			InitializeLevel(initializeAtLevel);
			InitializeAchievementTitles ();
		}

		public VOAchievement Template
		{
			get{ return _template; }
		}

		public Dictionary<int, VOAction[]> Actions
		{
			get{ return _actions; }
			set{ _actions = value; }
		}

		public Dictionary<int, VOCondition[]> ConditionsByLevel
		{
			get{ return _conditionsByLevel; }
		}

		public int NextAchievementLevel { get; set; }

		public bool HasNextLevel
		{
			// True when a level exists after NextAchievementLevel: with three levels it is true at
			// level 1 and false at level 2.
			get{ return _template.AchievementLevels.Length > NextAchievementLevel + 1; }
		}

		public void InitializeLevel(int initializeAtLevel)
		{

			_conditionsByLevel = new Dictionary<int, VOCondition[]>();

			_actions = new Dictionary<int, VOAction[]>();

			// Levels before the start level are forced complete by setting Progress to Target.
			// They get no handlers and no Actions entry, so an Actions lookup for them throws
			// KeyNotFoundException. The arrays hold the template's own condition objects, so this
			// progress is visible wherever those objects are used.
			for (int i = 0; i < initializeAtLevel; i++) {
				_conditionsByLevel [i] = _template.AchievementLevels [i].Conditions.ToArray ();

				foreach (var condition in _conditionsByLevel[i])
					condition.Progress = condition.Target;
			}

			for (int i = initializeAtLevel; i < _template.AchievementLevels.Length; i++)
			{
			    _conditionsByLevel[i] = _template.AchievementLevels[i].Conditions.ToArray();
                

			    foreach (var condition in _conditionsByLevel[i])
			    {
			        condition.OnProgressChanged += OnConditionProgressed;
			        condition.OnFullfilled += OnConditionFulfilled;
			    }

			    Actions[i] = _template.AchievementLevels[i].Actions.ToArray();
			}

			NextAchievementLevel = initializeAtLevel;
		}

		void InitializeAchievementTitles()
		{
			_levelTitles = new string[_template.AchievementLevels.Length];
			// Prefers a level-specific key, such as "achievement_x_2_title" for id x at level 2.
			// Otherwise it joins the achievement's base title with the generic name for that
			// level.
			for (int i = 0; i < _template.AchievementLevels.Length; i++) {
				var hasGenericTitle = Loca.Exists ("achievement_" + _template.Id + "_" + i + "_title");
				if (hasGenericTitle) {
					_levelTitles [i] = Loca.Get ("achievement_" + _template.Id + "_" + i + "_title");
				} else {
					_levelTitles [i] = Loca.Get ("achievement_" + _template.Id + "_title") + Loca.Get ("achievement_level_name_" + i);
				}
			}
		} 

		public Sprite GetCurrentTaskIcon 
		{
			get {
				// Throws IndexOutOfRangeException if the current level has no conditions; returns
				// null when the first condition is not an ITaskCondition.
				var firstCondition = ConditionsByLevel [NextAchievementLevel] [0];
				if (firstCondition is ITaskCondition) {
					return (firstCondition as ITaskCondition).GetIcon ();
				} else {
					return null;
				}
			}
		}

		public string CurrentLevelTitle 
		{
			get {
				return GetTitleForAchievmentLevel (NextAchievementLevel);
			}
		}

		public string GetTitleForAchievmentLevel (int level)
		{
			return _levelTitles [level];
		}

		public void Activate()
		{
			if (_conditionsByLevel == null)
				return;

			// Clears Fulfilled and registers the conditions of every level, including levels
			// marked complete at construction.
			Fulfilled = false;
			ActivateConditions();
		}

		public void Deactivate()
		{
			if (_conditionsByLevel == null)
				return;

			DeactivateConditions();
		}

		public bool Progress()
		{
			var hasNextLevel = Template.AchievementLevels.Length > NextAchievementLevel + 1;
			var nextLevel = !hasNextLevel ? null : Template.AchievementLevels[NextAchievementLevel + 1];

			if (nextLevel != null)
			{
				// If the new level's conditions are already all fulfilled, OnProgressed fires
				// synchronously, so the owner can chain through several completed levels in one
				// call. Returns true whenever a level was advanced.
				NextAchievementLevel++;
				if (MayFulfill (NextAchievementLevel) && OnProgressed != null)
					OnProgressed.Invoke (this, _conditionsByLevel [NextAchievementLevel].FirstOrDefault ());
				return true;
			}
			else
			{
				// On the last level all conditions are deregistered, and false tells the caller
				// the achievement is finished.
				Deactivate ();
				return false;
			}
		}

		void ActivateConditions()
		{
			// Indexing by 0..Count-1 relies on the keys being exactly the contiguous level indices
			// that InitializeLevel creates.
			for (int level = 0; level < _conditionsByLevel.Count; level++)
			{
				foreach (var condition in _conditionsByLevel[level])
				{
					condition.Register();
				}
			}
		}

		void DeactivateConditions()
		{
			for (int level = 0; level < _conditionsByLevel.Count; level++)
			{
				foreach (var condition in _conditionsByLevel[level])
				{
					condition.DeRegister();
				}
			}
		}

		private void OnConditionFulfilled(ICondition condition)
		{
			// Only the current level is checked, so a fulfilled condition of a later level waits
			// until Progress reaches that level.
			condition.DeRegister();

			if (MayFulfill (NextAchievementLevel) && OnProgressed != null)
				OnProgressed.Invoke (this, condition);
		}

		private void OnConditionProgressed(ICondition condition)
		{
			if (OnConditionProgressChange != null)
				OnConditionProgressChange.Invoke(this, condition);
		}

		public void CheckForFullfilledNextLevel()
		{
			
        }
    }
}
