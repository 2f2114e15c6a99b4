/*
 * An abstract WinForms group box shows a set of device bits, drawn by a subclass, next to a column
 * of Read, Read Burst, Write, Write Burst and Reset buttons. A subclass's Initialize connects bits
 * into BitTuples through ConnectBit, ConnectBits or ConnectOrderedBits, and it may install a panel
 * with InstallBitsPanel. The constructor runs Initialize first and only then chooses which buttons
 * to show, because each capability check asks the connected bits. After that, every bit value
 * change queues UpdateBitsPanel through GUIThreading.BestInvokeAsync, and the redraw runs with
 * layout suspended. A button click runs one device operation over the distinct bits of all tuples,
 * and the busy counter together with the button lock decides whether the buttons can be clicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Resources;
using LookAndFeel;

namespace TelneVo.Extensions
{
    /// <summary>
    /// Derived classes must go through the protected constructor, since the parameterless one is
    /// private and only builds the controls.
    /// </summary>
    public abstract class BitBox : ExtUserControlBase, INotifyPropertyChanged, IBusyFlagContainer, IHasBitCollection, IAccessRightCapable, IResetable, IHideable
    {
        #region Private Fields

        /// <summary>
        /// Suspending this tap suspends layout of the box, the bits panel parent and the bits
        /// panel, and resuming it resumes them; UpdateLock and handleOpButtonClick take one-time
        /// flags from it.
        /// </summary>
        private Tap m_UpdateSuspendResumeControl = new Tap();
        /// <summary>
        /// Backs Busy; its StatusChanged event refreshes button enabling and the cursor.
        /// </summary>
        private BoolCounter m_BusyCounter = new BoolCounter();
        /// <summary>
        /// Starts unlocked; a change refreshes button enabling and raises PropertyChanged for
        /// ButtonLock.
        /// </summary>
        private Observable<bool> m_ButtonLock = new Observable<bool>(false);

        /// <summary>
        /// Caller-supplied capability flags; each capability property ANDs its flag with whether
        /// any connected bit has that capability, so a flag can hide a button but can never show
        /// one for bits that lack the capability.
        /// </summary>
        private Nullable<bool> m_Readable;
        private Nullable<bool> m_ReadBurstable;
        private Nullable<bool> m_WriteBurstable;
        private Nullable<bool> m_Writeable;
        private Nullable<bool> m_Resetable;

        /// <summary>
        /// Only exposed to subclasses through VisibleIfDictionary and EnableIfDictionary; nothing
        /// in this class fills or reads these dictionaries.
        /// </summary>
        private Dictionary<BitTuple, string> m_VisibleIfDictionary = new Dictionary<BitTuple, string>();
        private Dictionary<BitTuple, string> m_EnableIfDictionary = new Dictionary<BitTuple, string>();
        /// <summary>
        /// Tuples in the order they were connected; Bits, BitCount and every button operation
        /// derive from this list.
        /// </summary>
        private List<BitTuple> m_BitTuples = new List<BitTuple>();

        #endregion Private Fields

        #region C'tor + d'tor

        /// <summary>
        /// Builds the designer controls and wires the tap, busy counter and lock events; reached
        /// only through the protected constructor's this().
        /// </summary>
        private BitBox()
        {
            this.InitializeComponent();

            this.m_GroupBox.Font = CommonFont.Headline(9.0f, FontStyle.Bold);

            this.m_UpdateSuspendResumeControl.Suspended += this.onUpdateSuspended;
            this.m_UpdateSuspendResumeControl.Resumed += this.onUpdateResumed;

            this.m_BusyCounter.StatusChanged += this.onBusyCounterBoolValueChanged;

            this.m_ButtonLock.ValueChanged += this.onButtonLockChanged;
        }

        /// <summary>
        /// Order matters here: Property before Title, Title before button texts, Initialize before
        /// the capability checks, and the first panel draw before the change listener is attached.
        /// </summary>
        protected BitBox(Nullable<bool> supportsRead, Nullable<bool> supportsWrite, Nullable<bool> supportsReset, UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems, Nullable<bool> supportsReadBurst, Nullable<bool> supportsWriteBurst)
            : this()
        {
            // Layout stays suspended while controls are added; the finally block resumes it even
            // if Initialize throws.
            this.SuspendLayout();
            this.BitsPanelParent.SuspendLayout();
            try {
                this.m_Readable = supportsRead;
                this.m_ReadBurstable = supportsReadBurst;
                this.m_WriteBurstable = supportsWriteBurst;
                this.m_Writeable = supportsWrite;
                this.m_Resetable = supportsReset;

                // Must be set before Title, which reads Property.Name.
                this.Property = property;

                // init texts
                this.Title = this.Property.Name;
                // Each text setter also builds a tooltip that embeds Title, so Title has to be set
                // first.
                this.ReadButtonText = "Read";
                this.ReadBurstButtonText = "Read Burst";
                this.WriteBurstButtonText = "Write Burst";
                this.WriteButtonText = "Write";
                this.ResetButtonText = "Reset";
                
                // Readable, Writeable and the other checks below look at Bits, which stay empty
                // until Initialize has connected tuples.
                this.Initialize(extUIDataItems);

                // When either burst mode is possible, the designer's row 0 and row 1 buttons are
                // removed and disposed, and the burst buttons take those cells.
                if (this.WriteBurstable || this.ReadBurstable) {
                    Control ctrl = m_TableLayoutPanelButtons.GetControlFromPosition(0, 0);
                    if (ctrl != null) {
                        m_TableLayoutPanelButtons.Controls.Remove(ctrl);
                        ctrl.Dispose();
                    }
                    ctrl = m_TableLayoutPanelButtons.GetControlFromPosition(0, 1);
                    if (ctrl != null) {
                        m_TableLayoutPanelButtons.Controls.Remove(ctrl);
                        ctrl.Dispose();
                    }

                    // Write Burst goes into row 1 and Read Burst into row 0, the cells just freed.
                    m_TableLayoutPanelButtons.Controls.Add(this.m_ButtonWriteBurst, 0, 1);
                    m_TableLayoutPanelButtons.Controls.Add(this.m_ButtonReadBurst, 0, 0);
                }

                // Each button is shown only if its capability property holds for the connected
                // bits.
                this.m_ButtonRead.Visible = this.Readable;
                this.m_ButtonReadBurst.Visible = this.ReadBurstable;
                this.m_ButtonWriteBurst.Visible = this.WriteBurstable;
                this.m_ButtonWrite.Visible = this.Writeable;
                this.m_ButtonReset.Visible = this.Resetable;

                // Draws the panel once from the current values before listening for changes;
                // Dispose removes this listener.
                handleBitValueChanged(); // init check enabled
                this.Bits.AddValueChangedListener(this.onBitValueChanged);
            }
            finally {
                this.BitsPanelParent.ResumeLayout(false);
                this.BitsPanelParent.PerformLayout();
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }

        #endregion C'tor + d'tor

        #region Properties

        /// <summary>
        /// The designer panel in column 0 of the root table that hosts the subclass's bits panel.
        /// </summary>
        private Control BitsPanelParent { get { return this.m_PanelBitUI; } }
        /// <summary>
        /// The control that InstallBitsPanel placed as the first child, or null when none has been
        /// installed.
        /// </summary>
        private Control BitsPanel {
            get {
                if (BitsPanelParent.Controls.Count <= 0) {
                    return null;
                }
                return BitsPanelParent.Controls[0];
            }
        }

        [Browsable(false)]
        public UIBoxProperty Property { get; private set; }

        /// <summary>
        /// The group box caption; the setter is private, so only the constructor sets it.
        /// </summary>
        protected string Title { get { return this.m_GroupBox.Text; } private set { this.m_GroupBox.Text = value; } }
        protected MaximToolTip ToolTip { get { return this.m_ToolTip; } }

        protected bool IsUpdateSuspended { get { return this.m_UpdateSuspendResumeControl.IsSuspended; } }

        /// <summary>
        /// Each read calls GetOneTimeFlag, so read it once and dispose it, as handleBitValueChanged
        /// does with using, to resume layout.
        /// </summary>
        protected DisposableFlag UpdateLock { get { return this.m_UpdateSuspendResumeControl.GetOneTimeFlag(); } }

        protected Dictionary<BitTuple, string> VisibleIfDictionary { get { return this.m_VisibleIfDictionary; } }
        protected Dictionary<BitTuple, string> EnableIfDictionary { get { return m_EnableIfDictionary; } }
        protected IEnumerable<BitTuple> BitTuples { get { return this.m_BitTuples; } }
        protected int BitCount { get { return this.m_BitTuples.Count; } }

        /// <summary>
        /// Each setter updates the button text and its tooltip, and the tooltip embeds the Title
        /// current at that moment.
        /// </summary>
        protected string ReadButtonText { get { return this.m_ButtonRead.Text; } set { this.m_ButtonRead.Text = value; this.ToolTip.SetToolTip(this.m_ButtonRead, MyString.Format("Click to {0:L} \"{1}\".", value, this.Title)); } }
        protected string ReadBurstButtonText { get { return this.m_ButtonReadBurst.Text; } set { this.m_ButtonReadBurst.Text = value; this.ToolTip.SetToolTip(this.m_ButtonReadBurst, MyString.Format("Click to {0:L} \"{1}\".", value, this.Title)); } }
        protected string WriteButtonText { get { return this.m_ButtonWrite.Text; } set { this.m_ButtonWrite.Text = value; this.ToolTip.SetToolTip(this.m_ButtonWrite, MyString.Format("Click to {0:L} \"{1}\".", value, this.Title)); } }
        protected string WriteBurstButtonText { get { return this.m_ButtonWriteBurst.Text; } set { this.m_ButtonWriteBurst.Text = value; this.ToolTip.SetToolTip(this.m_ButtonWriteBurst, MyString.Format("Click to {0:L} \"{1}\".", value, this.Title)); } }
        protected string ResetButtonText { get { return this.m_ButtonReset.Text; } set { this.m_ButtonReset.Text = value; this.ToolTip.SetToolTip(this.m_ButtonReset, MyString.Format("Click to {0:L} \"{1}\".", value, this.Title)); } }

        [Browsable(false)]
        public bool Busy { get { return this.m_BusyCounter.BoolValue; } set { this.m_BusyCounter.BoolValue = value; } }

        [Browsable(false)]
        public bool ButtonLock { get { return this.m_ButtonLock.Value; } protected set { this.m_ButtonLock.Value = value; } }

        /// <summary>
        /// True only when at least one connected bit is readable and the constructor flag does not
        /// rule it out.
        /// </summary>
        public bool Readable {
            get {
                return
                    this.Bits.Readable().NotEmpty()
                    && NullableExtension.SafeCast(this.m_Readable, true);
            }
        }

        public bool ReadBurstable {
            get {
                return
                    this.Bits.ReadBurstable().NotEmpty()
                    && NullableExtension.SafeCast(this.m_ReadBurstable, true);
            }
        }

        public bool Writeable {
            get {
                return
                    this.Bits.Writeable().NotEmpty()
                    && NullableExtension.SafeCast(this.m_Writeable, true);
            }
        }

        public bool WriteBurstable {
            get {
                return
                    this.Bits.WriteBurstable().NotEmpty()
                    && NullableExtension.SafeCast(this.m_WriteBurstable, true);
            }
        }

        /// <summary>
        /// Depends only on the bits; there is no constructor flag and no button for it.
        /// </summary>
        public bool Clearable {
            get {
                return this.Bits.Clearable().NotEmpty();
            }
        }

        /// <summary>
        /// Reset also requires Writeable, so a box that cannot write never shows Reset.
        /// </summary>
        [Browsable(false)]
        public bool Resetable {
            get {
                return
                    this.Writeable
                    && this.Bits.Resetable().NotEmpty()
                    && NullableExtension.SafeCast(this.m_Resetable, true);
            }
        }

        /// <summary>
        /// Recomputed from the tuples on every access via CollectBits.
        /// </summary>
        public IEnumerable<Bit> Bits { get { return this.BitTuples.CollectBits(); } }

        /// <summary>
        /// Taken from Property.Invisible.
        /// </summary>
        public bool Secret { get { return this.Property.Invisible; } }

        /// <summary>
        /// The access rights of all its bits together.
        /// </summary>
        AccessType IAccessRightCapable.AccessTypes { get { return this.Bits.Aggregate(AccessType.NotSet, (_types, _bit) => _types | _bit.AccessTypes); } }

        /// <summary>
        /// A box of several bits has no single reset value.
        /// </summary>
        int? IResetable.ResetValue { get { return null; } }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// For example, a subclass named RegBox titled Gain returns RegBox[Gain].
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name + "[" + this.Title + "]";
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// All five buttons, visible or not, are enabled only when the box is neither busy nor
        /// locked, and the wait cursor shows while it is busy.
        /// </summary>
        private void SetButtonEnabled()
        {
            this.Cursor = this.Busy ? Cursors.WaitCursor : Cursors.Default;
            this.m_ButtonRead.Enabled = !this.Busy && !this.ButtonLock;
            this.m_ButtonReadBurst.Enabled = !this.Busy && !this.ButtonLock;
            this.m_ButtonWrite.Enabled = !this.Busy && !this.ButtonLock;
            this.m_ButtonWriteBurst.Enabled = !this.Busy && !this.ButtonLock;
            this.m_ButtonReset.Enabled = !this.Busy && !this.ButtonLock;
        }

        /// <summary>
        /// Overrides that skip the base call leave the buttons' enabled state unchanged.
        /// </summary>
        protected virtual void HandleButtonLockChanged()
        {
            this.SetButtonEnabled();
        }

        /// <summary>
        /// Reached from busy counter changes; the base version refreshes the buttons the same way
        /// as for the lock.
        /// </summary>
        protected virtual void HandleBusyOrButtonLockChanged()
        {
            this.SetButtonEnabled();
        }

        /// <summary>
        /// Replaces whatever the parent held; passing null leaves the area empty and BitsPanel
        /// null. The panel fills the cell, sizes itself and is not a tab stop.
        /// </summary>
        protected void InstallBitsPanel(Control bitsPanel)
        {
            this.BitsPanelParent.Controls.Clear();
            if (bitsPanel != null) {
                bitsPanel.SuspendLayout();
                bitsPanel.AutoSize = true;
                bitsPanel.Dock = DockStyle.Fill;
                bitsPanel.TabIndex = 0;
                bitsPanel.TabStop = false;

                this.BitsPanelParent.Controls.Add(bitsPanel);

                bitsPanel.ResumeLayout(false);
                bitsPanel.PerformLayout();
            }
        }

        /// <summary>
        /// Called once by the constructor; this is where a subclass connects its bits and usually
        /// installs its panel.
        /// </summary>
        protected abstract void Initialize(IEnumerable<ExtUIDataItem> extUIDataItems);
        /// <summary>
        /// Called under UpdateLock at construction and after every bit value change, so it should
        /// redraw from the current bit values.
        /// </summary>
        protected abstract void UpdateBitsPanel();

        /// <summary>
        /// The bits are copied with ToArray, so later changes to the passed sequence do not reach
        /// the tuple; the tuple is appended to m_BitTuples and returned.
        /// </summary>
        protected BitTuple ConnectBits(IEnumerable<Bit> bits, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
        {
            BitTuple ret = new BitTuple(displayName, valueDescriptors, bits.ToArray());
            this.addConnectedBitTuple(ret);
            return ret;
        }

        /// <summary>
        /// Single-bit shorthand for ConnectBits.
        /// </summary>
        protected BitTuple ConnectBit(Bit bit, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
        {
            return this.ConnectBits(new[] { bit }, displayName, valueDescriptors);
        }

        /// <summary>
        /// Like ConnectBits, with an order passed to OrderedBitTuple.
        /// </summary>
        protected OrderedBitTuple ConnectOrderedBits(IEnumerable<Bit> bits, OrderedBitTuple.Order order, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
        {
            OrderedBitTuple ret = new OrderedBitTuple(displayName, valueDescriptors, order, bits.ToArray());
            this.addConnectedBitTuple(ret);
            return ret;
        }

        /// <summary>
        /// Adds the button in a new auto-sized row just above the last row. With the designer's
        /// RowCount of 4, idx = (4 - 4) + 3 = 3, the 100% filler row. Inserting the style there
        /// pushes the filler down and RowCount becomes 5, so a second call gets idx 4 and stacks
        /// below the first.
        /// </summary>
        protected void AddUserButton(System.Windows.Forms.Button button)
        {
            this.SuspendLayout();
            this.m_GroupBox.SuspendLayout();
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.m_TableLayoutPanelButtons.SuspendLayout();
            int idx = (this.m_TableLayoutPanelButtons.RowCount - (3 + 1)) + 3;
            this.m_TableLayoutPanelButtons.RowCount++;
            this.m_TableLayoutPanelButtons.RowStyles.Insert(idx, new RowStyle(System.Windows.Forms.SizeType.AutoSize));
            this.m_TableLayoutPanelButtons.Controls.Add(button, 0, idx);
            this.m_TableLayoutPanelButtons.ResumeLayout(false);
            this.m_TableLayoutPanelButtons.PerformLayout();
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.m_GroupBox.ResumeLayout(false);
            this.m_GroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Protected Methods

        #region Private Methods

        private void addConnectedBitTuple(BitTuple bitTuple)
        {
            this.m_BitTuples.Add(bitTuple);
        }

        /// <summary>
        /// The lock keeps layout suspended while the subclass rebuilds the panel and resumes it
        /// afterwards.
        /// </summary>
        private void handleBitValueChanged()
        {
            using (this.UpdateLock)
                this.UpdateBitsPanel();
        }

        /// <summary>
        /// The selector gives each tuple's bits in the order the operation should use. SelectMany
        /// joins them in tuple order, and Distinct drops bits shared by several tuples so each is
        /// handled once. The operation and SetValueOvr(false) run while a one-time flag from the
        /// bits' value-changed event tap is held, inside an update suspension. Exceptions pass up
        /// to the click handler, and the using blocks still release both flags.
        /// </summary>
        private void handleOpButtonClick(Func<BitTuple, IEnumerable<Bit>> selector, Action<IEnumerable<Bit>> op)
        {
            using (this.m_UpdateSuspendResumeControl.GetOneTimeFlag()) {
                Bit[] changedBits = this.BitTuples.SelectMany(selector).Distinct().ToArray();
                using (changedBits.ValueChangedEventTap().GetOneTimeFlag()) {
                    op(changedBits);
                    changedBits.SetValueOvr(false);
                }
            }
        }

        #endregion Private Methods

        #region Event Handlers

        private void onUpdateSuspended(object sender, EventArgs e)
        {
            this.SuspendLayout();
            this.BitsPanelParent.SuspendLayout();
            if (this.BitsPanel != null) {
                this.BitsPanel.SuspendLayout();
            }
        }

        /// <summary>
        /// Resumes in the reverse order of onUpdateSuspended, innermost panel first.
        /// </summary>
        private void onUpdateResumed(object sender, EventArgs e)
        {
            if (this.BitsPanel != null) {
                this.BitsPanel.ResumeLayout(false);
                this.BitsPanel.PerformLayout();
            }
            this.BitsPanelParent.ResumeLayout(false);
            this.BitsPanelParent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Queues the hook through GUIThreading.BestInvokeAsync instead of calling it directly.
        /// </summary>
        private void onBusyCounterBoolValueChanged(object sender, EventArgs e)
        {
            GUIThreading.BestInvokeAsync(this, () => this.HandleBusyOrButtonLockChanged());
        }

        /// <summary>
        /// Besides refreshing the buttons, this is the only place the box raises PropertyChanged.
        /// </summary>
        private void onButtonLockChanged(object sender, EventArgs e)
        {
            GUIThreading.BestInvokeAsync(this, () => this.HandleButtonLockChanged());
            GUIThreading.RaisePropertyChangedEvent(this, this.PropertyChanged, () => this.ButtonLock);
        }

        /// <summary>
        /// Each bit change queues a panel redraw through GUIThreading.BestInvokeAsync.
        /// </summary>
        private void onBitValueChanged(object sender, EventArgs e)
        {
            GUIThreading.BestInvokeAsync(this, () => this.handleBitValueChanged());
        }

        /// <summary>
        /// Reads each tuple's bits, reversed when its ReverseReading is set. On failure the error
        /// box names the button and the quoted title, for example Read "Gain".
        /// </summary>
        private void ButtonRead_Click(object sender, EventArgs e)
        {
            try {
                this.handleOpButtonClick(
                    _bitTuple => _bitTuple.ReverseReading ? _bitTuple.Bits.Reverse() : _bitTuple.Bits,
                    _bits => _bits.NonBurstReadDev());
            }
            catch (Exception ex) {
                ErrMsgBox.Show(this.FindForm(), ex, ((Control)sender).Text + " " + this.Title.EncloseDoubleQutoes());
            }
        }

        /// <summary>
        /// Like ButtonRead_Click, but with the burst read operation.
        /// </summary>
        private void ButtonReadBurst_Click(object sender, EventArgs e)
        {
            try {
                this.handleOpButtonClick(
                    _bitTuple => _bitTuple.ReverseReading ? _bitTuple.Bits.Reverse() : _bitTuple.Bits,
                    _bits => _bits.BurstReadDev());
            }
            catch (Exception ex) {
                ErrMsgBox.Show(this.FindForm(), ex, ((Control)sender).Text + " " + this.Title.EncloseDoubleQutoes());
            }
        }

        /// <summary>
        /// Uses each tuple's ReverseWriting order and a non-burst write.
        /// </summary>
        private void ButtonWrite_Click(object sender, EventArgs e)
        {
            try {
                this.handleOpButtonClick(
                    _bitTuple => _bitTuple.ReverseWriting ? _bitTuple.Bits.Reverse() : _bitTuple.Bits,
                    _bits => _bits.NonBurstWriteDev());
            }
            catch (Exception ex) {
                ErrMsgBox.Show(this.FindForm(), ex, ((Control)sender).Text + " " + this.Title.EncloseDoubleQutoes());
            }
        }

        /// <summary>
        /// Uses the write order with BurstWithoutMaskWriteDev.
        /// </summary>
        private void ButtonWriteBurst_Click(object sender, EventArgs e)
        {
            try {
                this.handleOpButtonClick(
                    _bitTuple => _bitTuple.ReverseWriting ? _bitTuple.Bits.Reverse() : _bitTuple.Bits,
                    _bits => _bits.BurstWithoutMaskWriteDev());
            }
            catch (Exception ex) {
                ErrMsgBox.Show(this.FindForm(), ex, ((Control)sender).Text + " " + this.Title.EncloseDoubleQutoes());
            }
        }

        /// <summary>
        /// Uses each tuple's ReverseResetting order and a non-burst reset.
        /// </summary>
        private void ButtonReset_Click(object sender, EventArgs e)
        {
            try {
                this.handleOpButtonClick(
                    _bitTuple => _bitTuple.ReverseResetting ? _bitTuple.Bits.Reverse() : _bitTuple.Bits,
                    _bits => _bits.NonBurstResetDev());
            }
            catch (Exception ex) {
                ErrMsgBox.Show(this.FindForm(), ex, ((Control)sender).Text + " " + this.Title.EncloseDoubleQutoes());
            }
        }

        #endregion Event Handlers

        #region Events explicitly implemented

        /// <summary>
        /// In this class it is raised only for ButtonLock.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events explicitly implemented

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches the listener added in the constructor, walking Bits from the same tuples.
            if (disposing) {
                this.Bits.RemoveValueChangedListener(this.onBitValueChanged);
            }
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_GroupBox = new TelneVo.Library.GUI.GroupBox();
            this.m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_TableLayoutPanelButtons = new TelneVo.Library.GUI.TableLayoutPanel(this.components);
            this.m_ButtonWrite = new ADIButton();
            this.m_ButtonWriteBurst = new ADIButton();
            this.m_ButtonRead = new ADIButton();
            this.m_ButtonReadBurst = new ADIButton();
            this.m_ButtonReset = new ADIButton();
            this.m_PanelBitUI = new System.Windows.Forms.Panel();
            this.m_ToolTip = new MaximToolTip(this.components);
            this.m_GroupBox.SuspendLayout();
            this.m_TableLayoutPanelRoot.SuspendLayout();
            this.m_TableLayoutPanelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_GroupBox
            // 
            this.m_GroupBox.AutoSize = true;
            this.m_GroupBox.BackColor = System.Drawing.Color.White;
            this.m_GroupBox.BackgroundColor = System.Drawing.Color.White;
            this.m_GroupBox.Controls.Add(this.m_TableLayoutPanelRoot);
            this.m_GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GroupBox.Location = new System.Drawing.Point(0, 0);
            this.m_GroupBox.Name = "m_GroupBox";
            this.m_GroupBox.Padding = new System.Windows.Forms.Padding(3, 9, 3, 3);
            this.m_GroupBox.Size = new System.Drawing.Size(274, 130);
            this.m_GroupBox.TabIndex = 0;
            this.m_GroupBox.TabStop = false;
            this.m_GroupBox.Text = "TITLE";
            // 
            // m_TableLayoutPanelRoot
            // 
            this.m_TableLayoutPanelRoot.AutoSize = true;
            this.m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelRoot.ColumnCount = 2;
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_TableLayoutPanelButtons, 1, 0);
            this.m_TableLayoutPanelRoot.Controls.Add(this.m_PanelBitUI, 0, 0);
            this.m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelRoot.Location = new System.Drawing.Point(3, 23);
            this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            this.m_TableLayoutPanelRoot.RowCount = 1;
            this.m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelRoot.Size = new System.Drawing.Size(268, 104);
            this.m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // m_TableLayoutPanelButtons
            // 
            this.m_TableLayoutPanelButtons.AutoSize = true;
            this.m_TableLayoutPanelButtons.BackColor = System.Drawing.Color.White;
            this.m_TableLayoutPanelButtons.ColumnCount = 1;
            this.m_TableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelButtons.Controls.Add(this.m_ButtonWrite, 0, 1);
            this.m_TableLayoutPanelButtons.Controls.Add(this.m_ButtonRead, 0, 0);
            this.m_TableLayoutPanelButtons.Controls.Add(this.m_ButtonReset, 0, 2);
            this.m_TableLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TableLayoutPanelButtons.Location = new System.Drawing.Point(187, 0);
            this.m_TableLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0);
            this.m_TableLayoutPanelButtons.Name = "m_TableLayoutPanelButtons";
            this.m_TableLayoutPanelButtons.RowCount = 4;
            this.m_TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayoutPanelButtons.Size = new System.Drawing.Size(81, 104);
            this.m_TableLayoutPanelButtons.TabIndex = 0;
            // 
            // m_ButtonWrite
            // 
            this.m_ButtonWrite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonWrite.Location = new System.Drawing.Point(3, 26);
            this.m_ButtonWrite.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_ButtonWrite.Name = "m_ButtonWrite";
            this.m_ButtonWrite.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonWrite.TabIndex = 3;
            this.m_ButtonWrite.Text = "Write";
            this.m_ButtonWrite.UseVisualStyleBackColor = true;
            this.m_ButtonWrite.Click += new System.EventHandler(this.ButtonWrite_Click);
            // 
            // m_ButtonWriteBurst
            // 
            this.m_ButtonWriteBurst.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonWriteBurst.Location = new System.Drawing.Point(3, 26);
            this.m_ButtonWriteBurst.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_ButtonWriteBurst.Name = "m_ButtonWriteBurst";
            this.m_ButtonWriteBurst.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonWriteBurst.TabIndex = 3;
            this.m_ButtonWriteBurst.Text = "Write Burst";
            this.m_ButtonWriteBurst.UseVisualStyleBackColor = true;
            this.m_ButtonWriteBurst.Click += new System.EventHandler(this.ButtonWriteBurst_Click);
            // 
            // m_ButtonRead
            // 
            this.m_ButtonRead.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonRead.Location = new System.Drawing.Point(3, 0);
            this.m_ButtonRead.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_ButtonRead.Name = "m_ButtonRead";
            this.m_ButtonRead.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonRead.TabIndex = 2;
            this.m_ButtonRead.Text = "Read";
            this.m_ButtonRead.UseVisualStyleBackColor = true;
            this.m_ButtonRead.Click += new System.EventHandler(this.ButtonRead_Click);
            // 
            // m_ButtonReadBurst
            // 
            this.m_ButtonReadBurst.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonReadBurst.Location = new System.Drawing.Point(3, 0);
            this.m_ButtonReadBurst.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_ButtonReadBurst.Name = "m_ButtonReadBurst";
            this.m_ButtonReadBurst.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonReadBurst.TabIndex = 2;
            this.m_ButtonReadBurst.Text = "Read Burst";
            this.m_ButtonReadBurst.UseVisualStyleBackColor = true;
            this.m_ButtonReadBurst.Click += new System.EventHandler(this.ButtonReadBurst_Click);
            // 
            // m_ButtonReset
            // 
            this.m_ButtonReset.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ButtonReset.Location = new System.Drawing.Point(3, 52);
            this.m_ButtonReset.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.m_ButtonReset.Name = "m_ButtonReset";
            this.m_ButtonReset.Size = new System.Drawing.Size(75, 23);
            this.m_ButtonReset.TabIndex = 4;
            this.m_ButtonReset.Text = "Reset";
            this.m_ButtonReset.UseVisualStyleBackColor = true;
            this.m_ButtonReset.Click += new System.EventHandler(this.ButtonReset_Click);
            // 
            // m_PanelBitUI
            // 
            this.m_PanelBitUI.AutoSize = true;
            this.m_PanelBitUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_PanelBitUI.Location = new System.Drawing.Point(0, 0);
            this.m_PanelBitUI.Margin = new System.Windows.Forms.Padding(0);
            this.m_PanelBitUI.Name = "m_PanelBitUI";
            this.m_PanelBitUI.Size = new System.Drawing.Size(187, 104);
            this.m_PanelBitUI.TabIndex = 1;
            this.m_PanelBitUI.TabStop = true;
            // 
            // BitBox
            // 
            this.Controls.Add(this.m_GroupBox);
            this.Name = "BitBox";
            this.Size = new System.Drawing.Size(274, 130);
            this.m_GroupBox.ResumeLayout(false);
            this.m_GroupBox.PerformLayout();
            this.m_TableLayoutPanelRoot.ResumeLayout(false);
            this.m_TableLayoutPanelRoot.PerformLayout();
            this.m_TableLayoutPanelButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private TelneVo.Library.GUI.GroupBox m_GroupBox;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelRoot;
        private TelneVo.Library.GUI.TableLayoutPanel m_TableLayoutPanelButtons;
        /// <summary>
        /// The designer never places the two burst buttons in the table; the constructor adds them
        /// only when a burst mode is possible.
        /// </summary>
        private ADIButton m_ButtonWrite;
        private ADIButton m_ButtonWriteBurst;
        private ADIButton m_ButtonRead;
        private ADIButton m_ButtonReadBurst;
        private ADIButton m_ButtonReset;
        private MaximToolTip m_ToolTip;
        private System.Windows.Forms.Panel m_PanelBitUI;

        #endregion
    }
}
