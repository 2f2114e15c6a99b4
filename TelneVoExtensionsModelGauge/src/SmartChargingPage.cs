using System;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The Smart Charging tab: the charge-current steps as a bar chart above the bits of group
/// "SMARTCHG". A step is a pair of bits whose DOMAIN attribute is "[n, SOC]" (the step's SOC
/// width) and "[n, CC]" (its charge current), n counting from 0.
/// </summary>
internal class SmartChargingPage : RegisterGridViewContainedPage
{
    private const string DomainAttrKey = "DOMAIN";

    private SmartChgBarChart m_BarChart;

    public SmartChargingPage()
    {
        m_BarChart = new SmartChgBarChart();
        m_BarChart.Dock = DockStyle.Fill;
        m_BarChart.Name = "m_BarChart";
        m_PanelAddOns.Controls.Add(m_BarChart);
        AddOnsPanelHeight = 120;
        RegisterGridViewGroup = "Smart Charging";
    }

    protected override void OnHALReady(EventArgs e)
    {
        var bits = HAL.GroupBits("SMARTCHG");
        SetupRegisterGridView<Bit>(bits);

        var domainBits = bits.Where(_bit => _bit.Attrs[DomainAttrKey].IsMeaningful())
            .Select(_bit => new { Bit = _bit, Items = _bit.Attrs[DomainAttrKey].TrimArraySymbols().SplitByComma() })
            .ToArray();
        var domains = domainBits.GroupBy(_item => _item.Items[0].ConvertSigned()).OrderBy(_group => _group.Key)
            .Select(_group => new SmartChgBarChart.Domain(
                _group.Single(_item => _item.Items[1].InsensitivelyEquals("SOC")).Bit,
                _group.Single(_item => _item.Items[1].InsensitivelyEquals("CC")).Bit))
            .ToArray();
        if (domains.Length > 0)
            m_BarChart.BindBits(domains);
    }
}
