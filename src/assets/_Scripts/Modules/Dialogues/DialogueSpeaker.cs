/*
 * Defines a plain speaker with a fixed name and colour, plus a static table of the built-in
 * speakers. RegisterSpeakers adds every base speaker and then every alternative to the given
 * manager. DialogueManager does this in its constructor. The instances are shared static objects,
 * so every manager that registers them holds the same references.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Dialogues
{
    public class DialogueSpeaker : IDialogueSpeaker
    {
        public DialogueSpeaker(SpeakerName name, Color color)
        {
            SpeakerName = name;
            SpeakerColor = color;
        }

        #region IDialogueSpeaker

        public Color SpeakerColor
        {
            get;
            private set;
        }

        public SpeakerName SpeakerName
        {
            get;
            private set;
        }

        #endregion
    }

    public static class DialogueSpeakerConfig
    {
        /// <summary>
        /// The advisor mood variants reuse this colour, so they match the base advisor while
        /// keeping separate names.
        /// </summary>
        private static Color AdvisorColor = NormalizedColor(207, 220, 235);
        
        /// <summary>
        /// These lists are public and mutable, and only the entries present when RegisterSpeakers
        /// runs are registered.
        /// </summary>
        public static List<DialogueSpeaker> BaseSpeakers = new List<DialogueSpeaker>()
        {
            new DialogueSpeaker(SpeakerName.Countess, NormalizedColor(122,200,182)),
            new DialogueSpeaker(SpeakerName.Mayor, NormalizedColor(159,146,255)),
            new DialogueSpeaker(SpeakerName.Manni, NormalizedColor(221,181,93)),
            new DialogueSpeaker(SpeakerName.Zookeeper, NormalizedColor(100,210,152)),
            new DialogueSpeaker(SpeakerName.Advisor, AdvisorColor),
            new DialogueSpeaker(SpeakerName.Photographer, NormalizedColor(133,229,221)),
            new DialogueSpeaker(SpeakerName.Veterinarian, NormalizedColor(150,185,255)),
            new DialogueSpeaker(SpeakerName.Ranger, NormalizedColor(204,229,114)),
            new DialogueSpeaker(SpeakerName.Visitor, NormalizedColor(220,153,200)),
            new DialogueSpeaker(SpeakerName.Garbageman, NormalizedColor(255,175,74)),
			new DialogueSpeaker(SpeakerName.Gardener, NormalizedColor(150,192,61))
        };



        /// <summary>
        /// Registered after the base speakers. Each entry has a name distinct from every base
        /// entry, so name lookups do not collide.
        /// </summary>
        public static List<DialogueSpeaker> SpeakerAlternatives = new List<DialogueSpeaker>()
        {
            new DialogueSpeaker(SpeakerName.AdvisorContemplative, AdvisorColor),
            new DialogueSpeaker(SpeakerName.AdvisorHappy, AdvisorColor),
            new DialogueSpeaker(SpeakerName.AdvisorSurprised, AdvisorColor),
            new DialogueSpeaker(SpeakerName.PolarExplorer, NormalizedColor(159,146,255))
        };

        public static void RegisterSpeakers(IDialogueManager manager)
        {
            foreach (DialogueSpeaker speaker in BaseSpeakers)
            {
                manager.RegisterDialogueSpeaker(speaker);
            }
            foreach (DialogueSpeaker speaker in SpeakerAlternatives)
            {
                manager.RegisterDialogueSpeaker(speaker);
            }
        }

        /// <summary>
        /// Converts 0 to 255 channel values to Unity's 0 to 1 range, with alpha left at 1. The
        /// float parameters keep the division from truncating, so 207 becomes about 0.812 rather
        /// than 0.
        /// </summary>
        private static Color NormalizedColor(float r, float g, float b)
        {
            return new Color(r / 255, g / 255, b / 255);
        }
    }
}
