/*
 * Lists the HAL's ModelGauge registers in a register grid view grouped as "ModelGauge", and builds
 * the grid only after the HAL signals it is ready.
 */
using System;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge
{
    internal class AllRegistersPage : RegisterGridViewContainedPage
    {

        public AllRegistersPage() : base()
        {
            RegisterGridViewGroup = "ModelGauge";
        }

        protected override void OnHALReady(EventArgs e)
        {
            this.SetupRegisterGridView<Register>(HAL.ModelGaugeRegisters);
        }
    }
}
