/*
 * Shows the HAL's ALERT bit group in a register grid view under the "Alerts" group, filling the
 * grid only once the HAL reports ready.
 */
using System;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge
{
    internal class AlertsPage : RegisterGridViewContainedPage
    {
        public AlertsPage() : base()
        {
            RegisterGridViewGroup = "Alerts";
        }

        protected override void OnHALReady(EventArgs e)
        {
            this.SetupRegisterGridView<Bit>(HAL.GroupBits("ALERT"));
        }
    }
}
