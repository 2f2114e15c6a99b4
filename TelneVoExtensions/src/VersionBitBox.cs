/*
 * Shows version text in a label built from data items: a title, a format, and named arguments,
 * some of which also connect bits. On each panel update, the title and the format are substituted
 * with global values and argument values, translated, and written to the label. The format is
 * shown only after the connected registers have been read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions
{
    public class VersionBitBox : BitBox
    {
        private string m_VersionTextTitle;
        private string m_VersionTextFormat;
        /// <summary>
        /// Holds every item not named TITLE or FORMAT, keyed by its name, for substitution into
        /// both the title and the format.
        /// </summary>
        private PublicStringIndexedDictionaryType<object> m_VersionTextUserArgs = new
            PublicStringIndexedDictionaryType<object>(true, null);

        private Label m_VersionLabel = new Label();

        public VersionBitBox(
            UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems
        ) : base(
            null, false, false,
            property, extUIDataItems,
            false, false
        )
        {
            ReadButtonText = "Refresh";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_VersionLabel.SetPrivateMonospaceFont(1.3f);
        }

        protected override void Initialize(IEnumerable<ExtUIDataItem> extUIDataItems)
        {
            var exs = new List<Exception>();
            foreach (var ei in extUIDataItems.Named())
            {
                try
                {
                    // Names are upper-cased first, so TITLE and FORMAT match in any letter case.
                    switch (ei.Name.ToUpperInvariant())
                    {
                        case "TITLE":
                            m_VersionTextTitle = ei.Value;
                            break;

                        case "FORMAT":
                            m_VersionTextFormat = ei.Value;
                            break;

                        default:
                            m_VersionTextUserArgs.SetValue(
                                ei.Name, ei.Value, true
                            );
                            // An argument item's children become bits, and only a non-empty set is
                            // connected. This lets an argument carry the values the format text
                            // draws on.
                            var bits = ei.Children.ValueToBit().ToArray();
                            if (bits.NotEmpty())
                            {
                                ConnectBits(bits, null, null);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are collected so that every item is still processed before any
                    // failure surfaces.
                    exs.Add(ex);
                }
            }
            // If any item failed, its error surfaces here and the label is never set up or
            // installed.
            exs.ThrowIfNotEmpty();

            m_VersionLabel.SuspendLayout();

            m_VersionLabel.TextAlign = ContentAlignment.TopLeft;
            m_VersionLabel.Padding = new Padding(6);
            // The label starts disabled with a placeholder until UpdateBitsPanel first fills it.
            m_VersionLabel.Enabled = false;
            m_VersionLabel.Text = "(Not Available)";

            InstallBitsPanel(m_VersionLabel);

            m_VersionLabel.ResumeLayout(false);
            m_VersionLabel.PerformLayout();
        }

        protected override void UpdateBitsPanel()
        {
            var sb = new StringBuilder();

            if (m_VersionTextTitle.IsMeaningful())
            {
                // A failing title is silently dropped, so it never hides the version text that
                // follows.
                try
                {
                    var dy = m_VersionTextTitle;
                    // Global values are substituted first, then the item arguments, and only then
                    // is the text translated.
                    InlineFunction.SubstituteGEnvs(ref dy);
                    InlineFunction.Substitute(ref dy, m_VersionTextUserArgs);
                    var ee = InlineFunction.Translate(dy, true);
                    sb.Append(ee);
                }
                catch { }
            }

            if (m_VersionTextFormat.IsNotMeaningful())
            {
                sb.Append("(Empty)");
            }
            else if (!BitTuples.CollectBits().Registers().AllChangedAfterConnection())
            {
                sb.Append("(Not Yet Read)");
            }
            else
            {
                try
                {
                    var dy = m_VersionTextFormat;
                    InlineFunction.SubstituteGEnvs(ref dy);
                    InlineFunction.Substitute(ref dy, m_VersionTextUserArgs);
                    var ee = InlineFunction.Translate(dy, true);
                    sb.Append(ee);
                }
                catch
                {
                    sb.Append("(Not Available)");
                }
            }

            // Enabling the label here ends the disabled placeholder state set in Initialize.
            m_VersionLabel.Enabled = true;
            m_VersionLabel.Text = sb.ToString();
            m_VersionLabel.Refresh();
        }
    }
}
