/*
 * Behaviour job that adds up the time passed to Update and reports itself done once the set wait
 * is reached, or earlier when DoneForced is set. An optional callback runs when the wait is
 * reached.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Agents;
using System;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;

namespace GalsaNia.Quatatia.Modules.Agents
{
    public class WaitForSecondsJob : IBehaviourJob
    {
        float _waitingTime;
        float _timeAccu;
        bool _waitingFinished;
        Action _onDone;
        public bool DoneForced { get; set; }

        public WaitForSecondsJob(float time, Action onDoneCallback = null)
        {
            DoneForced = false;
            _waitingFinished = false;
            _waitingTime = time;
            _timeAccu = 0;
            _onDone = onDoneCallback;
        }

        public bool JobStarted { get; set; }

        public bool IsDone(GameEntity entity, IAgentController controller)
        {
            return DoneForced || _waitingFinished;
        }


        public void Update(GameEntity entity, IAgentController controller, float dtime)
        {
            // With a wait of 1.5, three updates of 0.5 finish the job and run the callback. The
            // callback runs again on any later Update.
            _timeAccu += dtime;
            if (_timeAccu >= _waitingTime) {
                _waitingFinished = true;
                if (_onDone != null) {
                    _onDone.Invoke();
                }
            }
        }

        public void Start(GameEntity entity, IAgentController controller)
        {
        }

        public void Stop(GameEntity entity, IAgentController controller)
        {
        }
    }
}
