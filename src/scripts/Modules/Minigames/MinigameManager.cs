/*
 * Service that picks and starts a random minigame from a fixed builder list, avoiding the previous
 * pick when another game can run. Each candidate is built through the ServiceLocator and checked
 * with ValidateConditions, then a fresh instance of the chosen game is built and started. The
 * started game is kept so that deinitialising the service cleans it up.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Minigames.Balloon;
using GalsaNia.Quatatia.Modules.Minigames.CatchAnimals;
using GalsaNia.Quatatia.Modules.Minigames.HuntCrows;
using GalsaNia.Quatatia.Modules.Statistics;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Minigames
{
    public class MinigameManager : InitializableService, IMinigameManager
    {
        private IMinigame _currentGame;
        private IStatistics _statistics;

        public MinigameManager(IMessageBus messageBus, IStatistics statistics)
            : base(messageBus)
        {
            _statistics = statistics;
        }

        /// <summary>
        /// Seeding tried with the last index skips a repeat: with last 1 of three games, only
        /// indices 0 and 2 are tried. When every index has been tried without a valid game, the
        /// last index (or 0 if none was ever picked) is started anyway.
        /// </summary>
        public IMinigame StartRandomMinigame(IMinigameHost host)
        {
            var valid = false;
            var tried = new HashSet<int>();
            if (_lastRandomIndex >= 0)
                tried.Add(_lastRandomIndex);
            while (!valid)
            {
                if (tried.Count >= Minigames.Count)
                {
                    if (_lastRandomIndex < 0)
                        _lastRandomIndex = 0;
                    break;
                }

                var index = Random.Range(0, Minigames.Count);
                if (!tried.Add(index))
                    continue;

                var game = Minigames.ElementAt(index).Invoke();
                if(!game.ValidateConditions())
                    continue;

                _lastRandomIndex = index;
                valid = true;
            }

            // The instance used for validation is discarded, and a new one is built for the run.
            _currentGame = Minigames.ElementAt(_lastRandomIndex).Invoke();
            _currentGame.Start(host);
            return _currentGame; 
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
            if (_currentGame != null)
            {
                _currentGame.Cleanup();
                _currentGame = null;
            }
        }

        private delegate IMinigame MinigameBuilder();

        /// <summary>
        /// -1 means no minigame has been picked yet.
        /// </summary>
        private int _lastRandomIndex = -1;
        /// <summary>
        /// List order fixes the indices stored in _lastRandomIndex.
        /// </summary>
        private static List<MinigameBuilder> Minigames = new List<MinigameBuilder>
        {
            () => ServiceLocator.Instance.BuildInstance<HuntCrowsGame>(),
            () => ServiceLocator.Instance.BuildInstance<BalloonGame>(),
            () => ServiceLocator.Instance.BuildInstance<CatchAnimalsGame>(),
        };
    }
}
