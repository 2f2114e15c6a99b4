/*
 * A WinForms control for choosing one command from a fixed list of SPMI command objects, editing
 * its command byte, Tx data and read length, and showing its Rx data and a PASS/FAIL result.
 * Choosing a command first resets every field. It then fills the fields from the command's
 * UserInput, RlenExpected and UserOutput, shows only the inputs its Args and RlenExpected call
 * for, and raises CommandComboBoxChanged. Pressing Execute clears the earlier output and raises
 * ExecuteButtonClick. Handlers of that event can read SelectedSPMICmd, CmdByteLength, RdLen,
 * GetCmdBuf and GetTxData, and report back through TextBoxRxDataText and ExecutionSucceeded. The
 * whole panel follows the connection state.
 */
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Extensions.CMODAdvUI {
    /// <summary>
    /// The general command dialog box. The user selects a command and its
    /// input here; the execution itself is requested through an event.
    /// </summary>
    internal class SPMIGeneralCmdBox : ExtUserControlBase {
        #region MyEvents
        /// <summary>
        /// Raised by ButtonExecute_Click only after the status, the result label and the Rx box
        /// have been cleared.
        /// </summary>
        public event EventHandler ExecuteButtonClick;
        /// <summary>
        /// Raised after the fields have been filled and shown for the new command, but before the
        /// read length Maximum is adjusted.
        /// </summary>
        public event EventHandler CommandComboBoxChanged;
        #endregion

        #region Private Constants
        /// <summary>
        /// Background colours for the Tx box, applied by TxDataInputError.
        /// </summary>
        private readonly Color TXDATA_NOERROR = Color.White;
        private readonly Color TXDATA_ERROR = Color.Pink;
        #endregion

        #region Private Properties
        /// <summary>
        /// Turned off on every selection change and back on only once a command is selected, so
        /// Execute can't fire with no command chosen.
        /// </summary>
        private bool ButtonExecuteEnabled {
            get { return m_ButtonExecute.Enabled; }
            set { m_ButtonExecute.Enabled = value; }
        }
        private bool ComboBoxCmdByteEnabled {
            get { return m_LabelCmdByte.Enabled; }
            // Enabled greys the label but hides the input, and the getter reads the label, so both
            // must always be set together.
            set { m_LabelCmdByte.Enabled = m_ComboBoxCmdByte.Visible = value; }
        }
        /// <summary>
        /// The getter reads the label, so it reports false whenever the spinner is hidden, even
        /// though RdLen still returns its value.
        /// </summary>
        private bool NumericUpDownRxLenEnabled {
            get { return m_LabelRxLen.Enabled; }
            set { m_LabelRxLen.Enabled = m_NumericUpDownRxLen.Visible = value; }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// GetTxData returns null while this is false, so a hidden field never yields data or an
        /// error mark.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool TextBoxTxDataEnabled {
            get { return m_LabelTxData.Enabled; }
            set { m_LabelTxData.Enabled = m_TextBoxTxData.Visible = value; }
        }
        /// <summary>
        /// This is the raw text; it is parsed only by GetTxData.
        /// </summary>
        [Browsable(false)]
        public string TextBoxTxDataText {
            get { return m_TextBoxTxData.Text; }
        }
        /// <summary>
        /// The box is read-only to the user, so this setter, the Execute clear and the selection
        /// handler are the ways its text changes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string TextBoxRxDataText {
            get { return m_TextBoxRxData.Text; }
            set { m_TextBoxRxData.Text = value; }
        }
        /// <summary>
        /// Set to true to mark the Tx data input as bad, or to false to clear the mark.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool TxDataInputError {
            // Write-only. GetTxData sets it on a parse failure, a new selection clears it, and
            // entering the box clears the same marks directly. The error icon is attached to the
            // label, not to the text box.
            set {
                if (value) {
                    m_TextBoxTxData.BackColor = TXDATA_ERROR;
                    m_ErrorProvider.SetError(m_LabelTxData, "Empty or not valid.");
                }
                else {
                    m_TextBoxTxData.BackColor = TXDATA_NOERROR;
                    m_ErrorProvider.SetError(m_LabelTxData, null);
                }
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ExecutionSucceeded {
            // The result label becomes visible here and is hidden again by the next Execute click.
            set {
                if (value) {
                    m_LabelResult.Text = "PASS";
                    m_LabelResult.ForeColor = BradaTec.MainText;
                    m_LabelResult.BackColor = BradaTec.GoOrOkStatus;
                }
                else {
                    m_LabelResult.Text = "FAIL";
                    m_LabelResult.ForeColor = BradaTec.Background;
                    m_LabelResult.BackColor = BradaTec.Error;
                }
                m_LabelResult.Visible = true;
            }
        }
        /// <summary>
        /// The as-cast gives null when nothing is selected.
        /// </summary>
        [Browsable(false)]
        public SPMIGeneralCommand SelectedSPMICmd {
            get { return m_ComboBoxCommand.SelectedItem as SPMIGeneralCommand; }
        }
        /// <summary>
        /// The default of 1 matches what the constructor assigns.
        /// </summary>
        [DefaultValue(1)]
        public int CmdByteLength {
            // Bits are rounded up to whole bytes, so 8 bits gives 1 and 12 bits gives 2.
            get { return m_ComboBoxCmdByte.BitLength.DivRoundUp(8); }
            // Bytes are turned into bits, so 2 sets BitLength to 16, which the getter turns back
            // into 2.
            set { m_ComboBoxCmdByte.BitLength = value * 8; }
        }
        [Browsable(false)]
        public int RdLen {
            // This is read even while the spinner is hidden, in which case it holds the command's
            // fixed length, kept between Minimum 1 and the current Maximum.
            get { return m_NumericUpDownRxLen.Value; }
        }
        #endregion
        /// <summary>
        /// The order here is the order in the combo box, and index 0 is selected at construction.
        /// </summary>
        private SPMIGeneralCommand[] SPMIGeneramCommands = {
            new SPMICmdExtendedRegisterWrite(),
            new SPMICmdMasterWrite(),
            new SPMICmdExtendedRegisterRead(),
            new SPMICmdExtendedRegisterWriteLong(),
            new SPMICmdExtendedRegisterReadLong(),
        };

        #region Constructor
        public SPMIGeneralCmdBox() {
            // Every control is created here, so this must come before any statement below that
            // touches a control.
            InitializeComponent();

            m_ComboBoxCmdByte.BitLength = 8; // Command Byte field is only 8 bits
            // The array's own instances are added, so SelectedSPMICmd returns one of the objects
            // in SPMIGeneramCommands.
            m_ComboBoxCommand.Items.AddRange(SPMIGeneramCommands);

            // Trigger the event handler SelectedIndexChanged by selecting
            // first index AFTER adding the items to the ComboBox
            m_ComboBoxCommand.SelectedIndex = 0;

            TxDataInputError = false; // Just clears the error for now
            // This sets BitLength back to 8, the same value assigned above.
            CmdByteLength = 1; // Default to 1 byte
        }
        #endregion

        #region Public GetCmd Methods
        /// <summary>
        /// Unlike GetTxData, this reads the selected number even while the command byte field is
        /// hidden, and it never returns null.
        /// </summary>
        public byte[] GetCmdBuf(bool isLittleEndian) {
            // The caller picks the byte order to match the target.
            return m_ComboBoxCmdByte.SelectedNumber.ToBytes(isLittleEndian);
        }

        public byte[] GetTxData(bool isLittleEndian) {
            // Null comes back both when the data field is hidden and when parsing fails; only a
            // parse failure marks the field in error.
            if (!TextBoxTxDataEnabled)
                return null;
            else {
                // Any exception from parsing is caught, so a bad entry turns into a null result
                // and an error mark rather than an exception for the caller.
                try {
                    return TextBoxTxDataText.SignedStringToShortestByteArray(isLittleEndian);
                }
                catch {
                    TxDataInputError = true;
                    return null;
                }
            }
        }
        #endregion

        #region Override Methods
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            m_ComboBoxCommand.SetPrivateMonospaceFont(1f);
        }

        /// <summary>
        /// The whole panel accepts input only while the connection is up.
        /// </summary>
        protected override void HandleCmodCommConnected() {
            // The base handling runs before the panel is re-enabled.
            base.HandleCmodCommConnected();

            // Enable controls
            m_TableLayoutPanelRoot.Enabled = true;
        }

        /// <summary>
        /// Disabling the root panel also disables every child control, including Execute.
        /// </summary>
        protected override void HandleCmodCommDisconnected() {
            base.HandleCmodCommDisconnected();

            // Disable controls
            m_TableLayoutPanelRoot.Enabled = false;
        }
        #endregion

        #region Bubbled Handler Methods
        /// <summary>
        /// The status, the result and the Rx data are cleared before the event is raised, so output
        /// from an earlier run is never left showing.
        /// </summary>
        private void ButtonExecute_Click(object sender, EventArgs e) {
            // Clear error first
            ClearServerStatusMessage();

            // Clear the "pass/fail" label
            m_LabelResult.Visible = false;

            // Clear Rx Data textbox before sending command
            m_TextBoxRxData.Text = string.Empty;

            // Handlers run with the output already cleared, so a failed or empty run leaves
            // nothing from the previous one showing.
            ThreadTool.SafeInvoke(ExecuteButtonClick, this);
        }

        private void ComboBoxCmdByte_Enter(object sender, EventArgs e) {
            m_ErrorProvider.SetError(m_LabelCmdByte, null);
        }

        /// <summary>
        /// Entering the field drops the error marker so the user can correct the input; White
        /// matches TXDATA_NOERROR.
        /// </summary>
        private void TextBoxTxData_Enter(object sender, EventArgs e) {
            m_TextBoxTxData.BackColor = Color.White;
            m_ErrorProvider.SetError(m_LabelTxData, null);
        }

        private void TextBoxTxData_KeyDown(object sender, KeyEventArgs e) {
            // Pressing Return or Tab KeyCode inside a textbox would finish the editing
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Tab)) {
                e.Handled = true;
                e.SuppressKeyPress = true; // Otherwise it will trigger the textbox editing finished  
                // Moving focus away ends editing the same way leaving the box does.
                ControlExtension.MoveFocusToParent(sender as TextBox);
            }
        }

        /// <summary>
        /// Every field is reset before anything is shown, so inputs from the previous command never
        /// stay visible when the new command does not list them.
        /// </summary>
        private void ComboBoxCommand_SelectedIndexChanged(object sender, EventArgs e) {
            // Clear all error
            TxDataInputError = false;
            
            // Disable everything
            ButtonExecuteEnabled = false;
            // Hiding all three inputs here means any input the new command does not list stays
            // hidden.
            ComboBoxCmdByteEnabled = false;
            TextBoxTxDataEnabled = false;
            NumericUpDownRxLenEnabled = false;

            // With no command selected, every input stays hidden, Execute stays disabled and
            // CommandComboBoxChanged is not raised.
            if (!(m_ComboBoxCommand.SelectedItem is SPMIGeneralCommand curSPMICommand))
                return;

            // Display command information
            m_TextBoxTxData.Text = curSPMICommand.UserInput;
            // A negative RlenExpected marks a read length the user may change, and its magnitude
            // is the default, so -4 shows 4 and enables the spinner below.
            m_NumericUpDownRxLen.Value = Math.Abs(curSPMICommand.RlenExpected);
            // The Rx box starts with the command's UserOutput, and the next Execute click clears
            // it.
            m_TextBoxRxData.Text = curSPMICommand.UserOutput;

            // Then enable things only when needed
            ButtonExecuteEnabled = true;
            // Each field is shown only when the command's Args lists it.
            ComboBoxCmdByteEnabled = curSPMICommand.Args.Contains("cmd");
            // Before this line ran, the Tx box was already filled from UserInput, whether or not
            // the field ends up shown.
            TextBoxTxDataEnabled = curSPMICommand.Args.Contains("data");
            // The spinner is shown only for a negative RlenExpected; a zero or positive one fixes
            // the read length at that value.
            NumericUpDownRxLenEnabled = (curSPMICommand.RlenExpected < 0);

            // Handlers that read RdLen see the magnitude of RlenExpected assigned above.
            ThreadTool.SafeInvoke(CommandComboBoxChanged, this);

            // Only these two names change Maximum, so any other command keeps whatever maximum was
            // set last, which is 16 from the designer until one of them is chosen.
            switch (curSPMICommand.Name) {
                case "SPMIExtendedRegisterRead":
                    // Maximum changes only after Value was assigned above, so that assignment ran
                    // under the previous command's limit.
                    m_NumericUpDownRxLen.Maximum = 16;
                    break;
                case "SPMIExtendedRegisterReadLong":
                    m_NumericUpDownRxLen.Maximum = 8;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Dispose
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // The components container is filled in InitializeComponent. It holds the table layout
            // panels and the error provider created with it, so disposing it releases them.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Created first in InitializeComponent and handed to the panels and the error provider;
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanel16;
        private TelneVo.Library.GUI.ComboBox m_ComboBoxCommand;
        private LookAndFeel.ADIButton m_ButtonExecute;
        private System.Windows.Forms.Label m_LabelResult;
        private TelneVo.Library.GUI.TableLayoutPanel tableLayoutPanel17;
        private System.Windows.Forms.Label m_LabelCmdByte;
        private System.Windows.Forms.Label m_LabelRxLen;
        private System.Windows.Forms.Label m_LabelRxData;
        private System.Windows.Forms.Label m_LabelTxData;
        private TelneVo.Library.GUI.IntegerUpDown m_NumericUpDownRxLen;
        private System.Windows.Forms.TextBox m_TextBoxRxData;
        private TelneVo.Library.GUI.ByteComboBox m_ComboBoxCmdByte;
        private System.Windows.Forms.TextBox m_TextBoxTxData;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;

        /// <summary> 
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(components);
            tableLayoutPanel17 = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_LabelCmdByte = new System.Windows.Forms.Label();
            m_ComboBoxCmdByte = new TelneVo.Library.GUI.ByteComboBox();
            m_LabelTxData = new System.Windows.Forms.Label();
            m_TextBoxTxData = new System.Windows.Forms.TextBox();
            m_LabelRxLen = new System.Windows.Forms.Label();
            m_NumericUpDownRxLen = new TelneVo.Library.GUI.IntegerUpDown();
            m_LabelRxData = new System.Windows.Forms.Label();
            m_TextBoxRxData = new System.Windows.Forms.TextBox();
            tableLayoutPanel16 = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_ComboBoxCommand = new TelneVo.Library.GUI.ComboBox();
            m_ButtonExecute = new LookAndFeel.ADIButton();
            m_LabelResult = new System.Windows.Forms.Label();
            m_ErrorProvider = new System.Windows.Forms.ErrorProvider(components);
            m_TableLayoutPanelRoot.SuspendLayout();
            tableLayoutPanel17.SuspendLayout();
            tableLayoutPanel16.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_ErrorProvider)).BeginInit();
            SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            m_TableLayoutPanelRoot.AutoSize = true;
            m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanelRoot.ColumnCount = 1;
            m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.Controls.Add(tableLayoutPanel17, 0, 1);
            m_TableLayoutPanelRoot.Controls.Add(tableLayoutPanel16, 0, 0);
            m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            m_TableLayoutPanelRoot.RowCount = 3;
            m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle());
            m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.Size = new System.Drawing.Size(600, 120);
            m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // tableLayoutPanel17
            // 
            tableLayoutPanel17.AutoSize = true;
            tableLayoutPanel17.BackColor = System.Drawing.Color.White;
            tableLayoutPanel17.ColumnCount = 7;
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            tableLayoutPanel17.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 80F));
            tableLayoutPanel17.Controls.Add(m_LabelCmdByte, 0, 0);
            tableLayoutPanel17.Controls.Add(m_ComboBoxCmdByte, 2, 0);
            tableLayoutPanel17.Controls.Add(m_LabelTxData, 4, 0);
            tableLayoutPanel17.Controls.Add(m_TextBoxTxData, 6, 0);
            tableLayoutPanel17.Controls.Add(m_LabelRxLen, 0, 1);
            tableLayoutPanel17.Controls.Add(m_NumericUpDownRxLen, 2, 1);
            tableLayoutPanel17.Controls.Add(m_LabelRxData, 4, 1);
            tableLayoutPanel17.Controls.Add(m_TextBoxRxData, 6, 1);
            tableLayoutPanel17.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel17.Location = new System.Drawing.Point(3, 38);
            tableLayoutPanel17.Name = "tableLayoutPanel17";
            tableLayoutPanel17.RowCount = 3;
            tableLayoutPanel17.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            tableLayoutPanel17.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            tableLayoutPanel17.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel17.Size = new System.Drawing.Size(594, 58);
            tableLayoutPanel17.TabIndex = 3;
            // 
            // m_LabelCmdByte
            // 
            m_LabelCmdByte.AutoSize = true;
            m_LabelCmdByte.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelCmdByte.Location = new System.Drawing.Point(3, 0);
            m_LabelCmdByte.Name = "m_LabelCmdByte";
            m_LabelCmdByte.Size = new System.Drawing.Size(66, 29);
            m_LabelCmdByte.TabIndex = 0;
            m_LabelCmdByte.Text = "Command";
            m_LabelCmdByte.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_ComboBoxCmdByte
            // 
            m_ComboBoxCmdByte.BackColor = System.Drawing.SystemColors.Window;
            m_ComboBoxCmdByte.Dock = System.Windows.Forms.DockStyle.Fill;
            m_ComboBoxCmdByte.FormattingEnabled = true;
            m_ComboBoxCmdByte.Location = new System.Drawing.Point(83, 3);
            m_ComboBoxCmdByte.Name = "m_ComboBoxCmdByte";
            m_ComboBoxCmdByte.SelectedNumber = 255;
            m_ComboBoxCmdByte.Size = new System.Drawing.Size(80, 23);
            m_ComboBoxCmdByte.TabIndex = 0;
            m_ComboBoxCmdByte.TabStop = false;
            m_ComboBoxCmdByte.Text = "0xFF";
            m_ComboBoxCmdByte.Enter += new System.EventHandler(ComboBoxCmdByte_Enter);
            // 
            // m_LabelTxData
            // 
            m_LabelTxData.AutoSize = true;
            m_LabelTxData.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelTxData.Location = new System.Drawing.Point(185, 0);
            m_LabelTxData.Name = "m_LabelTxData";
            m_LabelTxData.Size = new System.Drawing.Size(50, 29);
            m_LabelTxData.TabIndex = 0;
            m_LabelTxData.Text = "Tx Data";
            m_LabelTxData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_TextBoxTxData
            // 
            m_TextBoxTxData.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TextBoxTxData.Location = new System.Drawing.Point(249, 4);
            m_TextBoxTxData.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            m_TextBoxTxData.Name = "m_TextBoxTxData";
            m_TextBoxTxData.Size = new System.Drawing.Size(342, 21);
            m_TextBoxTxData.TabIndex = 5;
            m_TextBoxTxData.Enter += new System.EventHandler(TextBoxTxData_Enter);
            m_TextBoxTxData.KeyDown += new System.Windows.Forms.KeyEventHandler(TextBoxTxData_KeyDown);
            // 
            // m_LabelRxLen
            // 
            m_LabelRxLen.AutoSize = true;
            m_LabelRxLen.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelRxLen.Location = new System.Drawing.Point(3, 29);
            m_LabelRxLen.Name = "m_LabelRxLen";
            m_LabelRxLen.Size = new System.Drawing.Size(66, 29);
            m_LabelRxLen.TabIndex = 0;
            m_LabelRxLen.Text = "Rx Length";
            m_LabelRxLen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_NumericUpDownRxLen
            // 
            m_NumericUpDownRxLen.Dock = System.Windows.Forms.DockStyle.Fill;
            m_NumericUpDownRxLen.Font = new System.Drawing.Font("Arial", 8F);
            m_NumericUpDownRxLen.Increment = 1;
            m_NumericUpDownRxLen.Location = new System.Drawing.Point(83, 32);
            m_NumericUpDownRxLen.Maximum = 16;
            m_NumericUpDownRxLen.Minimum = 1;
            m_NumericUpDownRxLen.Name = "m_NumericUpDownRxLen";
            m_NumericUpDownRxLen.Size = new System.Drawing.Size(80, 23);
            m_NumericUpDownRxLen.TabIndex = 1;
            m_NumericUpDownRxLen.TabStop = false;
            m_NumericUpDownRxLen.Thousands = false;
            m_NumericUpDownRxLen.Value = 1;
            // 
            // m_LabelRxData
            // 
            m_LabelRxData.AutoSize = true;
            m_LabelRxData.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelRxData.Location = new System.Drawing.Point(185, 29);
            m_LabelRxData.Name = "m_LabelRxData";
            m_LabelRxData.Size = new System.Drawing.Size(50, 29);
            m_LabelRxData.TabIndex = 0;
            m_LabelRxData.Text = "Rx Data";
            m_LabelRxData.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_TextBoxRxData
            // 
            m_TextBoxRxData.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TextBoxRxData.Location = new System.Drawing.Point(249, 33);
            m_TextBoxRxData.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            m_TextBoxRxData.Name = "m_TextBoxRxData";
            m_TextBoxRxData.ReadOnly = true;
            m_TextBoxRxData.Size = new System.Drawing.Size(342, 21);
            m_TextBoxRxData.TabIndex = 0;
            m_TextBoxRxData.TabStop = false;
            // 
            // tableLayoutPanel16
            // 
            tableLayoutPanel16.AutoSize = true;
            tableLayoutPanel16.BackColor = System.Drawing.Color.White;
            tableLayoutPanel16.ColumnCount = 3;
            tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
            tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            tableLayoutPanel16.Controls.Add(m_ComboBoxCommand, 0, 0);
            tableLayoutPanel16.Controls.Add(m_ButtonExecute, 1, 0);
            tableLayoutPanel16.Controls.Add(m_LabelResult, 2, 0);
            tableLayoutPanel16.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel16.Location = new System.Drawing.Point(3, 3);
            tableLayoutPanel16.Name = "tableLayoutPanel16";
            tableLayoutPanel16.RowCount = 1;
            tableLayoutPanel16.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel16.Size = new System.Drawing.Size(594, 29);
            tableLayoutPanel16.TabIndex = 2;
            // 
            // m_ComboBoxCommand
            // 
            m_ComboBoxCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            m_ComboBoxCommand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_ComboBoxCommand.FormattingEnabled = true;
            m_ComboBoxCommand.Location = new System.Drawing.Point(3, 3);
            m_ComboBoxCommand.Name = "m_ComboBoxCommand";
            m_ComboBoxCommand.Size = new System.Drawing.Size(432, 23);
            m_ComboBoxCommand.TabIndex = 1;
            m_ComboBoxCommand.SelectedIndexChanged += new System.EventHandler(ComboBoxCommand_SelectedIndexChanged);
            // 
            // m_ButtonExecute
            // 
            m_ButtonExecute.Dock = System.Windows.Forms.DockStyle.Fill;
            m_ButtonExecute.Location = new System.Drawing.Point(441, 3);
            m_ButtonExecute.Name = "m_ButtonExecute";
            m_ButtonExecute.Size = new System.Drawing.Size(90, 23);
            m_ButtonExecute.TabIndex = 0;
            m_ButtonExecute.Text = "Execute";
            m_ButtonExecute.UseVisualStyleBackColor = true;
            m_ButtonExecute.Click += new System.EventHandler(ButtonExecute_Click);
            // 
            // m_LabelResult
            // 
            m_LabelResult.AutoSize = true;
            m_LabelResult.BackColor = System.Drawing.Color.DeepPink;
            m_LabelResult.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelResult.Location = new System.Drawing.Point(537, 0);
            m_LabelResult.Name = "m_LabelResult";
            m_LabelResult.Size = new System.Drawing.Size(54, 29);
            m_LabelResult.TabIndex = 0;
            m_LabelResult.Text = "PASS";
            m_LabelResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            m_LabelResult.Visible = false;
            // 
            // m_ErrorProvider
            // 
            m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
            m_ErrorProvider.ContainerControl = this;
            // 
            // SPMIGeneralCmdBox
            // 
            Controls.Add(m_TableLayoutPanelRoot);
            Margin = new System.Windows.Forms.Padding(0);
            Name = "SPMIGeneralCmdBox";
            Size = new System.Drawing.Size(600, 120);
            m_TableLayoutPanelRoot.ResumeLayout(false);
            m_TableLayoutPanelRoot.PerformLayout();
            tableLayoutPanel17.ResumeLayout(false);
            tableLayoutPanel17.PerformLayout();
            tableLayoutPanel16.ResumeLayout(false);
            tableLayoutPanel16.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(m_ErrorProvider)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
