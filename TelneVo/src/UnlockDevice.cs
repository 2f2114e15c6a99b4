/*
 * Two tool dialogs that report on the running program. PEKindForm gathers the assemblies in the
 * AppDomain plus those reached from the entry assembly, and lists each loaded module's version, PE
 * kind and target machine in GAC, non-GAC and Missing groups, which can be copied to the clipboard
 * as text. CPPCodeForm turns the registers of every slave in AppData.ProgramData.Device into C
 * #define lines for registers and their bit fields. Its text is rebuilt from scratch on Load and
 * whenever the case combo box or the protected checkbox changes. The chosen case conversion is
 * kept in CharCaseConversionFunc, which GenerateCodeText reads through ConvertCharCase.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LookAndFeel;

using TelneVo.Library.GUI;
using TelneVo.Resources;
using TelneVo.Setup;
using TelneVo.Library;
using TelneVo.Data;

namespace TelneVo
{
    /// <summary>
    /// Dialog that fills its list once in Load and then only sorts, closes or exports what is
    /// already shown.
    /// </summary>
    public class PEKindForm : TelneVoFormBase
    {
        private System.ComponentModel.IContainer components = null;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanel1;
        private ADIButton buttonClose;
        private ListView m_ListView;
        private ColumnHeader columnHeaderModule;
        private ColumnHeader columnHeaderNature;
        private ColumnHeader columnHeaderPlat;
        private ColumnHeader columnHeaderVersion;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanel2;
        private ADIButton buttonCopyToClipboard;

        /// <summary>
        /// Keyed by assembly short name. Load seeds it from the AppDomain and then hands it to
        /// LoadDependentAssemblies; the module rows are built from its values.
        /// </summary>
        private Dictionary<string, System.Reflection.Assembly> m_DependentAssemblies
            = new Dictionary<string, System.Reflection.Assembly>();
        /// <summary>
        /// Filled only through the ref argument in Load, and shown afterwards as the Missing group.
        /// </summary>
        private List<System.Reflection.AssemblyName> m_MissingAssemblyNames
            = new List<System.Reflection.AssemblyName>();

        /// <summary>
        /// The list is empty until the Load event, which InitializeComponent wires up.
        /// </summary>
        public PEKindForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Seeds the map with every assembly in the AppDomain, keyed by short name. Short names
        /// must be unique here, because ToDictionary throws on a duplicate key.
        /// </summary>
        private void PEKindForm_Load(object sender, EventArgs e)
        {
            // Populate the CLR assemblies
            m_DependentAssemblies.Add
            (
                AppDomain.CurrentDomain.GetAssemblies().ToDictionary
                (
                    _assembly => _assembly.ShortName()
                )
            );

            // load the dependent assemblies of the entry assembly
            System.Reflection.Assembly.GetEntryAssembly().LoadDependentAssemblies
            (
                ref m_DependentAssemblies,
                ref m_MissingAssemblyNames
            );

            // Update the listview
            m_ListView.BeginUpdate();
            // The group keys added here are the ones looked up when each row is assigned, so the
            // groups must exist before any item is placed.
            m_ListView.Groups.Add("GAC", "Global Assembly Cache");
            m_ListView.Groups.Add("NONGAC", "Non Global Assembly Cache");

            // Distinct keeps a module reachable through more than one entry to one row. Each
            // loaded module gets its own row, labelled with its assembly's short name.
            foreach (var module in m_DependentAssemblies.Values.SelectMany(_asm => _asm.GetLoadedModules()).Distinct())
            {
                var assembly = module.Assembly;

                var item = m_ListView.Items.Add(assembly.ShortName());

                // GetPEKind fills both out values. PortableExecutableKinds is a flags enum, so a
                // combination prints as several names, such as "ILOnly, Required32Bit"; the
                // machine prints as a name such as I386 or AMD64.
                System.Reflection.PortableExecutableKinds peKind;
                System.Reflection.ImageFileMachine machineKind;

                module.GetPEKind(out peKind, out machineKind);

                // Sub-items follow the column order set in InitializeComponent: Version, Code
                // Nature, Target Platform.
                item.SubItems.Add(assembly.GetVersion().ToString());
                item.SubItems.Add(peKind.ToString());
                item.SubItems.Add(machineKind.ToString());

                item.Group = assembly.GlobalAssemblyCache ? m_ListView.Groups["GAC"] : m_ListView.Groups["NONGAC"];
            }

            // The Missing group is created only when needed, so the copied text has no empty
            // Missing section.
            if (m_MissingAssemblyNames.Count > 0)
            {
                m_ListView.Groups.Add("MISSING", "Missing");
                foreach (var assemblyName in m_MissingAssemblyNames)
                {
                    var item = m_ListView.Items.Add(assemblyName.ShortName());
                    // Missing rows carry only name and version; their other columns stay empty.
                    item.SubItems.Add(assemblyName.Version.ToString());
                    item.Group = m_ListView.Groups["MISSING"];
                }
            }

            // BeginUpdate and EndUpdate bracket all row and group changes, so the list redraws
            // once, after the sort.
            m_ListView.AutoResizeColumns();
            m_ListView.Sort(0);
            m_ListView.EndUpdate();
        }

        /// <summary>
        /// Passes the clicked column's index, from 0 for Module to 3 for Target Platform, to the
        /// same Sort call Load uses with index 0.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            m_ListView.Sort(e.Column);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonCopyToClipboard_Click(object sender, EventArgs e)
        {
            var builder = new StringBuilder();
            // Groups come out in the order they were added: GAC, NONGAC, then Missing. Each header
            // uses the group key, not its header text.
            foreach (ListViewGroup group in m_ListView.Groups)
            {
                // A group with no rows still writes its header and a blank line.
                builder.Append(group.Name + ":");
                builder.Append(Environment.NewLine);
                foreach (ListViewItem item in group.Items)
                {
                    // Sub-item texts are joined in column order. A missing-assembly row
                    // contributes only its name and version.
                    builder.Append(item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(_subItem => _subItem.Text).JoinWithComma());
                    builder.Append(Environment.NewLine);
                }
                builder.Append(Environment.NewLine);
            }
            // The text is never empty, because the GAC and NONGAC headers are always written.
            // Clipboard.SetText rejects an empty string.
            Clipboard.SetText(builder.ToString());

            // Every row is put into a group, so this count matches the rows copied.
            InfoMsgBox.Show(this, m_ListView.Items.Count + " items are copied to clipbard.", Text, TelneVoFontType.WelrevexDefault);
        }

        #region Windows Designer

        /// <summary>
        /// components owns the table layout panels that were created with it. Disposing it releases
        /// them before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list view fills the top row of the outer table. The inner table's first column takes
        /// the spare width, so Copy to Clipboard and Close sit at the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_ListView = new System.Windows.Forms.ListView();
            this.columnHeaderModule = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderNature = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPlat = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel2 = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.buttonClose = new LookAndFeel.ADIButton();
            this.buttonCopyToClipboard = new LookAndFeel.ADIButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_ListView, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(624, 446);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // m_ListView
            // 
            this.m_ListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderModule,
            this.columnHeaderVersion,
            this.columnHeaderNature,
            this.columnHeaderPlat});
            this.m_ListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListView.FullRowSelect = true;
            this.m_ListView.GridLines = true;
            this.m_ListView.Location = new System.Drawing.Point(3, 3);
            this.m_ListView.Name = "m_ListView";
            this.m_ListView.Size = new System.Drawing.Size(618, 403);
            this.m_ListView.TabIndex = 0;
            this.m_ListView.TabStop = false;
            this.m_ListView.UseCompatibleStateImageBehavior = false;
            this.m_ListView.View = System.Windows.Forms.View.Details;
            this.m_ListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
            // 
            // columnHeaderModule
            // 
            this.columnHeaderModule.Text = "Module";
            // 
            // columnHeaderVersion
            // 
            this.columnHeaderVersion.Text = "Version";
            // 
            // columnHeaderNature
            // 
            this.columnHeaderNature.Text = "Code Nature";
            // 
            // columnHeaderPlat
            // 
            this.columnHeaderPlat.Text = "Target Platform";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.buttonClose, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonCopyToClipboard, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 412);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(618, 31);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // buttonClose
            // 
            this.buttonClose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonClose.Font = new System.Drawing.Font("Arial", 9F);
            this.buttonClose.Location = new System.Drawing.Point(540, 3);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 25);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // buttonCopyToClipboard
            // 
            this.buttonCopyToClipboard.AutoSize = true;
            this.buttonCopyToClipboard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCopyToClipboard.Location = new System.Drawing.Point(419, 3);
            this.buttonCopyToClipboard.Name = "buttonCopyToClipboard";
            this.buttonCopyToClipboard.Size = new System.Drawing.Size(115, 25);
            this.buttonCopyToClipboard.TabIndex = 0;
            this.buttonCopyToClipboard.Text = "Copy to Clipboard";
            this.buttonCopyToClipboard.UseVisualStyleBackColor = true;
            this.buttonCopyToClipboard.Click += new System.EventHandler(this.buttonCopyToClipboard_Click);
            // 
            // PEKindForm
            // 
            this.ClientSize = new System.Drawing.Size(624, 446);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "PEKindForm";
            this.ShowInTaskbar = false;
            this.Text = "PE Kind";
            this.Load += new System.EventHandler(this.PEKindForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }

    /// <summary>
    /// Dialog that shows the generated register defines in a read-only monospace text box.
    /// </summary>
    public class CPPCodeForm : TelneVoFormBase
    {
        private System.ComponentModel.IContainer components = null;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanel;
        private TextBox textBoxCode;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanelCtrl;
        private ADIButton buttonClose;
        /// <summary>
        /// Null means names are emitted unchanged.
        /// </summary>
        private Func<string, string> CharCaseConversionFunc;
        private ADICheckBox checkBoxIncProtected;
        private System.Windows.Forms.ComboBox comboBoxCaseCtrl;

        public CPPCodeForm()
        {
            InitializeComponent();

            textBoxCode.SetPrivateMonospaceFont(1f);
        }

        /// <summary>
        /// Applied both to a register name and to the combined "REG_BIT" name, so the chosen case
        /// covers both parts of a bit define.
        /// </summary>
        private string ConvertCharCase(string str)
        {
            return (CharCaseConversionFunc == null) ? str : CharCaseConversionFunc(str);
        }

        /// <summary>
        /// When protected registers are included, all are kept; otherwise only those that pass
        /// Public().
        /// </summary>
        private IEnumerable<ProgramData.Register> FilterOutInvisibleRegisters(IEnumerable<ProgramData.Register> regs)
        {
            return checkBoxIncProtected.Checked ? regs : regs.Public();
        }

        /// <summary>
        /// The alignment width is measured over all registers, protected ones included, so toggling
        /// the checkbox never shifts the value column. For register "CTRL" with longest bit "EN",
        /// the width is 4 + 2 + 2 = 8. The bit define "CTRL_EN" (7) then still gets at least one
        /// space. A register without bits counts with its name alone.
        /// </summary>
        private string GenerateCodeText()
        {
            // the max length of register and bit names for alignment
            var maxRegBitNameLength = AppData.ProgramData.Device.Slaves.Registers().Max
            (
                _reg => _reg.Name.Length + _reg.Bits.Select(_bit => _bit.Name.Length).DefaultIfEmpty().Max()
            ) + 2;

            // every slave
            var builder = new StringBuilder();
            // Slaves are visited in device order, and within each slave its blocks are visited in
            // the order Blocks() returns them.
            foreach (var slave in AppData.ProgramData.Device.Slaves)
            {
                // Slaves with no visible registers are dropped before any block heading is
                // written.
                if (FilterOutInvisibleRegisters(slave.Registers).Count() < 1) continue;

                // every register block
                foreach (var block in slave.Registers.Blocks())
                {
                    // every register
                    var regs = FilterOutInvisibleRegisters(slave.Registers.BlockMember(block));
                    // A block with no visible registers gets no heading comment.
                    if (regs.Count() < 1) continue;

                    builder.AppendLine("/* " + slave.Name + "/" + block + " registers */");

                    foreach (var reg in regs)
                    {
                        string nameOfReg = ConvertCharCase(reg.Name);

                        // Every register name is at least 2 characters shorter than the width, so
                        // at least two spaces always follow it. With a width of 8, "CTRL" gets
                        // four.
                        builder.Append("#define " + nameOfReg.PadRight(maxRegBitNameLength));
                        builder.Append(reg.GetAddressHexString());
                        builder.AppendLine();

                        // A register with no bits gets only its own define line.
                        if (reg.Bits.NullOrEmpty()) continue;
                        // A single field spanning the whole register adds nothing beyond the
                        // register define, so it is skipped.
                        if (reg.Bits.Count() == 1 && reg.Bits.First().BitLength == reg.BitLength) continue;

                        // The digit count of the register width pads the bit indices so they line
                        // up. For a 16-bit register this is 2, so index 3 prints as " 3".
                        var max = reg.BitLength.ToString().Length;

                        foreach (var bit in reg.Bits)
                        {
                            string nameOfBit = ConvertCharCase(reg.Name + "_" + bit.Name);

                            builder.Append("#define " + nameOfBit.PadRight(maxRegBitNameLength));
                            // Multi-bit fields print high index first. A 4-bit field at bit 0 of a
                            // 16-bit register gives "BITS( 3, 0)". Bit 5 gives "BIT ( 5)"; the
                            // space keeps the parenthesis under the one in "BITS(".
                            if (bit.BitLength > 1)
                            {
                                builder.Append("BITS(");
                                builder.Append(bit.EndBitIndex().ToString().PadLeft(max));
                                builder.Append(",");
                                builder.Append(bit.StartBitIndex().ToString().PadLeft(max));
                                builder.Append(")");
                            }
                            else
                            {
                                builder.Append("BIT (");
                                builder.Append(bit.StartBitIndex().ToString().PadLeft(max));
                                builder.Append(")");
                            }
                            builder.AppendLine();
                        }
                    }
                    // A blank line ends each block that produced output and separates it from the
                    // next heading.
                    builder.AppendLine();
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Rebuilds the whole text each time. Load and both option handlers all call it, so no
        /// partial update is ever made.
        /// </summary>
        private void GenerateCode()
        {
            textBoxCode.Clear();
            textBoxCode.Text = GenerateCodeText();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Option setup must come before the first GenerateCode, because both options feed the
        /// generated text.
        /// </summary>
        private void ProgramDataLoadResultForm_Load(object sender, EventArgs e)
        {
            // prepare the case conversion
            comboBoxCaseCtrl.Items.AddRange(new object[] { "No case conversion", "Upper case conversion", "Lower case conversion" });
            // The default index is set before the handler is attached, so it does not trigger a
            // regeneration. The conversion stays null.
            comboBoxCaseCtrl.SelectedIndex = 0;
            comboBoxCaseCtrl.SelectedIndexChanged += (_sender, _e) =>
            {
                // Index 0 ("No case conversion") falls to default, which clears the conversion
                // again. Every selection then regenerates the code.
                switch (comboBoxCaseCtrl.SelectedIndex)
                {
                    case 1:
                        {
                            // Invariant culture keeps the generated names the same whatever the
                            // user's locale.
                            CharCaseConversionFunc = (str) => str.ToUpperInvariant();
                            break;
                        }
                    case 2:
                        {
                            CharCaseConversionFunc = (str) => str.ToLowerInvariant();
                            break;
                        }
                    default: CharCaseConversionFunc = null; break;
                }
                GenerateCode();
            };

            // prepare the include protected checkbox
            checkBoxIncProtected.AutoCheck = true;
            // The initial state is set before subscribing, so the code is generated once, at the
            // end of Load.
            checkBoxIncProtected.Checked = false;
            // Each toggle regenerates the text. Only the set of listed registers changes, not the
            // alignment.
            checkBoxIncProtected.CheckedChanged += (_sender, _e) => GenerateCode();

            // generate code
            GenerateCode();
        }

        #region Windows Form Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The combo box has a fixed 150-pixel column and the checkbox an automatic one. The
        /// percent-sized third column pushes Close to the right edge, and Load is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CPPCodeForm));
            this.tableLayoutPanel = new TelneVo.Library.GUI.TableLayoutPanel();
            this.textBoxCode = new System.Windows.Forms.TextBox();
            this.tableLayoutPanelCtrl = new TelneVo.Library.GUI.TableLayoutPanel();
            this.comboBoxCaseCtrl = new System.Windows.Forms.ComboBox();
            this.checkBoxIncProtected = new LookAndFeel.ADICheckBox();
            this.buttonClose = new LookAndFeel.ADIButton();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutPanelCtrl.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.textBoxCode, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanelCtrl, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(624, 442);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // textBoxCode
            // 
            this.textBoxCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCode.Location = new System.Drawing.Point(3, 3);
            this.textBoxCode.Multiline = true;
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.ReadOnly = true;
            this.textBoxCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxCode.Size = new System.Drawing.Size(618, 395);
            this.textBoxCode.TabIndex = 0;
            this.textBoxCode.TabStop = false;
            // 
            // tableLayoutPanelCtrl
            // 
            this.tableLayoutPanelCtrl.AutoSize = true;
            this.tableLayoutPanelCtrl.ColumnCount = 4;
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCtrl.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelCtrl.Controls.Add(this.comboBoxCaseCtrl, 0, 0);
            this.tableLayoutPanelCtrl.Controls.Add(this.checkBoxIncProtected, 1, 0);
            this.tableLayoutPanelCtrl.Controls.Add(this.buttonClose, 3, 0);
            this.tableLayoutPanelCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelCtrl.Location = new System.Drawing.Point(3, 404);
            this.tableLayoutPanelCtrl.Name = "tableLayoutPanelCtrl";
            this.tableLayoutPanelCtrl.RowCount = 1;
            this.tableLayoutPanelCtrl.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelCtrl.Size = new System.Drawing.Size(618, 35);
            this.tableLayoutPanelCtrl.TabIndex = 1;
            // 
            // comboBoxCaseCtrl
            // 
            this.comboBoxCaseCtrl.BackColor = System.Drawing.Color.White;
            this.comboBoxCaseCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.comboBoxCaseCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCaseCtrl.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxCaseCtrl.FormattingEnabled = true;
            this.comboBoxCaseCtrl.Location = new System.Drawing.Point(3, 11);
            this.comboBoxCaseCtrl.Name = "comboBoxCaseCtrl";
            this.comboBoxCaseCtrl.Size = new System.Drawing.Size(144, 21);
            this.comboBoxCaseCtrl.TabIndex = 0;
            this.comboBoxCaseCtrl.TabStop = false;
            // 
            // checkBoxIncProtected
            // 
            this.checkBoxIncProtected.AutoSize = true;
            this.checkBoxIncProtected.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.checkBoxIncProtected.Font = new System.Drawing.Font("Barlow Medium", 9F);
            this.checkBoxIncProtected.Location = new System.Drawing.Point(153, 15);
            this.checkBoxIncProtected.Name = "checkBoxIncProtected";
            this.checkBoxIncProtected.Size = new System.Drawing.Size(109, 17);
            this.checkBoxIncProtected.TabIndex = 0;
            this.checkBoxIncProtected.TabStop = false;
            this.checkBoxIncProtected.Text = "Include protected";
            this.checkBoxIncProtected.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonClose.Font = new System.Drawing.Font("Barlow Medium", 9F);
            this.buttonClose.Location = new System.Drawing.Point(540, 6);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // CPPCodeForm
            // 
            this.ClientSize = new System.Drawing.Size(624, 442);
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "CPPCodeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "C Preprocessor Code";
            this.Load += new System.EventHandler(this.ProgramDataLoadResultForm_Load);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.tableLayoutPanelCtrl.ResumeLayout(false);
            this.tableLayoutPanelCtrl.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
