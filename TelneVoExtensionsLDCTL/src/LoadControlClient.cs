using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library;

namespace TelneVo.Extensions.LDCTL;

/// <summary>
/// The load-control tool client: one channel tab per CHANNEL row of its "EXTUI@LDCTL" data. A
/// CHANNEL value holds the channel's settings in brackets, e.g. "[NAME=CH1, TYPE=MD03_ChannelTab,
/// OFSTERR_ADDR=0x0700, ...]"; TYPE names the ChannelTab class that shows it. The other rows are
/// the global settings every channel gets, e.g. EEPROM and LOAD_CONTROL_GPIO.
/// </summary>
public class LoadControlClient : ExtClient
{
    public const string ClientID = "LDCTL";
    public const string ChannelKey = "CHANNEL";
    public const string TypeKey = "TYPE";

    private ExtUIData m_ExtUIData;
    private readonly TabControl m_TabControl = new TabControl();

    public LoadControlClient()
    {
        m_TabControl.Dock = DockStyle.Fill;
        this.Controls.Add(m_TabControl);
        this.DesignedMinSize = new Size(520, 420);
    }

    public override string ID => ClientID;

    public override string Version => m_ExtUIData?.Version ?? base.Version;

    public override string ButtonName => (m_ExtUIData != null && m_ExtUIData.Name.IsMeaningful()) ? m_ExtUIData.Name : ID;

    /// <summary>
    /// Serves its own ID when the data file holds its ext UI data.
    /// </summary>
    public override bool Prereq(string id)
    {
        if (!base.Prereq(id) || !id.InsensitivelyEquals(ClientID))
            return false;

        m_ExtUIData = ProgramData.SearchExtUIData("@" + id + "$").Select(_pair => _pair.Value).SingleOrDefault();

        return m_ExtUIData != null;
    }

    public override void Initialize()
    {
        base.Initialize();

        var global = m_ExtUIData.Items
            .Where(_item => !_item.Key.InsensitivelyEquals(ChannelKey))
            .Select(_item => new KeyValuePair<string, object>(_item.Key, _item.Value))
            .ToArray();

        foreach (var channel in m_ExtUIData.Items.Where(_item => _item.Key.InsensitivelyEquals(ChannelKey)))
        {
            var configs = channel.Children
                .Select(_item => new KeyValuePair<string, object>(_item.Key, _item.Value))
                .ToArray();

            m_TabControl.TabPages.Add(createChannelTab(global, configs));
        }
    }

    /// <summary>
    /// Creates the ChannelTab class that the channel's TYPE names.
    /// </summary>
    private static ChannelTab createChannelTab(KeyValuePair<string, object>[] global, KeyValuePair<string, object>[] configs)
    {
        var typeName = configs.Where(_pair => _pair.Key.InsensitivelyEquals(TypeKey)).Select(_pair => _pair.Value.ToString()).FirstOrDefault();

        var type = typeof(ChannelTab).Assembly.GetTypes()
            .FirstOrDefault(_type => typeof(ChannelTab).IsAssignableFrom(_type) && !_type.IsAbstract && _type.Name.InsensitivelyEquals(typeName));

        if (type == null)
            throw Exceptions.New<System.ArgumentException>("No channel tab of type \"{0}\".", typeName);

        return (ChannelTab)System.Activator.CreateInstance(type, global, configs);
    }
}
