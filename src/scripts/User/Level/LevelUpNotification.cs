/*
 * Builds the level-up popup, for either a real level-up or a preview of a level still ahead.
 * ProcessData fills the headline texts from the notification data and keeps the new level's
 * template. Init then fills two lists, the level's visualizable actions and the shop items
 * unlocked at that level, each shown either as a paged swipe list or as a plain list depending on
 * item count. Close plays each action's execute effect, but only for a real level-up.
 */
using System.Collections.Generic;
using System.Linq;

using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Shop;
using GalsaNia.Quatatia.Modules.Triggers.Actions;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.User.Level
{
	public class LevelUpNotification : AbstractNotification<LevelUpNotificationData>
	{
		public Text LevelUp;
		public Text LevelUpMessage;
		public Text UnlocksMessage;
		
		public PriceDisplayConfig MoneyGainDefault;
		public PriceDisplayConfig MoneyGainPremium;


		/// <summary>
		/// Each of the two lists has a paged swipe variant (config plus pager) and a plain list
		/// variant; Init and UpdateShopUnlocks switch on exactly one of them and fill only that
		/// one.
		/// </summary>
		public SwipeListConfig UnlockedConfig;

		public SwipeListPager UnlockedPager;
		
		public ListConfig UnlockedListConfig;

		
		public SwipeListConfig ActionSwipeConfig;

		public SwipeListPager ActionPager;
		
		public ListConfig ActionListConfig;


		/// <summary>
		/// Activated only for a real level-up and hidden for previews, since the same instance may
		/// be reused for both.
		/// </summary>
		public GameObject LevelUpEffect;
		/// <summary>
		/// Created lazily in Init and kept for later showings, so the update and reset delegates
		/// are wired only once.
		/// </summary>
		private SwipeListContentProvider<ActionViewModel, IVisualizableAction> _actionsContentProvider;
		private SwipeListContentProvider<LevelUpItemViewModel, IShopItem> _unlockedContentProvider;
		
		private ListProvider<IVisualizableAction, ActionViewModel> _actionsListContentProvider;
		private ListProvider<IShopItem, LevelUpItemViewModel> _unlockedListContentProvider;
		
		/// <summary>
		/// Set at the end of ProcessData; while it is null, Init leaves both lists untouched.
		/// </summary>
		private VOLevelTemplate _newLevel;
		private IShopManager _shopManager;

		private LevelUpNotificationData _levelupData;

		public override void Close()
		{
			base.Close();

			// Previews skip the effects because the level has not been reached yet; a level with a
			// null action list plays nothing.
			if (!_levelupData.Preview && _newLevel.Actions != null)
			{
				foreach (var action in _newLevel.Actions.Where(a => a is IVisualizableAction))
				{
					((IVisualizableAction) action).PlayExecuteEffect(Vector3.zero);
				}
			}
		}

		protected override void registerServices()
		{
			base.registerServices();

			_shopManager = _serviceLocator.GetService<IShopManager>();
		}

		/// <summary>
		/// Preview and real level-up use different localization keys; only the preview message also
		/// gets the missing XP inserted.
		/// </summary>
		protected override void ProcessData(LevelUpNotificationData data)
		{
			_levelupData = data;

			if (!data.Preview)
			{
				LevelUp.text = Loca.Get("new_level_text", "level", data.NewLevel.Level.ToString());
				LevelUpMessage.text = Loca.Get("new_level_message");
				UnlocksMessage.text = Loca.Get("levelup_current_unlocks_text");
				
				LevelUpEffect.SetActive(true);
			}
			else
			{
				LevelUp.text = Loca.Get("new_level_preview_text", "level", data.NewLevel.Level.ToString());

				LevelUpMessage.text = Loca.Get("new_level_preview_message", 
											   "level", data.NewLevel.Level.ToString(), 
											   "xp", data.MissingXP.ToString());
				UnlocksMessage.text = Loca.Get("levelup_unlocks_text");
				
				LevelUpEffect.SetActive(false);
			}


			_newLevel = data.NewLevel;
		}

		protected override void Init()
		{
			base.Init();
			
			// Guards against Init running before ProcessData has supplied a level.
			if (_newLevel == null)
            {
                return;
            }

			if (_actionsContentProvider == null)
			{
				_actionsContentProvider = new SwipeListContentProvider<ActionViewModel, IVisualizableAction>(ActionSwipeConfig);
				_actionsContentProvider.UpdateDelegate = UpdateAction;
				_actionsContentProvider.ResetDelegate = ResetAction;
			}
			if (_unlockedContentProvider == null)
			{
				_unlockedContentProvider = new SwipeListContentProvider<LevelUpItemViewModel, IShopItem>(UnlockedConfig);
				_unlockedContentProvider.UpdateDelegate = UpdateUnlocked;
				_unlockedContentProvider.ResetDelegate = ResetUnlocked;
			}
			if (_actionsListContentProvider == null)
			{
				_actionsListContentProvider = new ListProvider<IVisualizableAction, ActionViewModel>(ActionListConfig);
				_actionsListContentProvider.UpdateDelegate = UpdateActionList;
			}
			if (_unlockedListContentProvider == null)
			{
				_unlockedListContentProvider = new ListProvider<IShopItem, LevelUpItemViewModel>(UnlockedListConfig);
				_unlockedListContentProvider.UpdateDelegate = UpdateUnlockedList;
			}


			// Keeps only actions implementing IVisualizableAction, since only those can be drawn;
			// stays null when the level has no action list.
			List<IVisualizableAction> actions = null;
			if (_newLevel.Actions != null)
            {
				actions = _newLevel.Actions.Where(a => a is IVisualizableAction).Cast<IVisualizableAction>().ToList();
            }

            // With ItemsPerPage 4, five actions go to the paged swipe list and four go to the
            // plain list. A null list also takes the swipe branch, and the swipe provider is
            // handed null.
            if (actions == null || actions.Count() > ActionSwipeConfig.ItemsPerPage)
			{
				ActionPager.gameObject.SetActive(true);
				ActionSwipeConfig.gameObject.SetActive(true);
				ActionListConfig.gameObject.SetActive(false);

				_actionsContentProvider.UpdateData(actions);
				ActionSwipeConfig.UpdateDataProvider(_actionsContentProvider);
			}
			else
			{
				ActionPager.gameObject.SetActive(false);
				ActionSwipeConfig.gameObject.SetActive(false);
				ActionListConfig.gameObject.SetActive(true);

				_actionsListContentProvider.UpdateData(actions);
			}
			// Unlocks are refreshed on every Init, so the shop items always match the current
			// _newLevel.
			UpdateShopUnlocks();
		}

		private void UpdateUnlockedList(LevelUpItemViewModel comp, IShopItem data)
		{
			comp.SetData(data, _newLevel.Level);
		}
		
		private void UpdateActionList(ActionViewModel comp, IVisualizableAction data)
		{
			comp.Action = data;
		}

		private void UpdateShopUnlocks()
		{
			// An item counts as unlocked at this level only when its MinLevel equals the new level
			// exactly and it belongs to at least one category.
			List<IShopItem> unlockList = _shopManager.GetItems()
				.Where(item => item.MinLevel == _newLevel.Level && item.Categories.Any()).ToList();


			// Uses >= where the action list uses >: with ItemsPerPage 4, exactly four unlocks
			// already use the paged swipe list, while four actions stay in the plain list.
			if (unlockList.Count >= UnlockedConfig.ItemsPerPage)
			{
				UnlockedPager.gameObject.SetActive(true);
				UnlockedConfig.gameObject.SetActive(true);
				UnlockedListConfig.gameObject.SetActive(false);
				
				_unlockedContentProvider.UpdateData(unlockList);
				UnlockedConfig.UpdateDataProvider(_unlockedContentProvider);
			}
			else
			{
				UnlockedPager.gameObject.SetActive(false);
				UnlockedConfig.gameObject.SetActive(false);
				UnlockedListConfig.gameObject.SetActive(true);
				
				_unlockedListContentProvider.UpdateData(unlockList);
			}
		}

		/// <summary>
		/// Clears a swipe slot by giving it no item and level 0.
		/// </summary>
		private void ResetUnlocked(LevelUpItemViewModel comp, int index)
		{
			comp.SetData(null, 0);
		}

		private void UpdateUnlocked(LevelUpItemViewModel comp, IShopItem data, int index)
		{
			comp.SetData(data, _newLevel.Level);
		}

		private void UpdateAction(ActionViewModel comp, IVisualizableAction data, int index)
		{
			comp.Action = data;
		}

		private void ResetAction(ActionViewModel comp, int index)
		{
			comp.Action = null;
		}
	}
}
