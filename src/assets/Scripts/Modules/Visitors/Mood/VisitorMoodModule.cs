/*
 * Entity module that reacts when a visitor's mood changes. It may show a mood pin above the
 * visitor, and it queues a happy animation when the new mood is Happy. It then tells every module
 * on the owner that implements IMoodChangedListener about the change. A click on the pin comes
 * back through CommitPinAction, which publishes a localized popup explaining the mood and its
 * reason. A single PinConfig instance is reused for every pin, with its Data replaced before each
 * show, and the click handler recognises that pin by reference.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Agents;
using GalsaNia.Quatatia.Modules.Agents.Jobs;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Pins;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Services;

using System;

namespace GalsaNia.Quatatia.Modules.Visitors.Mood
{
    public class VisitorMoodModule : IGameEntityModule, IPinActionHandler
    {
        #region Fields

        private VisitorData _visitor;
        private Random _rand;
        private PinModule _pinModule;
        private AnimationModule _animationModule;

        /// <summary>
        /// This config is shared by every mood pin this module shows. RemoveOnClick is false, so
        /// the pin stays on screen after its popup is opened.
        /// </summary>
        private readonly PinConfig MOOD_PIN = new PinConfig("mood_pin", PinBaseType.MoodPin, 3f)
        {
            RemoveOnClick = false,
            OffsetY = 120,
            OffsetX = -50,
            Depth = 2
        };

        #endregion Fields



        #region Constructors

        public VisitorMoodModule(VisitorData visitor, PinModule pinModule, AnimationModule animationModule)
        {
            _visitor = visitor;
            _pinModule = pinModule;
            _animationModule = animationModule;
            _rand = new Random();
        }

        #endregion Constructors



        #region Properties

        public GameEntity Owner { get; set; }

        #endregion Properties



        #region Methods

        /// <summary>
        /// Owner must be set before this is called, because both the happy animation and the
        /// listener loop read it.
        /// </summary>
        public void ChangeMood(MoodType newValue, MoodReason reason)
        {
            bool showingPin;
            switch (newValue) {
                case MoodType.Happy:
                    showingPin = ShowMoodPin(reason, newValue, true);
                    // Only Happy queues this extra animation job; every other mood type just tries
                    // to show a pin.
                    Owner.GetModule<AgentModule>().AddBehaviourJob(new SpecialAnimationJob("default_happy"), false);
                    break;
                default:
                    showingPin = ShowMoodPin(reason, newValue, false);
                    break;
            }

            // Each listener receives the new mood and whether a pin actually appeared.
            foreach (var listener in Owner.GetModules<IMoodChangedListener>()) {
                listener.MoodChanged(newValue, showingPin);
            }
        }

        /// <summary>
        /// Returns true only when a pin was shown.
        /// </summary>
        private bool ShowMoodPin(MoodReason reason, MoodType type, bool increased)
        {
            // Next(0, 100) yields 0 to 99. A decrease therefore always passes the check against
            // 100, while an increase passes only for rolls 0 to 50, which is 51 of the 100 values.
            if (_rand.Next(0, 100) <= (increased ? 50 : 100)) {
                var pinData = new MoodPinData
                {
                    Increased = increased,
                    ReasonIcon = "icon_mood_reason_" + reason.ToString().ToLower(),
                    Reason = reason,
                    Type = type
                };
                // This overwrites Data on the shared config, so a later pin replaces the payload
                // that a click on an earlier one would read.
                MOOD_PIN.Data = pinData;
                _pinModule.ShowPin(MOOD_PIN);
                return true;
            }
            return false;
        }

        public void CommitPinAction(PinConfig pinConfig)
        {
            // This is a reference comparison against the shared config, so pins from any other
            // source are ignored.
            if (pinConfig == MOOD_PIN) {
                var moodData = pinConfig.Data as MoodPinData;
                // The message is published under the ShowPopupMessage type. Its text key joins the
                // lowercased type and reason, so Happy with reason Xyz gives
                // popup_mood_happy_xyz_text.
                ServiceLocator.Instance.GetService<IMessageBus>().Publish<ShowPopupMessage>(new ShowTextMessage(this,
                    Loca.Get("popup_mood_" + moodData.Type.ToString().ToLower() + "_" + moodData.Reason.ToString().ToLower() + "_text"),
                    Loca.Get("popup_mood_general_title"),
                    moodData.ReasonIcon,
                    new[] { new NotificationButton(Loca.Get("alert_button_ok"), null, NotificationButtonType.Standard) }));
            }
        }

        #endregion Methods
    }
}
