/*
 * Holds five radial gauges keyed by short names and binds them to ModelGauge bits when HAL becomes
 * ready. On readiness every gauge is hidden first. Each bit carrying the GAUGE_BIND attribute then
 * shows one gauge and binds itself to it: the attribute's first value picks the gauge and the
 * second names the radial it drives. Gauges that no bit names stay hidden. SyncUp later asks every
 * gauge to resync its bound bits and repaints.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge
{
    /// <summary>
    /// ModelGauge's Dashboard page.
    /// </summary>
    internal partial class GaugeDashboard : TelneVoUserControlBase
    {
        #region Constants

        private const string GaugeBindAttrKey = "GAUGE_BIND";

        #endregion

        #region Fields

        /// <summary>
        /// Keys are the names that GAUGE_BIND values must use: SOC, CURR, VOLT, TEMP and CAP.
        /// </summary>
        private PublicStringIndexedDictionaryType<BitRadialGauge> m_BitRadialGauges = new PublicStringIndexedDictionaryType<BitRadialGauge>();

        #endregion

        public GaugeDashboard()
        {
            InitializeComponent();

            m_BitRadialGauges.SetValue("SOC", m_GaugeSOC, true);
            m_BitRadialGauges.SetValue("CURR", m_GaugeCurr, true);
            m_BitRadialGauges.SetValue("VOLT", m_GaugeVolt, true);
            m_BitRadialGauges.SetValue("TEMP", m_GaugeTemp, true);
            m_BitRadialGauges.SetValue("CAP", m_GaugeCap, true);

            // Binding waits for this event because the bits and their attributes come from HAL.
            HAL.Ready += onHALReady;
        }

        #region IReloadable

        public void SyncUp()
        {
            // Hidden, unbound gauges are visited too, so SyncUpBindedBits runs on every gauge.
            foreach (var gauge in m_BitRadialGauges.Values)
            {
                gauge.SyncUpBindedBits();
            }

            Refresh();
        }

        #endregion

        #region Private Methods

        private void onHALReady(object sender, EventArgs e)
        {
            SuspendLayout();
            m_TableLayoutPanelRoot.SuspendLayout();

            // Hiding everything up front means only gauges named by some bit end up visible.
            m_BitRadialGauges.Values.Visible(false);

            foreach (var bit in HAL.ModelGaugeBits
                     .AttrDefined(GaugeBindAttrKey))
            {
                var valueCollection = bit
                    .Attrs.GetNameableValues(GaugeBindAttrKey)
                    .Values();

                // For values ("CURR", X), the bit drives radial X of m_GaugeCurr.
                var gaugeName = valueCollection.ElementAt(0);
                var radialName = valueCollection.ElementAt(1);

                var boundGauge = m_BitRadialGauges[gaugeName];
                boundGauge.Visible = true;
                boundGauge.ValueLabelFormat = "F3";
                boundGauge.BindGaugingBit(radialName, bit, true);

                var toolTipTextBuilder = new System.Text.StringBuilder();

                // The tooltip is built after binding from the gauge's current hand names. If
                // several bits bind to one gauge, the last pass overwrites the tooltip with every
                // hand known by then.
                if (boundGauge.PrimaryHandName.IsMeaningful())
                    toolTipTextBuilder.AppendFormat("Primary Hand\t{0}\r\n", boundGauge.PrimaryHandName);

                if (boundGauge.SecondaryHandName.IsMeaningful())
                    toolTipTextBuilder.AppendFormat("Secondary Hand\t{0}\r\n", boundGauge.SecondaryHandName);

                m_ToolTip.SetToolTip(boundGauge, toolTipTextBuilder.ToString());
            }

            m_TableLayoutPanelRoot.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
