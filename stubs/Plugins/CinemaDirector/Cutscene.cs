// Stands in for the Cinema Director plug-in (CinemaDirector): a cutscene plays for its duration in the
// player loop (its own Update), triggers its global items (the CinemaGlobalAction/CinemaGlobalEvent
// components under it) at their fire times, ends the actions after theirs, and raises CutsceneFinished.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector
{
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

    public class CutsceneEventArgs : EventArgs
    {
    }

    public class Cutscene : MonoBehaviour
    {
        public float Duration = 30f;

        private bool _playing;
        private float _runningTime = -1f;
        private readonly List<CinemaGlobalAction> _runningActions = new List<CinemaGlobalAction>();

        public event CutsceneHandler CutsceneFinished;

        /// <summary>Plays the cutscene from its start, or on from where it was paused.</summary>
        public void Play()
        {
            _playing = true;
            if (_runningTime < 0f)
            {
                _runningActions.Clear();
                Advance(0f);
            }
        }

        public void Pause()
        {
            _playing = false;
        }

        private void Update()
        {
            if (_playing)
            {
                Advance(Time.deltaTime);
            }
        }

        private void Advance(float deltaTime)
        {
            float before = _runningTime;
            _runningTime = Math.Min(Duration, Math.Max(0f, _runningTime) + deltaTime);
            foreach (var item in GetComponentsInChildren<CinemaGlobalEvent>())
            {
                if (Crossed(item.Firetime, before, _runningTime))
                {
                    item.Trigger();
                }
            }

            foreach (var action in GetComponentsInChildren<CinemaGlobalAction>())
            {
                if (Crossed(action.Firetime, before, _runningTime))
                {
                    action.Trigger();
                    _runningActions.Add(action);
                }
            }

            foreach (var action in _runningActions.ToArray())
            {
                if (_runningTime >= action.Firetime + action.Duration || _runningTime >= Duration)
                {
                    _runningActions.Remove(action);
                    action.End();
                }
            }

            if (_runningTime >= Duration && _playing)
            {
                _playing = false;
                _runningTime = -1f;
                if (CutsceneFinished != null)
                {
                    CutsceneFinished(this, new CutsceneEventArgs());
                }
            }
        }

        private static bool Crossed(float time, float before, float now)
        {
            return before < 0f ? time <= now : time > before && time <= now;
        }
    }
}
