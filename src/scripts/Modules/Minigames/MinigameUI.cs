/*
 * Scene UI for one minigame type that shows itself when a ToggleMinigameUIMessage for its Type
 * asks it to. It tracks the game's progress on a progress bar and forwards the accelerate and
 * find-next buttons to the game. It starts hidden and keeps its bus subscription until destroyed,
 * moving its OnProgressChanged handler from game to game so only the shown game updates it.
 */
using GalsaNia.Core.Service;
using System;
using GalsaNia.Core.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class MinigameUI : MonoBehaviour
    {
        public ProgressBar ProgressBar;
        public Image Icon;
        public Button AccelerateButton;
        public MinigameType Type;

        void Awake()
        {
            _toggleToken = ServiceLocator.Instance.GetService<IMessageBus>().Subscribe<ToggleMinigameUIMessage>(OnToggleUI);
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            ServiceLocator.Instance.GetService<IMessageBus>().Unsubscribe(_toggleToken);
            if (_currentGame != null)
            {
                _currentGame.OnProgressChanged -= OnProgressChanged;
            }
        }

        private IMinigame _currentGame;
        private MessageSubscriptionToken _toggleToken;

        private void OnToggleUI(ToggleMinigameUIMessage obj)
        {
            // Each UI instance ignores messages for other minigame types.
            if (obj.Game.Type != Type)
                return;

            gameObject.SetActive(obj.Show);

            if(obj.Show)
            {
                if (_currentGame != null)
                {
                    // Unhooks a previous game before binding the new one so the old game cannot
                    // update this bar.
                    _currentGame.OnProgressChanged -= OnProgressChanged;
                }

                _currentGame = obj.Game;
                ProgressBar.MaxAmount = _currentGame.TotalJobs;
                ProgressBar.CurrentAmount = _currentGame.JobsDone;
                _currentGame.OnProgressChanged += OnProgressChanged;

                AccelerateButton.gameObject.SetActive(true);
                // Games send their collect effects toward this icon position.
                _currentGame.ProgressEffectTarget = Icon.transform.position;
            }
            else
            {
                if(_currentGame != null)
                {
                    _currentGame.OnProgressChanged -= OnProgressChanged;
                }
                _currentGame = null;
            }
        }

        private void OnProgressChanged(bool isDone)
        {
            ProgressBar.CurrentAmount = _currentGame.JobsDone;
            // The accelerate button is hidden once the game reports it is done.
            AccelerateButton.gameObject.SetActive(!isDone);
        }

        public void AccelerateGame()
        {
            _currentGame.Accelerate();
        }

        public void OnFindNext()
        {
            _currentGame.FindNext();
        }
    }
}
