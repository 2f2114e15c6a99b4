using System;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The Time To tab: the bits of group "TIMETO" (HAL.GroupBits).
/// </summary>
internal class TimeToPage : RegisterGridViewContainedPage
{
    public TimeToPage()
    {
        RegisterGridViewGroup = "Time To";
    }

    protected override void OnHALReady(EventArgs e)
    {
        SetupRegisterGridView<Bit>(HAL.GroupBits("TIMETO"));
    }
}
