using System;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The System Current tab: the bits of group "SYSCURRENT" (HAL.GroupBits).
/// </summary>
internal class SystemCurrentPage : RegisterGridViewContainedPage
{
    public SystemCurrentPage()
    {
        RegisterGridViewGroup = "System Current";
    }

    protected override void OnHALReady(EventArgs e)
    {
        SetupRegisterGridView<Bit>(HAL.GroupBits("SYSCURRENT"));
    }
}
