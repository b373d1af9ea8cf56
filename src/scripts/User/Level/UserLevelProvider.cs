/*
 * Service that owns the user's level state: it loads level templates from the server, builds a
 * UserLevel from the stored user data, and grants XP. Granting adds to the total XP, derives the
 * matching level from the templates, runs a LevelUpCommand if that level differs, then publishes
 * XpChanged. It also registers with the system log to turn "level_up" entries into readable
 * messages.
 */
using System.Collections.Generic;

using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Sound;
using GalsaNia.Quatatia.Modules.Systemlog;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User.Level.Systemlog;
using GalsaNia.Quatatia.User.Messages;
using GalsaNia.Quatatia.User.Scripts;

using Newtonsoft.Json.Linq;

using UnityEngine;

using ITemplateRequest = GalsaNia.Quatatia.Modules.Templates.ITemplateRequest;

namespace GalsaNia.Quatatia.User.Level
{
	public class UserLevelProvider : InitializableService, IUserLevelProvider, ITemplateRequester, IEntryDataProvider
	{
		private List<VOLevelTemplate> _levelTemplates;
		private IUserManager _userManager;
		private ISystemlog _systemlog;

		private UserLevel _userLevel;
		private ISoundManager _soundManager;

		public UserLevelProvider(IMessageBus messageBus, IUserManager userManager, ISystemlog systemlog, ISoundManager soundManager)
			: base(messageBus)
		{
			_userManager = userManager;
			_systemlog = systemlog;
			// Registration happens at construction, so the system log can resolve level-up entries
			// before this service initializes.
			_systemlog.RegisterEntryDataProvider(this);
			_soundManager = soundManager;
		}

		public override int PriorityNum
		{
			get { return 2; }
		}

		public ILevel Level
		{
			get { return _userLevel; }
		}

		public void GrantXp(int xp, Vector3 worldPos, bool visualize = true, bool onlyVisualize = false, bool overrideRoutine = false)
		{
			// Without visualize, XP is granted at once. With it, a collect effect flies to the
			// level bar. onlyVisualize grants nothing, overrideRoutine grants immediately while
			// the effect plays, and otherwise XP arrives in the effect's done callback.
			if (visualize)
            {
				var uiPosition = WorldGUIUtils.World2UIPosition(worldPos, "UI_Ingame");
				MoveSpriteVisualEffect effect = new CollectEffect(IconUtils.GetIcon("icon_level"), (Vector3)uiPosition, LevelBar.Instance.XP_DROP_LOCATION, xp, true, "XPSparcleEffect");
				if (!onlyVisualize && overrideRoutine)
				{
					Grant(xp);
				}
				else if (!onlyVisualize)
                {
					effect.SetOnDoneCallback(delegate ()
					{
						Grant(xp);
					});
				}
				_bus.Publish(new EffectMessage(this, effect));
			}
            else
            {
				Grant(xp);
			}
		}

		private void Grant(int xp)
		{
			_userLevel.Xp += xp;
			CheckLevelUp();

			// Published after CheckLevelUp, so listeners see the new level as well as the new XP.
			_bus.Publish(new XpChanged(this, 0, 0, Level));
		}

		private void CheckLevelUp()
		{
			VOLevelTemplate currentLvl = GetLevelTemplateByXp(Level.Xp);

			if (currentLvl != null && _userLevel.Level != currentLvl.Level)
			{
				LevelUp(_userLevel.CurrentLevelTemplate, currentLvl);
			}
		}
		private void LevelUp(VOLevelTemplate oldLevel, VOLevelTemplate newLevel)
		{
			LevelUpCommand cmd = new LevelUpCommand(_userLevel, oldLevel, newLevel, this, this);
			cmd.Execute();
		}

		/// <summary>
		/// Returns the highest level whose NeededXp is at most xp, whatever the list order.
		/// Example: levels 1, 2, 3 at 0, 100, 250 XP give level 2 for 180 XP. It returns null when
		/// xp is below every threshold.
		/// </summary>
		public VOLevelTemplate GetLevelTemplateByXp(long xp)
		{
			VOLevelTemplate level = null;

			foreach (var template in _levelTemplates)
			{
				if (template.NeededXp <= xp)
				{
					if (level == null || level.Level < template.Level)
					{
						level = template;
					}
				}
			}

			return level;
		}

		/// <summary>
		/// Linear search; returns the first template with that level, or null.
		/// </summary>
		public VOLevelTemplate GetLevelTemplateByLevel(int level)
		{
			foreach (var template in _levelTemplates)
			{
				if (template.Level == level)
				{
					return template;
				}
			}

			return null;
		}

		protected override void InitializeSelf()
		{
			AddSubscribtionForCleanup(_bus.Subscribe<AllInitializedMessage>(OnAllInitialized));

			// Relies on _levelTemplates, which only the getLevels response fills, to resolve the
			// stored level.
			_userLevel = new UserLevel(GetLevelTemplateByLevel(_userManager.User.CurrentLevel), _userManager.User.CurrentXp, this);

			IsInitializedSelf = true;
		}

		private void OnAllInitialized(AllInitializedMessage obj)
		{
			// Catches up a level-up that the stored XP already earned, then publishes the starting
			// state once all services exist.
			CheckLevelUp();
			_bus.Publish(new XpChanged(this, 0, 0, Level));
		}

		protected override void DeInitializeSelf()
		{
		}

		public ITemplateRequest GetRequest()
		{
			return new TemplateRequest<List<VOLevelTemplate>>((SetTemplate<List<VOLevelTemplate>>)OnGetLevelsResponse, "user", "getLevels");
		}

		private void OnGetLevelsResponse(List<VOLevelTemplate> result)
		{
			OnGetLevelsResponse(result, false);
		}

		private void OnGetLevelsResponse(List<VOLevelTemplate> result, bool cached)
		{
			_levelTemplates = result;
		}

		public string EntryDataType
		{
			get { return "level_up"; }
		}

		/// <summary>
		/// The "level" field is parsed with int.Parse, which throws when it is missing or not
		/// numeric.
		/// </summary>
		public IEntryData GetEntryData(JToken data)
		{
			return new LevelUpEntryData(int.Parse(data["level"].ToString()));
		}

		public string GetEntryDataMessage(IEntry entry)
		{
			LevelUpEntryData data = entry.GetData<LevelUpEntryData>();
			return Loca.Get("log_level_reached", "level", data.Level.ToString());
		}
	}
}
