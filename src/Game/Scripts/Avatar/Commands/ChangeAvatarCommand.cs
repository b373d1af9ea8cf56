/*
 * Sends the avatar's gender and its six equipment ids under the "changeAvatar" command name. The
 * avatar is taken from the manager when the command is constructed. Its fields are read only when
 * transfer data is gathered, so they are sent as they are at that moment.
 */
namespace GalsaNia.Quatatia.Modules.Avatar.Commands
{
    using System.Collections.Generic;
    using GalsaNia.Core.Service;
    using GalsaNia.Quatatia.Modules.Commands;

    public class ChangeAvatarCommand : AbstractCommand
    {
        private VOAvatar _avatar;

        public ChangeAvatarCommand()
        {
            var avatarManager = ServiceLocator.Instance.GetService<IAvatarManager>();
            _avatar = avatarManager.Avatar;
        }

        public override string CommandName
        {
            get { return "changeAvatar"; }
        }

        protected override void ExecuteCommand()
        {
        }

        protected override void AddTransferData(Dictionary<string, object> data)
        {
            data.Add("gender", _avatar.Gender);
            data.Add("hair_id", _avatar.HairId);
            data.Add("headdress_id", _avatar.HeaddressId);
            data.Add("upper_cloth_id", _avatar.UpperClothId);
            data.Add("lower_cloth_id", _avatar.LowerClothId);
            data.Add("shoe_id", _avatar.ShoeId);
            data.Add("skin_id", _avatar.SkinId);
        }
    }
}
