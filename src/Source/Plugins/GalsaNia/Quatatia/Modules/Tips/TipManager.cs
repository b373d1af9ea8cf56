/*
 * Service holding the loaded tips and the ids of the tips the user has read. The tips arrive
 * through the template request returned by GetRequest, and OnGetTipsResponse initializes each one
 * before storing them. KnownTips is replaced with a copy whenever user data arrives, and TipRead
 * extends it through TipReadCommand. A ShowTipMessage, such as one published by ShowTipAction, is
 * answered by looking up the tip and publishing a popup message for a TipNotification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Commands;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Templates;
using GalsaNia.Quatatia.Modules.Tips.Messages;
using GalsaNia.Quatatia.Modules.Tips.Scripts;
using GalsaNia.Quatatia.User.Messages;

namespace GalsaNia.Quatatia.Modules.Tips
{
    public class TipManager : InitializableService, ITipManager, ITemplateRequester
    {
        private List<ITip> _tips;
        public override int PriorityNum { get { return 4; } }

        public List<string> KnownTips { get; set; }

        public TipManager(IMessageBus messageBus)
            : base(messageBus)
        {
            messageBus.Subscribe<ShowTipMessage>(OnShowTip);
            messageBus.Subscribe<UserDataReceivedMessage>(OnUserReceived);
        }

        protected override void InitializeSelf()
        {
            IsInitializedSelf = true;
        }

        protected override void DeInitializeSelf()
        {
        }


        public IEnumerable<ITip> GetTips()
        {
            return _tips;
        }

        /// <summary>
        /// The known check stops the command from running, and its id from being added a second
        /// time, for a tip already read.
        /// </summary>
        public void TipRead(ITip tip)
        {
            if (!UserKnowsTip((string)tip.Id))
            {
                TipReadCommand cmd = new TipReadCommand(tip, this);
                cmd.Execute();
            }
        }

        public bool UserKnowsTip(string id)
        {
            foreach (string knownTip in KnownTips)
            {
                if (knownTip == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search that returns the first tip whose Id equals id, or null; OnShowTip passes
        /// that null on unchanged as the notification's Tip.
        /// </summary>
        public ITip GetTip(string id)
        {
            foreach (var tip in _tips)
            {
                if (tip.Id == id)
                {
                    return tip;
                }
            }
            return null;
        }

        private void OnUserReceived(UserDataReceivedMessage msg)
        {
            // Builds a new list from the user data, so later additions by TipReadCommand go into
            // this service's own list.
            KnownTips = new List<string>(msg.UserData.KnownTips);
        }

        private void OnShowTip(ShowTipMessage msg)
        {
            TipNotificationData data = new TipNotificationData()
            {
                Tip = GetTip(msg.TipId)
            };

            _bus.Publish(new ShowPopupMessage(this, new NotificationConfig(typeof(TipNotification), new NotificationButton[] { }, data)));
        }

        public ITemplateRequest GetRequest()
        {
            return new TemplateRequest<List<VOTip>>(OnGetTipsResponse, "user", "getTips");
        }

        private void OnGetTipsResponse(List<VOTip> result, bool loadedFromCache)
        {
            foreach(VOTip tip in result) {
                // Initialize must run before the tips are stored, because it sets the StepIndex
                // and Parent that the view models read.
                tip.Initialize();
            }
            _tips = result.Cast<ITip>().ToList();
        }
    }
}
