/*
 * Carries the click handler and the shared UserAdInfos from AdManager to whatever builds the
 * ad-video button; both are fixed at construction.
 */
using System;
using GalsaNia.Core.Messages;

namespace Quatatia.Alvario.Ads
{
    public class AddAdVideoButtonMessage : MessageBase
    {
        public readonly Action<UserAdInfos> OnClick;
        public readonly UserAdInfos Data;

        public AddAdVideoButtonMessage(object sender, Action<UserAdInfos> onClick, UserAdInfos data) : base(sender)
        {
            OnClick = onClick;
            Data = data;
        }
    }
}
