// Stands in for the Cinema Director plug-in (CinemaDirector): the timeline items a cutscene runs and the
// attribute naming them in the editor.
using System;
using UnityEngine;

namespace CinemaDirector
{
    public enum CutsceneItemGenre
    {
        GlobalItem
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CutsceneItemAttribute : Attribute
    {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
        }
    }

    /// <summary>An item that happens once, at its fire time.</summary>
    public abstract class CinemaGlobalEvent : MonoBehaviour
    {
        public float Firetime;

        public abstract void Trigger();
    }

    /// <summary>An item that starts at its fire time and ends after its duration.</summary>
    public abstract class CinemaGlobalAction : MonoBehaviour
    {
        public float Firetime;
        public float Duration;

        public abstract void Trigger();

        public abstract void End();
    }

    /// <summary>The track group of an actor; its tracks move the actor's transform.</summary>
    public class ActorTrackGroup : MonoBehaviour
    {
        public Transform Actor { get; set; }
    }
}
