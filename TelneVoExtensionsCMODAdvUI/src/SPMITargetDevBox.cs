/*
 * A group box with the SPMI target's address, byte order, command width and a Probe button. Each
 * change to the address text is checked against 0 to MAX_ADDRESS, which colours the field, sets an
 * error mark and hides the last probe result. Probe passes the address to a BackgroundWorker whose
 * DoWork calls CmodComm.SPMIExists. Its completion handler shows the answer and raises
 * ProbeCompleted. The owner sets CommandBits, which updates the label and raises
 * CommandBitsChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.CMODAdvUI;

/// <summary>
/// The SPMI target device: the slave address typed by the user, the byte order of its command and
/// data bytes, and the command width of the selected command. Probe asks CmodComm, off the UI
/// thread, whether the slave at the address answers, and shows the answer.
/// </summary>
internal class SPMITargetDevBox : ExtUserControlBase {
    #region MyEvents
    /// <summary>
    /// ProbeStarted is raised just before the worker starts; ProbeCompleted is raised after the
    /// result is shown, including when the probe was cancelled or failed.
    /// </summary>
    public event EventHandler ProbeStarted;
    public event EventHandler ProbeCompleted;
    public event EventHandler CommandBitsChanged;
    #endregion

    /// <summary>
    /// SPMI slave addresses are 4 bits wide.
    /// </summary>
    private const int MAX_ADDRESS = 0xF;

    private readonly Color ADDRESS_NOERROR = Color.White;
    private readonly Color ADDRESS_ERROR = Color.Pink;

    /// <summary>
    /// Matches the DefaultValue and the designer's "8-bit command" label.
    /// </summary>
    private int m_CommandBits = 8;
    /// <summary>
    /// Set by CancelProbing and cleared at each probe start; read when the worker completes.
    /// </summary>
    private bool m_ProbeCancelled;

    #region Public Properties
    /// <summary>
    /// True when the address field holds a number from 0 to MAX_ADDRESS.
    /// </summary>
    [Browsable(false)]
    public bool IsValidAddress {
        get { return m_TextBoxAddress.Text.TryConvertSigned(out int address) && address.InRange(0, MAX_ADDRESS); }
    }

    /// <summary>
    /// The typed address, or -1 when it is not valid.
    /// </summary>
    [Browsable(false)]
    public int Address {
        // The text is parsed a second time, but only after IsValidAddress has accepted it.
        get { return IsValidAddress ? m_TextBoxAddress.Text.ConvertSigned() : -1; }
    }

    [Browsable(false)]
    public bool IsLittleEndian {
        get { return m_CheckBoxLittleEndian.Checked; }
    }

    /// <summary>
    /// Width of the command field in bits; a change raises CommandBitsChanged.
    /// </summary>
    [DefaultValue(8)]
    public int CommandBits {
        get { return m_CommandBits; }
        set {
            // Setting the same width again does nothing, so no event is raised.
            if (m_CommandBits == value) {
                return;
            }
            m_CommandBits = value;
            m_LabelCommandBits.Text = MyString.Format("{0}-bit command", m_CommandBits);
            ThreadTool.SafeInvoke(CommandBitsChanged, this);
        }
    }

    /// <summary>
    /// CommandBits rounded up to whole bytes.
    /// </summary>
    [Browsable(false)]
    public int CommandBytes {
        // For example, 12 bits give 2 bytes and 8 bits give 1.
        get { return m_CommandBits.DivRoundUp(8); }
    }
    #endregion

    public SPMITargetDevBox() {
        InitializeComponent();
    }

    /// <summary>
    /// Drops the answer of a running probe; ProbeCompleted is still raised when it ends.
    /// </summary>
    public void CancelProbing() {
        // DoWork never checks CancellationPending, so SPMIExists still runs to the end; the flag
        // only replaces the answer with "Cancelled".
        if (m_ProbeWorker.IsBusy) {
            m_ProbeCancelled = true;
            m_ProbeWorker.CancelAsync();
        }
    }

    #region Bubbled Handler Methods
    private void TextBoxAddress_TextChanged(object sender, EventArgs e) {
        bool valid = IsValidAddress;
        m_TextBoxAddress.BackColor = valid ? ADDRESS_NOERROR : ADDRESS_ERROR;
        m_ErrorProvider.SetError(m_LabelAddress, valid ? null : MyString.Format("Empty or not valid (0x0 to 0x{0:X}).", MAX_ADDRESS));
        // An earlier result belongs to the old address, so it is hidden.
        m_LabelProbeResult.Visible = false;
    }

    private void ButtonProbe_Click(object sender, EventArgs e) {
        // The address field is already marked when it is not valid.
        if (!IsValidAddress || m_ProbeWorker.IsBusy) {
            return;
        }

        if (!IsCmodConnected) {
            ErrMsgBox.NotConnException.Show(FindForm(), "Probe");
            return;
        }

        // Cleared so that a cancel from an earlier probe cannot hide this answer.
        m_ProbeCancelled = false;
        m_ButtonProbe.Enabled = false;
        showProbeResult("Probing...", BradaTec.MainText, BradaTec.Background);
        ThreadTool.SafeInvoke(ProbeStarted, this);

        // The address is passed as the argument, so DoWork reads no control from the worker
        // thread.
        m_ProbeWorker.RunWorkerAsync(Address);
    }

    private void ProbeWorker_DoWork(object sender, DoWorkEventArgs e) {
        // Runs on the worker thread; an exception here reaches the completion handler as e.Error.
        e.Result = CmodComm.SPMIExists((int)e.Argument);
    }

    private void ProbeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        m_ButtonProbe.Enabled = true;

        // Cancel is checked before the error and the result, so a cancelled probe shows neither.
        if (m_ProbeCancelled) {
            showProbeResult("Cancelled", BradaTec.MainText, BradaTec.Background);
        }
        else if (e.Error != null) {
            showProbeResult("Failed: " + e.Error.Message, BradaTec.Background, BradaTec.Error);
        }
        else if ((bool)e.Result) {
            showProbeResult("Present", BradaTec.MainText, BradaTec.GoOrOkStatus);
        }
        else {
            showProbeResult("Absent", BradaTec.Background, BradaTec.Error);
        }

        ThreadTool.SafeInvoke(ProbeCompleted, this);
    }
    #endregion

    private void showProbeResult(string text, Color foreColor, Color backColor) {
        m_LabelProbeResult.Text = text;
        m_LabelProbeResult.ForeColor = foreColor;
        m_LabelProbeResult.BackColor = backColor;
        m_LabelProbeResult.Visible = true;
    }

    #region Dispose
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
        // components owns the error provider and the root table, which were created with it.
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    #region Component Designer generated code
    private IContainer components;
    private TelneVo.Library.GUI.GroupBox m_GroupBox;
    private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
    private Label m_LabelAddress;
    private TextBox m_TextBoxAddress;
    private TelneVo.Library.GUI.CheckBox m_CheckBoxLittleEndian;
    private Label m_LabelCommandBits;
    private LookAndFeel.ADIButton m_ButtonProbe;
    private Label m_LabelProbeResult;
    private ErrorProvider m_ErrorProvider;
    private BackgroundWorker m_ProbeWorker;

    private void InitializeComponent() {
        components = new Container();
        m_GroupBox = new TelneVo.Library.GUI.GroupBox();
        m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(components);
        m_LabelAddress = new Label();
        m_TextBoxAddress = new TextBox();
        m_CheckBoxLittleEndian = new TelneVo.Library.GUI.CheckBox();
        m_LabelCommandBits = new Label();
        m_ButtonProbe = new LookAndFeel.ADIButton();
        m_LabelProbeResult = new Label();
        m_ErrorProvider = new ErrorProvider(components);
        m_ProbeWorker = new BackgroundWorker();
        m_GroupBox.SuspendLayout();
        m_TableLayoutPanelRoot.SuspendLayout();
        ((ISupportInitialize)(m_ErrorProvider)).BeginInit();
        SuspendLayout();
        // 
        // m_GroupBox
        // 
        m_GroupBox.AutoSize = true;
        m_GroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        m_GroupBox.Controls.Add(m_TableLayoutPanelRoot);
        m_GroupBox.Dock = DockStyle.Fill;
        m_GroupBox.Name = "m_GroupBox";
        m_GroupBox.Padding = new Padding(6, 3, 6, 3);
        m_GroupBox.Text = "Target Device";
        // 
        // m_TableLayoutPanelRoot
        // 
        m_TableLayoutPanelRoot.AutoSize = true;
        m_TableLayoutPanelRoot.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        m_TableLayoutPanelRoot.BackColor = Color.White;
        m_TableLayoutPanelRoot.ColumnCount = 6;
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle());
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle());
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 96F));
        m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
        m_TableLayoutPanelRoot.Controls.Add(m_LabelAddress, 0, 0);
        m_TableLayoutPanelRoot.Controls.Add(m_TextBoxAddress, 1, 0);
        m_TableLayoutPanelRoot.Controls.Add(m_CheckBoxLittleEndian, 2, 0);
        m_TableLayoutPanelRoot.Controls.Add(m_LabelCommandBits, 3, 0);
        m_TableLayoutPanelRoot.Controls.Add(m_ButtonProbe, 4, 0);
        m_TableLayoutPanelRoot.Controls.Add(m_LabelProbeResult, 5, 0);
        m_TableLayoutPanelRoot.Dock = DockStyle.Top;
        m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
        m_TableLayoutPanelRoot.RowCount = 1;
        m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
        // 
        // m_LabelAddress
        // 
        m_LabelAddress.AutoSize = true;
        m_LabelAddress.Dock = DockStyle.Fill;
        m_LabelAddress.Name = "m_LabelAddress";
        m_LabelAddress.Text = "Address";
        m_LabelAddress.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // m_TextBoxAddress
        // 
        m_TextBoxAddress.Dock = DockStyle.Fill;
        m_TextBoxAddress.Margin = new Padding(3, 4, 3, 0);
        m_TextBoxAddress.Name = "m_TextBoxAddress";
        m_TextBoxAddress.TabIndex = 0;
        m_TextBoxAddress.TextChanged += new EventHandler(TextBoxAddress_TextChanged);
        // 
        // m_CheckBoxLittleEndian
        // 
        m_CheckBoxLittleEndian.AutoSize = true;
        m_CheckBoxLittleEndian.Dock = DockStyle.Fill;
        m_CheckBoxLittleEndian.Name = "m_CheckBoxLittleEndian";
        m_CheckBoxLittleEndian.TabIndex = 1;
        m_CheckBoxLittleEndian.Text = "Little Endian";
        // 
        // m_LabelCommandBits
        // 
        m_LabelCommandBits.AutoSize = true;
        m_LabelCommandBits.Dock = DockStyle.Fill;
        m_LabelCommandBits.Name = "m_LabelCommandBits";
        m_LabelCommandBits.Text = "8-bit command";
        m_LabelCommandBits.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // m_ButtonProbe
        // 
        m_ButtonProbe.Dock = DockStyle.Fill;
        m_ButtonProbe.Name = "m_ButtonProbe";
        m_ButtonProbe.TabIndex = 2;
        m_ButtonProbe.Text = "Probe";
        m_ButtonProbe.Click += new EventHandler(ButtonProbe_Click);
        // 
        // m_LabelProbeResult
        // 
        m_LabelProbeResult.AutoSize = true;
        m_LabelProbeResult.Dock = DockStyle.Fill;
        m_LabelProbeResult.Name = "m_LabelProbeResult";
        m_LabelProbeResult.TextAlign = ContentAlignment.MiddleCenter;
        m_LabelProbeResult.Visible = false;
        // 
        // m_ErrorProvider
        // 
        m_ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        m_ErrorProvider.ContainerControl = this;
        // 
        // m_ProbeWorker
        // 
        m_ProbeWorker.WorkerSupportsCancellation = true;
        m_ProbeWorker.DoWork += new DoWorkEventHandler(ProbeWorker_DoWork);
        m_ProbeWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ProbeWorker_RunWorkerCompleted);
        // 
        // SPMITargetDevBox
        // 
        Controls.Add(m_GroupBox);
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Margin = new Padding(0);
        Name = "SPMITargetDevBox";
        Size = new Size(634, 60);
        m_TableLayoutPanelRoot.ResumeLayout(false);
        m_TableLayoutPanelRoot.PerformLayout();
        m_GroupBox.ResumeLayout(false);
        m_GroupBox.PerformLayout();
        ((ISupportInitialize)(m_ErrorProvider)).EndInit();
        ResumeLayout(false);
        PerformLayout();

        // An empty address starts marked.
        TextBoxAddress_TextChanged(null, null);
    }
    #endregion
}
