using System;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The Status tab: the bits of group "STATUS" (HAL.GroupBits).
/// </summary>
internal class StatusPage : RegisterGridViewContainedPage
{
    public StatusPage()
    {
        RegisterGridViewGroup = "Status";
    }

    protected override void OnHALReady(EventArgs e)
    {
        SetupRegisterGridView<Bit>(HAL.GroupBits("STATUS"));
    }
}
