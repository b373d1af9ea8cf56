/*
 * Bus message carrying the HintConfig that HintsRenderer should show.
 */
using GalsaNia.Core.Messages;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class ShowHintMessage : MessageBase
    {
        public ShowHintMessage(object sender, HintConfig config) : base(sender) {
            Config = config;
        }

        public HintConfig Config
        {
            get;
            private set;
        }
    }
}
