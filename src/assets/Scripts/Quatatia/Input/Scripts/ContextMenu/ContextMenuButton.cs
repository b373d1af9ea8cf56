/*
 * Drives one context-menu button from a ContextMenuButtonConfig. Assigning Config moves the
 * config's click handler onto OnClicked and calls Refresh, which shows the matching button variant
 * and sets the icon, info text, new-item badge, progress bar and required-level badge. When
 * RemainingSeconds is positive, Refresh starts a once-per-second UpdateTime countdown that
 * decrements the config itself and redraws the text and bar. Clicked may publish a hide-menu
 * message and then raises OnClicked only if the visible button is interactable.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Input.ContextMenu;
using UnityEngine.UI;
using UnityEngine;

namespace GalsaNia.Quatatia.Input.Scripts
{
	public class ContextMenuButton : MonoBehaviour
	{
		public delegate void ContextMenuButtonClicked(ContextMenuButton button);

		public Image Icon;
		public Selectable OrangeButton;
		public Selectable BlueButton;
		public Selectable ProgressButton;
		public GameObject NewIndicator;
		public Text NewIndicatorText;
		public GameObject InfoTextBase;

		public Text InfoText;
		public ProgressBar ProgressBar;
		public GameObject RequiredLevelBase;
		public Text RequiredLevel; 

		public event ContextMenuButtonClicked OnClicked;

		private ContextMenuButtonConfig _config;
		private bool _disabledClickArmed;

		/// <summary>
		/// A positive MaxAmount always selects the progress variant, whatever Color says; otherwise
		/// Orange picks the orange button and every other color the blue one.
		/// </summary>
		private Selectable _activeButton
		{
			get 
			{
				if(Config.MaxAmount > 0)
				{
					return ProgressButton;
				}
				else 
				{
					switch(Config.Color)
					{
						case ContextMenuButtonColor.Orange:
							return OrangeButton;
						default:
							return BlueButton;
					}
				}
			}
		}

		public ContextMenuButtonConfig Config
		{
			get
			{
				return _config;
			}
			// The old config's ClickDelegate is removed before the field is replaced, so handlers
			// from earlier configs never stay attached to OnClicked.
			set
			{
				if(_config != null && _config.ClickDelegate != null)
				{
					OnClicked -= _config.ClickDelegate;
				}

				_config = value;

				if(_config != null && _config.ClickDelegate != null)
				{
					OnClicked += _config.ClickDelegate;
				}

				Refresh();
			}
		}

		//------
		// Private
		//------

		private void OnClickWhileDisabledDelegate(object sender, bool pressed)
		{
			// A press only arms the flag; the disabled-click callback fires on the following
			// release, and only while the active button is not interactable.
			if(pressed)
			{
				_disabledClickArmed = true;
			}
			else if(_disabledClickArmed && !pressed && !_activeButton.interactable && Config.ClickWhileDisabledDelegate != null)
			{
				Config.ClickWhileDisabledDelegate(this);
			}
		}

		//------
		// Virtual
		//------

		protected virtual void Refresh()
		{
			// Cancelling first keeps a reassigned config from leaving a second repeating countdown
			// running.
			CancelInvoke("UpdateTime");

			if(Config == null)
			{
				gameObject.SetActive(false);
				return;
			}
			else
			{
				gameObject.SetActive(true);
			}

			OrangeButton.gameObject.SetActive(_activeButton == OrangeButton);
			BlueButton.gameObject.SetActive(_activeButton == BlueButton);
			ProgressButton.gameObject.SetActive(_activeButton == ProgressButton);

			if(Icon != null)
			{
				if(Config.Icon != null && Config.Icon.Length > 0)
				{
					Icon.gameObject.SetActive(true);
					Icon.sprite = IconUtils.GetIcon(Config.Icon);
				}
				else
				{
					Icon.gameObject.SetActive(false);
				}
			}

			if(_activeButton != null)
			{
				_activeButton.interactable = Config.Enabled;
			}

			if(InfoText != null)
			{
				bool showText = !string.IsNullOrEmpty(Config.Label) || Config.RemainingSeconds > 0 || Config.MaxAmount > 0;

				if(showText)
				{
					InfoText.gameObject.SetActive(true);

					// Text priority is countdown, then amount, then label: CurrentAmount 3 and
					// MaxAmount 10 with no time left shows "3/10".
					if(Config.RemainingSeconds > 0)
					{
						InfoText.text = DateUtils.timeSpanString(Config.RemainingSeconds, false);
					}
					else if(Config.MaxAmount > 0)
					{
						InfoText.text = string.Format("{0}/{1}", Config.CurrentAmount, Config.MaxAmount);
					}
					else
					{
						InfoText.text = Config.Label;
					}
				}
				else
				{
					InfoText.gameObject.SetActive(false);
				}

				if(InfoTextBase != null)
				{
					InfoTextBase.SetActive(showText);
				}
			}

			if(NewIndicator != null)
			{
				NewIndicatorText.text = Config.NewItemsCount.ToString();
				NewIndicator.SetActive(Config.NewItemsCount > 0);
			}

			if(ProgressBar != null)
			{
				if(Config.MaxAmount > 0)
				{
					ProgressBar.gameObject.SetActive(true);
					ProgressBar.MaxAmount = Config.MaxAmount;
					// During a countdown the bar shows elapsed time: MaxAmount 60 with 45 seconds
					// remaining gives 15.
					ProgressBar.CurrentAmount = Config.RemainingSeconds > 0 ? Config.MaxAmount - Config.RemainingSeconds : Config.CurrentAmount;
				}
				else
				{
					ProgressBar.gameObject.SetActive(false);
				}
			}

			if(Config.RemainingSeconds > 0)
			{
				InvokeRepeating("UpdateTime", 1, 1);
			}

			if(RequiredLevel != null && RequiredLevelBase != null)
			{
				if(Config.RequiredLevel > 0)
				{
					RequiredLevelBase.SetActive(true);
					RequiredLevel.text = Config.RequiredLevel.ToString();
				}
				else
				{
					RequiredLevelBase.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Decrements RemainingSeconds on the shared config, so the countdown continues from the
		/// reduced value if the same config is assigned again; once it reaches 0 the repeat is
		/// cancelled after this last redraw.
		/// </summary>
		void UpdateTime()
		{
			Config.RemainingSeconds--;
			if(Config.RemainingSeconds <= 0)
			{
				CancelInvoke("UpdateTime");
			}
			ProgressBar.CurrentAmount = Config.MaxAmount - Config.RemainingSeconds;
			InfoText.text = GalsaNia.Quatatia.Helper.DateUtils.timeSpanString(Config.RemainingSeconds, false);
		}

		//------
		// Public
		//------

		public void Clicked()
		{
			if(Config == null)
			{
				return;
			}

			// The hide message goes out even when the button is not interactable, and before the
			// handlers run.
			if(_config.CloseOnClick)
			{
				ServiceLocator.Instance.GetService<Core.Messages.IMessageBus>().Publish(new HideContextMenuMessage(this, null));
			}

			if(_activeButton.interactable && OnClicked != null)
			{
				OnClicked(this);
			}
		}
	}
}
