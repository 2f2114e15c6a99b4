using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Extensions.LDCTL;

/// <summary>
/// The tab of one load-control channel, titled with the channel's NAME and filled with the DAC
/// control that CreateDACControl makes from the channel's and the global settings.
/// </summary>
[ToolboxItem(false)]
public abstract class ChannelTab : TabPage
{
    private readonly Dictionary<string, object> m_Global;
    private readonly Dictionary<string, object> m_Configs;

    protected ChannelTab(IEnumerable<KeyValuePair<string, object>> globalCfgs, IEnumerable<KeyValuePair<string, object>> channelCfgs)
    {
        m_Global = toDictionary(globalCfgs);
        m_Configs = toDictionary(channelCfgs);

        object name;
        ChannelName = m_Configs.TryGetValue("NAME", out name) ? name.ToString() : "";
        this.Text = ChannelName;

        var dacControl = CreateDACControl();
        dacControl.Dock = DockStyle.Fill;
        this.Controls.Add(dacControl);
    }

    public string ChannelName { get; private set; }

    /// <summary>
    /// The channel's own settings.
    /// </summary>
    protected IDictionary<string, object> Configs
    {
        get { return m_Configs; }
    }

    /// <summary>
    /// The settings all channels share.
    /// </summary>
    protected IDictionary<string, object> Global
    {
        get { return m_Global; }
    }

    protected abstract DACControl CreateDACControl();

    private static Dictionary<string, object> toDictionary(IEnumerable<KeyValuePair<string, object>> configs)
    {
        var dictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        foreach (var config in configs)
            dictionary[config.Key] = config.Value;

        return dictionary;
    }
}
