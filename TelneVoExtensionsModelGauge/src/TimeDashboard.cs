/*
 * Shows four time-to labels as day, hour, minute and second text taken from ModelGauge bits. When
 * HAL is ready, every label is reset to N/A. Each bit carrying TIMETO_LABEL_BIND is then mapped to
 * the label named by the attribute's first value and formatted at once. SyncUp reformats every
 * mapped bit later. A bit that is offline shows N/A. A value of 100 days or more shows
 * "Calculating...". A value with no numeric form falls back to the bit's own text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using TelneVo.Setup;

namespace TelneVo.Extensions.ModelGauge
{
    /// <summary>
    /// ModelGauge's Time page.
    /// </summary>
    internal partial class TimeDashboard : TelneVoUserControlBase
    {
        #region Constants

        private const string TimeLabelBindAttrKey = "TIMETO_LABEL_BIND";
        private const string InvalidTimeText = "N/A";
        private const string InfiniteTimeText = "Calculating...";

        #endregion

        #region Fields

        /// <summary>
        /// Keys are the names TIMETO_LABEL_BIND values must use: TTF, ATTTF, TTE and ATTTE.
        /// </summary>
        private PublicStringIndexedDictionaryType<Label> m_TimeLables = new PublicStringIndexedDictionaryType<Label>();

        /// <summary>
        /// Filled only in onHALReady. SyncUp walks just these bits, so a label no bit names keeps
        /// the N/A set on readiness.
        /// </summary>
        private Dictionary<Bit, Label> m_BitToLabelMap = new Dictionary<Bit, Label>();

        #endregion

        public TimeDashboard()
        {
            InitializeComponent();

            m_TimeLables.SetValue("TTF", m_TTF, true);
            m_TimeLables.SetValue("ATTTF", m_AtRateTTF, true);
            m_TimeLables.SetValue("TTE", m_TTE, true);
            m_TimeLables.SetValue("ATTTE", m_AtRateTTE, true);

            HAL.Ready += onHALReady;
        }

        #region IReloadable Members

        public void SyncUp()
        {
            foreach (var bit in m_BitToLabelMap.Keys)
            {
                syncUpBindedBit(bit);
            }

            Refresh();
        }

        #endregion

        #region Protected Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The font is applied to the value labels only, not to their captions.
            m_TimeLables.Values.SetPrivateMonospaceFont(1.1F, FontStyle.Bold);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Layout is suspended around the text change. When this is called from onHALReady, the
        /// suspension nests inside the outer one.
        /// </summary>
        private void syncUpBindedBit(Bit bit)
        {
            SuspendLayout();
            m_TableLayoutPanelRoot.SuspendLayout();

            // The lookup uses the Dictionary indexer, so the bit must already be mapped.
            // onHALReady maps it before calling here.
            var boundLabel = m_BitToLabelMap[bit];

            if (boundLabel == null)
            {
                LogCenter.ErrorLine("No time-to label binded to {0}.", bit.FullID);
            }
            else if (bit is null ||
                     !bit.Online)
            {
                boundLabel.Text = InvalidTimeText;
            }
            else
            {
                // The value is treated as seconds. For example, 90061 gives 1 day, then 3661 left,
                // which is 1 hour, then 61 left, which is 1 minute and 1 second. The label reads
                // "01d 01h 01m 01s".
                var humanValue = bit.DecodedBitValueToHumanValue();

                if (humanValue.HasValue)
                {
                    var humanValueWithUnit = humanValue.Value;

                    // Convert to days, hours, minutes and seconds.
                    var days = (int) (humanValueWithUnit / 86400);
                    humanValueWithUnit %= 86400;

                    // 100 days is 8,640,000 seconds. Values at or above that show the calculating
                    // text instead of a time.
                    if (days >= 100)
                    {
                        boundLabel.Text = InfiniteTimeText;
                    }
                    else
                    {
                        var hours = (int) (humanValueWithUnit / 3600);
                        humanValueWithUnit %= 3600;

                        var minutes = (int) (humanValueWithUnit / 60);
                        humanValueWithUnit %= 60;

                        var seconds = humanValueWithUnit;

                        // Under one day the days field is dropped. For example, 330 seconds shows
                        // "00h 05m 30s".
                        if (days > 0)
                        {
                            boundLabel.Text = MyString.Format("{0:00}d {1:00}h {2:00}m {3:00}s", days, hours, minutes, seconds);
                        }
                        else
                        {
                            boundLabel.Text = MyString.Format("{0:00}h {1:00}m {2:00}s", hours, minutes, seconds);
                        }
                    }
                }
                else
                {
                    boundLabel.Text = bit.DecodedBitValueToHumanValueString(false);
                }
            }

            m_TableLayoutPanelRoot.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private void onHALReady(object sender, EventArgs e)
        {
            var bits = HAL.ModelGaugeBits;

            SuspendLayout();
            m_TableLayoutPanelRoot.SuspendLayout();

            // Reset first so that labels no bit binds to show N/A rather than the designer
            // placeholder.
            m_TimeLables.Values.Text(InvalidTimeText);

            foreach (var bit in bits
                     .AttrDefined(TimeLabelBindAttrKey))
            {
                var gaugeName = bit
                    .Attrs.GetNameableValues(TimeLabelBindAttrKey)
                    .Values()
                    .ElementAt(0);

                var boundLabel = m_TimeLables[gaugeName];

                // A bit that is already mapped, whether repeated here or from an earlier Ready, is
                // logged and then remapped. The newest label replaces the old one.
                if (m_BitToLabelMap.ContainsKey(bit))
                    AppData.DataLoadLog.WarningLine("{0} has binded to multiple time-to lables.", bit.FullID);

                m_BitToLabelMap[bit] = m_TimeLables[gaugeName];
                // Formatting right away fills the label without waiting for the first SyncUp.
                syncUpBindedBit(bit);
            }

            m_TableLayoutPanelRoot.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
