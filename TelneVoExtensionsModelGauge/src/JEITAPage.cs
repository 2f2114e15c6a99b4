using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The JEITA tab: the temperature zones as a bar chart above the bits of group "JEITA". A bit
/// whose TEMP attribute is a limit ("T1".."T4") sets that limit; one whose TEMP attribute is a
/// zone ("T1~T2", "T2~T3", "T3~T4") sets the zone's charge level.
/// </summary>
internal class JEITAPage : RegisterGridViewContainedPage
{
    private JEITABarChart m_BarChart;

    public JEITAPage()
    {
        m_BarChart = new JEITABarChart();
        m_BarChart.Dock = DockStyle.Fill;
        m_BarChart.Name = "m_BarChart";
        m_PanelAddOns.Controls.Add(m_BarChart);
        AddOnsPanelHeight = 120;
        RegisterGridViewGroup = "JEITA";
    }

    protected override void OnHALReady(EventArgs e)
    {
        var bits = HAL.GroupBits("JEITA");
        SetupRegisterGridView<Bit>(bits);

        var bound = bits.Where(_bit => _bit.Attrs[JEITABarChart.TempAttrKey].IsMeaningful())
            .Select(_bit => new KeyValuePair<string, Bit>(_bit.Attrs[JEITABarChart.TempAttrKey], _bit))
            .ToArray();
        var tempBits = bound.Where(_pair => !_pair.Key.Contains("~")).ToArray();
        var dataBits = bound.Where(_pair => _pair.Key.Contains("~")).ToArray();
        if (tempBits.Length > 0)
            m_BarChart.BindTemperatureBits(tempBits);
        if (dataBits.Length > 0)
            m_BarChart.BindDataBits(dataBits);
    }
}
