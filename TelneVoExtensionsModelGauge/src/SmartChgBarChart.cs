/*
 * Draws a stepped bar chart with one bar per domain. Each bar spans from the previous domain's
 * running SOC percentage to its own, capped at 100%, and its height is that domain's CC value in
 * mA. BindBits replaces the domain list, rebuilds both axes, plots the current bit values and then
 * subscribes to every SOC and CC bit. Change events queue the matching handler through
 * BestInvokeAsync. Rebinding and Dispose both detach the listeners through
 * releaseDomainCollection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge
{
    internal class SmartChgBarChart : BarChart
    {
        [Browsable(false)]
        public int NumOfDomains { get { return m_Domains.Count; } }
        public SmartChgBarChart()
        {
            SuspendLayout();

            // Initialize all charts to same 8 domains.
            initAxisX(8);
            // Initialize axis data.
            initAxisY(8);
            // Initialize all charts to 100% SOC
            double _XValue = AxisX.Data["ORIGIN"].Value;
            for (int i = 0; i < 8; i++)
            {
                // Default widths of 20, 40, 60… accumulate as 20, 60, then 120 capped to 100, so
                // every bar after the third sits at 100%.
                double _Current = (i + 1) * (100d / 5d);
                _Current = (_XValue + _Current).LimitMax(100d);
                _XValue = _Current;
                AxisX.Data[string.Format("DOMAIN{0}", i)].Value = _Current;
            }
            // Initialize all charts to x mA.
            for (int i = 0; i < 8; i++)
            {
                AxisY.Data.SetValue(string.Format("DOMAIN{0}", i), new BarChart.YData(Color.FromArgb(255, 0, 20 * i, 24 * i)), true);
                AxisY.Data[string.Format("DOMAIN{0}", i)].Value = 450D;
            }

            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Releases the old domains first so their bits stop raising events, then rebuilds the axes
        /// before the handlers run, because the handlers look up entries by their "DOMAINi" keys.
        /// The current values are plotted before subscribing, so the chart is correct even if no
        /// change event ever arrives.
        /// </summary>
        public void BindBits(IEnumerable<Domain> domains)
        {
            SuspendLayout();

            releaseDomainCollection();
            m_Domains.AddRange(domains);

            initAxisX(NumOfDomains);
            initAxisY(NumOfDomains);

            handleSOCBitValueChanged();
            m_Domains.Select(_domain => _domain.SOCBit).AddValueChangedListener(onSOCBitValueChanged);
            handleCCBitValueChanged();
            m_Domains.Select(_domain => _domain.CCBit).AddValueChangedListener(onCCBitValueChanged);

            ResumeLayout(false);
            PerformLayout();
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
                releaseDomainCollection();
        }

        /// <summary>
        /// Listeners must be removed before Clear, since afterwards the bound bits are no longer
        /// reachable for unsubscribing.
        /// </summary>
        private void releaseDomainCollection()
        {
            m_Domains.Select(_domain => _domain.SOCBit).RemoveValueChangedListener(onSOCBitValueChanged);
            m_Domains.Select(_domain => _domain.CCBit).RemoveValueChangedListener(onCCBitValueChanged);
            m_Domains.Clear();
        }
        private void initAxisX(int numOfDomains)
        {
            AxisX.ValueFormat = "F0";
            AxisX.ValueUnit = "%";
            AxisX.Data.Clear();
            // ORIGIN holds the fixed 0% start from which each domain's right edge is accumulated.
            AxisX.Data.SetValue("ORIGIN", new BarChart.XData { Value = 0D }, true);
            for (int i = 0; i < numOfDomains; i++)
                AxisX.Data.SetValue(string.Format("DOMAIN{0}", i), new BarChart.XData(), true);
        }
        private void initAxisY(int numOfDomains)
        {
            AxisY.ValueFormat = "F0";
            AxisY.ValueUnit = "mA";
            AxisY.Data.Clear();
            // The green (20*i) and blue (24*i) components stay within Color.FromArgb's 0–255 range
            // only up to index 10, so at most 11 domains can be colored.
            for (int i = 0; i < numOfDomains; i++)
                AxisY.Data.SetValue(string.Format("DOMAIN{0}", i), new BarChart.YData(Color.FromArgb(255, 0, 20 * i, 24 * i)), true);
        }

        private void handleSOCBitValueChanged()
        {
            const double _kMaximumChargePercent = 100d;

            SuspendLayout();

            double _XValue = AxisX.Data["ORIGIN"].Value;
            // SOC values are summed in order: 30, 50, 40 give edges 30, 80, and 100, where 120 is
            // capped. A later domain's edge therefore depends on all earlier ones.
            for (int i = 0; i < NumOfDomains; i++)
            {
                double _PercentValue = m_Domains[i].SOCBit.DecodedBitValueToHumanValue().Value;
                _PercentValue = (_XValue + _PercentValue).LimitMax(_kMaximumChargePercent);
                _XValue = _PercentValue;
                AxisX.Data[string.Format("DOMAIN{0}", i)].Value = _PercentValue;
            }

            Invalidate();

            ResumeLayout(false);
            PerformLayout();
        }
        private void handleCCBitValueChanged()
        {
            SuspendLayout();

            // Unlike the X edges, heights are not cumulative; each bar shows its own domain's CC
            // value.
            for (int i = 0; i < NumOfDomains; i++)
            {
                double _Value = m_Domains[i].CCBit.DecodedBitValueToHumanValue().Value;
                AxisY.Data[string.Format("DOMAIN{0}", i)].Value = m_Domains[i].CCBit.DecodedBitValueToHumanValue().Value;
            }

            Invalidate();

            ResumeLayout(false);
            PerformLayout();
        }

        private void onSOCBitValueChanged(object sender, EventArgs e)
        {
            this.BestInvokeAsync(new Action(handleSOCBitValueChanged));
        }
        private void onCCBitValueChanged(object sender, EventArgs e)
        {
            this.BestInvokeAsync(new Action(handleCCBitValueChanged));
        }

        /// <summary>
        /// Pairs the bit giving a domain's SOC width with the bit giving its CC height. The "new"
        /// modifier hides a base-class member of the same name.
        /// </summary>
        public new class Domain
        {
            public Bit SOCBit { get; private set; }
            public Bit CCBit { get; private set; }
            public Domain(Bit bitSOC, Bit bitCC)
            {
                SOCBit = bitSOC;
                CCBit = bitCC;
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "SmartChgBarChart";
            Size = new Size(946, 114);
            ResumeLayout(false);
        }
        private List<Domain> m_Domains = new List<Domain>();
    }
}
