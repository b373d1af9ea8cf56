/*
 * Bus message that SettingsManager publishes each time its Settings property is assigned, carrying
 * the newly assigned object.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Settings.Messages
{
    public class SettingsChangedMessage : MessageBase
    {
        public SettingsChangedMessage(object sender, ISettings settings) : base(sender)
        {
            Settings = settings;
        }

        public ISettings Settings
        {
            get; 
            private set;
        }
    }
}
