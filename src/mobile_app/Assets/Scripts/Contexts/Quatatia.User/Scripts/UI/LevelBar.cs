/*
 * Shows the player's level and progress in the HUD and offers a tooltip and a preview popup for
 * the next level. Awake subscribes to XpChanged and LevelUp, and both lead into UpdateLevel, which
 * stores the level that the tooltip and preview read later.
 */
namespace GalsaNia.Quatatia.User.Scripts
{
	using UnityEngine;
	using UnityEngine.UI;
	using GalsaNia.Core.Messages;
	using GalsaNia.Core.Service;
	using GalsaNia.Quatatia.Services;
	using GalsaNia.Quatatia.User.Level;
	using System;
	using GalsaNia.Quatatia.Modules.Notifications.Messages;
	using GalsaNia.Quatatia.User.Messages;
	using GalsaNia.Quatatia.Modules.Notifications;
	using GalsaNia.Quatatia.Modules.ToolTips;

	public class LevelBar : MonoBehaviour, ITextToolTipProvider
	{
		/// <summary>
		/// Captured once in Awake from the XP icon's position; later moves of the icon do not
		/// change it.
		/// </summary>
		public Vector3 XP_DROP_LOCATION { get; private set; }

		public string ToolTipTitle { get { return Loca.Get("tt_menu_level_title", "level", _currentLevel.Level.ToString()); } }

		public string ToolTipText
		{
			get
			{
				if (_currentLevel.MaxLevelReached) return Loca.Get("tt_menu_level_text_max_reached");

				// With 250 XP needed for the next level and 160 held, the tooltip shows 90.
				long neededXp = _currentLevel.NextLevelXp - _currentLevel.Xp;
				return Loca.Get("tt_menu_level_text", 
					"needed_xp", neededXp.ToString(), 
					"next_level", (_currentLevel.Level + 1).ToString());
			}
		}

		public ProgressBar LevelOverlayBar;
		public Transform XpIcon;
		public Text LevelText;

		private Level.ILevel _currentLevel;
		/// <summary>
		/// Points to the last instance whose Awake ran.
		/// </summary>
		public static LevelBar Instance;

		void Awake()
		{
			Instance = this;
			XP_DROP_LOCATION = XpIcon.position;

			var bus = ServiceLocator.Instance.GetService<IMessageBus>();
			bus.Subscribe<XpChanged>(OnXpChanged);
			bus.Subscribe<LevelUp>(OnLevelUp);
		}

		/// <summary>
		/// Bar values are relative to the start of the current level: with CurrentLevelXp 100,
		/// NextLevelXp 250 and Xp 160, the bar shows 60 of 150.
		/// </summary>
		public void UpdateLevel(ILevel level)
		{
			_currentLevel = level;

			if (LevelOverlayBar != null)
			{
				float total;

				if (level.MaxLevelReached)
				{
					total = LevelOverlayBar.CurrentAmount; // full bar
				}
				else
				{ 
					total = level.NextLevelXp -  level.CurrentLevelXp; 
				}

				float current = level.Xp - level.CurrentLevelXp;
				LevelOverlayBar.UpdateCurrentAndMaxAmount(current, total);
			}

			if (LevelText != null)
				LevelText.text = level.Level.ToString();
		}

		private void OnXpChanged(XpChanged message)
		{
			UpdateLevel(message.LevelInfo);
		}

		private void OnLevelUp(LevelUp message)
		{
			UpdateLevel(message.NewLevel);
		}

		/// <summary>
		/// Reads the level stored by UpdateLevel, so UpdateLevel must have run at least once; the
		/// tooltip properties depend on it in the same way.
		/// </summary>
		public void ShowLevelPreview()
		{
			if (_currentLevel.MaxLevelReached)
			{
				var bus = ServiceLocator.Instance.GetService<IMessageBus>();
				bus.Publish<ShowPopupMessage>(new ShowTextMessage(this, Loca.Get("popup_max_level_reached_text"), Loca.Get("popup_max_level_reached_title"), "icon_level"));
			}
			else
			{
				var levelProvider = ServiceLocator.Instance.GetService<Level.IUserLevelProvider>();
				// Below the maximum level, the popup previews the next level's template with the
				// XP still missing and a single OK button whose action is null.
				var nextLevel = levelProvider.GetLevelTemplateByLevel(_currentLevel.Level + 1);

                IMessageBus bus = ServiceLocator.Instance.GetService<IMessageBus>();
			    bus.Publish(new ShowPopupMessage(this, typeof(LevelUpNotification), new NotificationButton[]
			    {
				    new NotificationButton(Loca.Get("alert_button_ok"),  null)
			    },
				new LevelUpNotificationData()
				{
					NewLevel = nextLevel,
					Preview = true,
					MissingXP = _currentLevel.NextLevelXp - _currentLevel.Xp
                }));
			}
		}
	}
}
