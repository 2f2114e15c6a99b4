/*
 * Builds the bit-box UI of an extension client from its ExtUIData. LayoutBitBoxes matches each
 * data key against a table of patterns, creates the matching box type by reflection and files it
 * in BitBoxLayout. CreateBitBoxTabPages then renders the non-empty layout tabs, either as one bare
 * page or as a tab control whose pages build their content on first selection. The created tab
 * control is exposed to the base class as TabControlOfSubPages, and deinitializing stops
 * auto-reading on all box pages.
 */
namespace TelneVo.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TelneVo.Data;
    using TelneVo.Library;
    using TelneVo.Library.GUI;
    using TelneVo.Resources;
    using TelneVo.Setup;
    using System.Windows.Forms;

    public class ExtClientExtUIDataBasedBitBoxAddable : ExtClientExtUIDataBased
    {
        private TelneVo.Library.GUI.TabControl m_TabControl;

        protected BitBoxLayout BitBoxLayout { get { return m_BitBoxLayout; } }
        protected override LookAndFeel.ADITabControl TabControlOfSubPages { get { return m_TabControl; } }

        /// <summary>
        /// Maps data keys to box types. The patterns are anchored and allow only an optional
        /// _digits suffix, so each key matches at most one: "STATUS_REGS_2" matches StatusRegsBox
        /// only, because the STATUS_REG pattern needs the end or an underscore right after REG.
        /// Every listed type needs a public constructor taking (UIBoxProperty,
        /// IEnumerable&lt;ExtUIDataItem&gt;) for Activator.CreateInstance.
        /// </summary>
        protected static readonly Tuple<Type, string>[] BitBoxInfos = new Tuple<Type, string>[]
        {
            new Tuple<Type, string>(typeof(EmptyBitBox), "^EMPTY_BIT(_\\d+)?$"),
            new Tuple<Type, string>(typeof(VersionBitBox), "^VERSION_BIT(_\\d+)?$"),
            new Tuple<Type, string>(typeof(StatusBitBox), "^STATUS_BIT(_\\d+)?$"),
            new Tuple<Type, string>(typeof(StatusRegBox), "^STATUS_REG(_\\d+)?$"),
            new Tuple<Type, string>(typeof(StatusRegsBox), "^STATUS_REGS(_\\d+)?$"),
            new Tuple<Type, string>(typeof(ControlBitBox), "^CONTROL_BIT(_\\d+)?$"),
            new Tuple<Type, string>(typeof(ControlRegBox), "^CONTROL_REG(_\\d+)?$"),
            new Tuple<Type, string>(typeof(ControlRegsBox), "^CONTROL_REGS(_\\d+)?$"),
            new Tuple<Type, string>(typeof(InterruptBitBox), "^INTERRUPT_BIT(_\\d+)?$"),
            new Tuple<Type, string>(typeof(InterruptRegBox), "^INTERRUPT_REG(_\\d+)?$"),
        };

        private BitBoxLayout m_BitBoxLayout = new BitBoxLayout();

        protected ExtClientExtUIDataBasedBitBoxAddable()
            : base()
        {
        }

        /// <summary>
        /// Besides the base check, requires ExtUIData and its DefaultSlave to exist.
        /// </summary>
        public override bool Prereq(string id)
        {
            return base.Prereq(id) && ExtUIData != null && ExtUIData.DefaultSlave != null;
        }

        public override void Deinitialize()
        {
            base.Deinitialize();
            // Static call, so it stops auto-read on every UIBoxPage instance, not only on this
            // client's pages.
            UIBoxPage.StopAllAutoReading();
        }

        protected virtual void CreateBitBoxTabPages(Control root, params TabPage[] exTabPages)
        {
            root.SuspendLayout();

            // Exactly one non-empty tab with no extra pages gets a bare page without tabs; any
            // other mix, such as two non-empty tabs, one tab plus an extra page, or no non-empty
            // tab at all, goes through the tab control.
            if (BitBoxLayout.Tabs.Count(_tab => _tab.NotEmpty) == 1 && exTabPages.NullOrEmpty())
            {
                createSingleBitBoxTabPage(root, BitBoxLayout.Tabs.Single(_tab => _tab.NotEmpty));
            }
            else
            {
                createMultiBitBoxTabPages(root, BitBoxLayout.Tabs.Where(_tab => _tab.NotEmpty), exTabPages);
            }

            root.ResumeLayout(performLayout: false);
            root.PerformLayout();
        }

        protected void LayoutBitBoxes()
        {
            foreach (KeyValuePair<string, List<ExtUIDataItem>> kvp in ExtUIData)
            {
                // Keys that match no pattern give null and are skipped without logging.
                var info = BitBoxInfos.SingleOrDefault(_info => kvp.Key.RegexMatchSuccess(_info.Item2));

                if (info != null)
                {
                    var bitBoxType = info.Item1;

                    // Any failure while building one box is logged for that key, and the loop
                    // carries on with the next entry.
                    try
                    {
                        var propItem = kvp.Value.NamedSingle("PROP");

                        // PROP is mandatory; its absence is thrown here so the catch below logs it
                        // together with the box type.
                        if (propItem == null)
                        {
                            throw Exceptions.New<KeyNotFoundException>("Property item \"{0}\" is not found.", "PROP");
                        }

                        var uiProperty = new UIBoxProperty(propItem);

                        // Invisible boxes are still built in engineering mode; otherwise they are
                        // only logged and left out of the layout.
                        if (uiProperty.Invisible && !UserConfigs.ExecParams.EngMode)
                        {
                            AppData.DataLoadLog.DebugLine("{0}: {1} \"{2}\" is not visible.", ID, bitBoxType.Name, uiProperty.Name);
                            continue;
                        }

                        // The PROP item becomes the property, and every other item of the entry
                        // goes to the box constructor.
                        var bitBox = (BitBox)Activator.CreateInstance(bitBoxType, uiProperty, kvp.Value.Except(new[] { propItem }));

                        BitBoxLayout.AddBitBox(bitBox);
                    }
                    catch (Exceptions.FIFOedException ex)
                    {
                        // Logs the wrapped Exceptions collection rather than the wrapper itself.
                        AppData.DataLoadLog.ErrorLine(ex.Exceptions, "{0}: Failed to create {1}.", ID, bitBoxType.Name);
                    }
                    catch (Exception ex)
                    {
                        AppData.DataLoadLog.ErrorLine(ex, "{0}: Failed to create {1}.", ID, bitBoxType.Name);
                    }
                }
            }
        }

        private void createSingleBitBoxTabPage(Control root, BitBoxLayoutTab layoutTab)
        {
            root.SuspendLayout();
            root.Controls.Add(new BitBoxPage(layoutTab));
            root.ResumeLayout(performLayout: false);
            root.PerformLayout();
        }

        private void createMultiBitBoxTabPages(Control root, IEnumerable<BitBoxLayoutTab> layoutTabs, IEnumerable<TabPage> exTabPages)
        {
            root.SuspendLayout();

            m_TabControl = new TelneVo.Library.GUI.TabControl();
            m_TabControl.SuspendLayout();

            foreach (var layoutTab in layoutTabs)
            {
                // Tab pages start empty; their BitBoxPage is built only when the tab is selected,
                // so unseen tabs create no box controls.
                var tabPage = new BitBoxTabPage(layoutTab);
                tabPage.SuspendLayout();
                tabPage.AutoSize = true;
                tabPage.Dock = DockStyle.Fill;
                m_TabControl.TabPages.Add(tabPage);
                tabPage.ResumeLayout(performLayout: false);
                tabPage.PerformLayout();
            }

            if (exTabPages.NotEmpty())
            {
                m_TabControl.TabPages.AddRange(exTabPages.ToArray());
            }

            if (m_TabControl.TabPages.Count > 0)
            {
                // The first tab is shown without a Selected event, so its content is built here;
                // if it is an extra page, which happens only when there are no bit-box tabs, the
                // cast gives null and nothing is built.
                handleTabControlSelected(m_TabControl.TabPages[0] as BitBoxTabPage);
            }

            // Later tab switches build the remaining pages through this handler.
            m_TabControl.Selected += TabControl_Selected;
            AddSelectedSubPageChangedListener(m_TabControl);
            m_TabControl.Margin = Padding.Empty;
            m_TabControl.Padding = System.Drawing.Point.Empty;
            m_TabControl.AutoSize = true;
            m_TabControl.Dock = DockStyle.Fill;
            root.Controls.Add(m_TabControl);
            m_TabControl.ResumeLayout(performLayout: false);
            m_TabControl.PerformLayout();

            root.ResumeLayout(performLayout: false);
            root.PerformLayout();
        }

        /// <summary>
        /// Builds the content once; a tab page that already holds a BitBoxPage is left as it is.
        /// </summary>
        private void handleTabControlSelected(BitBoxTabPage tabPage)
        {
            if (tabPage == null)
            {
                return;
            }

            if (tabPage.Page == null)
            {
                tabPage.Page = new BitBoxPage(tabPage.LayoutTab);
            }
        }

        private void TabControl_Selected(object sender, TabControlEventArgs e)
        {
            // Only the Selected action builds content; other TabControlActions are ignored.
            if (e.Action != TabControlAction.Selected)
            {
                return;
            }

            handleTabControlSelected(e.TabPage as BitBoxTabPage);
        }

        /// <summary>
        /// Tab page that keeps its layout tab so the content page can be created on demand.
        /// </summary>
        private class BitBoxTabPage : TabPage
        {
            internal BitBoxLayoutTab LayoutTab { get; private set; }

            internal BitBoxPage Page
            {
                // The content is the first child control, and null until the page is first built.
                get { return this.Controls.Count > 0 ? (BitBoxPage)Controls[0] : null; }
                set
                {
                    this.SuspendLayout();
                    this.Controls.Clear();
                    this.Controls.Add(value);
                    this.ResumeLayout(performLayout: false);
                    this.PerformLayout();
                }
            }

            internal BitBoxTabPage(BitBoxLayoutTab layoutTab)
            {
                this.LayoutTab = layoutTab;

                this.SuspendLayout();
                this.Text = layoutTab.Name;
                this.BackColor = System.Drawing.Color.White;
                this.Margin = Padding.Empty;
                this.Padding = Padding.Empty;
                this.TabIndex = 0;
                // These defaults are replaced by AutoSize and Fill when createMultiBitBoxTabPages
                // adds the tab.
                this.AutoSize = false;
                this.Dock = DockStyle.None;
                this.ResumeLayout(performLayout: false);
                this.PerformLayout();
            }
        }
    }
}
