/*
 * Handles the Escape key, which is also the device back button, once per press. A new press first
 * cancels any active input mode. It then takes the first case that applies: do nothing while a
 * dialogue plays, close the active notification if it allows that, publish the current navigate
 * with a Close action, or ask in a yes/no popup whether to quit.
 */
using GalsaNia.Core.Game.Input;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Dialogues.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Scripts
{
    public class ReturnButtonAppCloser : ViewModelBehavior
    {
        public PopupManager PopupManager;
        public DialogueViewModel DialogueVM;
        /// <summary>
        /// Set on handling and cleared only on a frame without a key-down, which blocks repeated
        /// handling.
        /// </summary>
        private bool _deviceBackButtonPressed;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _deviceBackButtonPressed == false)
            {
                _deviceBackButtonPressed = true;
                
                INotification notification = PopupManager.GetActiveNotification();
                Navigate navigate = _serviceLocator.GetService<INavigator>().CurrentNavigate;

                IInputManager inputManager = ServiceLocator.Instance.GetService<IInputManager>();
                // Cancellation happens before the branches, so it also occurs while a dialogue
                // plays.
                if (inputManager.GetCurrentInputMode() != null)
                {
                    inputManager.StopInputMode(InputModeStop.CANCELLED);
                }
                if (DialogueVM.IsPlaying())
                {
                }
                else if (notification != null)
                {
                    // A notification that forbids closing still takes the press, and the navigate
                    // and quit branches do not run.
                    if (notification.GetData().MayUseCloseButton)
                    {
                        notification.Close();
                    }
                }
                else if (navigate != null)
                {
                    navigate.Action = NavigateAction.Close;
                    _serviceLocator.GetService<IMessageBus>().Publish(navigate);
                }
                else
                {
                    _serviceLocator.GetService<IMessageBus>().Publish(new ShowTextMessageYesNo(this,
                        Loca.Get("notification_close_app_content"), Loca.Get("notification_close_app_title"), "icon_close", CallbackYes));
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape) == false)
            {
                _deviceBackButtonPressed = false;
            }
        }

        /// <summary>
        /// Runs only when the user confirms the quit popup.
        /// </summary>
        private void CallbackYes(INotification notification)
        {
            Application.Quit();
        }
    }
}
