/*
 * Channel tab that builds an MD03 DAC control in place of the base one. It passes that control the
 * channel name and the channel configs followed by the global configs.
 */
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using TelneVo.Extensions.LDCTL;

namespace TelneVo.Extensions.MD03_LDCTL
{
    internal class MD03_ChannelTab : ChannelTab
    {
        public MD03_ChannelTab(IEnumerable<KeyValuePair<string, object>> globalCfgs, IEnumerable<KeyValuePair<string, object>> channelCfgs) : base(globalCfgs, channelCfgs)
        {
        }

        protected override DACControl CreateDACControl()
        {
            return new MD03_DACControl(ChannelName, Configs.Concat(Global));
        }
    }
}
