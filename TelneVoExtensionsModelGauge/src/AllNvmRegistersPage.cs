/*
 * Shows the HAL's ModelGaugeNVRegisters in a register grid under the "ModelGauge" group, filled
 * once HAL raises readiness.
 */
using System;
using TelneVo.Data;
using TelneVo.Library.GUI;
using TelneVo.Setup;

namespace TelneVo.Extensions.ModelGauge
{
    internal class AllNvmRegistersPage : RegisterGridViewContainedPage
    {
        #region Constructor

        public AllNvmRegistersPage()
        {
            RegisterGridViewGroup = "ModelGauge";
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The grid is filled here rather than in the constructor because the register list comes
        /// from HAL.
        /// </summary>
        protected override void OnHALReady(EventArgs e) =>
            this.SetupRegisterGridView(HAL.ModelGaugeNVRegisters);

        #endregion
    }
}
