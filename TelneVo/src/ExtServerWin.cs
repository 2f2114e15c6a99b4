/*
 * Hosts one ExtClient control in a window: the constructor docks the client in a root panel,
 * attaches it through base-class calls, adds the status strip and toolbar, and sizes the window
 * from the client's designed minimum size. Callers open it only through Show(owner) or Show(owner,
 * nonModal), which choose modeless or modal display and set the border from IsSizable. A user
 * close hides the window instead of destroying it, so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Extensions;
using TelneVo.Library;

namespace TelneVo
{
    public class ExtServerWin : ExtServerForm
    {
        private IContainer components;

        private Panel m_PanelRoot;
        private ToolTip m_ToolTip;

        /// <summary>
        /// Usable area inside the root panel, which is its client size minus its padding. For
        /// example, a 624x420 panel with 6-pixel padding on every side gives 612x408.
        /// </summary>
        protected override Size RealSizeOfClients
        {
            get
            {
                var _size_of_client_real_w = this.m_PanelRoot.ClientSize.Width - this.m_PanelRoot.Padding.Horizontal;
                var _size_of_client_real_h = this.m_PanelRoot.ClientSize.Height - this.m_PanelRoot.Padding.Vertical;
                var _size_of_client_real = new Size(_size_of_client_real_w, _size_of_client_real_h);
                return _size_of_client_real;
            }
        }

        /// <summary>
        /// True only when a designed minimum size exists and differs from the designed maximum. It
        /// stays false when the client reports no minimum.
        /// </summary>
        public bool IsSizable { get; private set; }

        #region Constructors

        private ExtServerWin()
        {
            this.InitializeComponent();
            this.SendStatusStripToBack();
        }

        public ExtServerWin(ExtClient client)
            : this()
        {
            this.SuspendLayout();
            this.m_PanelRoot.SuspendLayout();

            this.AddClients(client);
            this.m_PanelRoot.Controls.Add(client);
            client.Dock = DockStyle.Fill;
            // # I do not verify the result
            this.AttachClients();
            this.GetReadyClients();

            // when a client has tool strip attached, call this after AttachClients
            this.StatusStripVisible = this.IsStatusStripVisible();
            this.InstallToolbarIfAvailable(this.m_PanelRoot);

            var _design_min_size = this.GetDesignedMinSizeOfClients();
            var _design_max_size = this.GetDesignedMaxSizeOfClients();
            // reset window size by client size if exists
            if (!_design_min_size.IsEmpty)
            {
                // Equal minimum and maximum sizes, such as 400x300 for both, mean a fixed-size
                // client. IsSizable is then false, so Show gives a FixedSingle border and no
                // maximize box.
                this.IsSizable = (_design_min_size != _design_max_size);
                this.Size = _design_min_size;
            }

            this.m_PanelRoot.ResumeLayout(false);
            this.m_PanelRoot.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Methods

        /// <summary>
        /// These are marked as compile errors so that code holding an ExtServerWin cannot call the
        /// base display methods and bypass the border and taskbar setup in Show(owner, nonModal).
        /// </summary>
        [Obsolete("Don't use this", true)]
        public new void Show()
        {
            throw Exceptions.Unreachable;
        }

        [Obsolete("Don't use this", true)]
        public new DialogResult ShowDialog()
        {
            throw Exceptions.Unreachable;
        }

        [Obsolete("Don't use this", true)]
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            throw Exceptions.Unreachable;
        }

        public void Show(IWin32Window owner)
        {
            this.Show(owner, null);
        }

        /// <summary>
        /// With nonModal null, the window is modeless only if every client is NonModal, and an
        /// empty client list also counts as modeless. Modeless display returns DialogResult.None at
        /// once, while modal display blocks and returns the dialog's result.
        /// </summary>
        public DialogResult Show(IWin32Window owner, bool? nonModal)
        {
            var _status = DialogResult.None;

            if (!nonModal.HasValue)
            {
                nonModal = this.Clients.All(_client => _client.NonModal);
            }

            if (nonModal.Value)
            {
                this.ShowInTaskbar = true;
                this.MaximizeBox = this.IsSizable;
                this.FormBorderStyle = this.IsSizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;

                base.Show(owner);
            }
            else
            {
                this.ShowInTaskbar = true;
                this.MaximizeBox = this.IsSizable;
                this.FormBorderStyle = this.IsSizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
                _status = base.ShowDialog(owner);
            }

            return _status;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Clients are suspended on every close. Only a user close is cancelled and turned into
        /// Hide; other close reasons let the form close.
        /// </summary>
        private void ExtServerWin_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SuspendClients();
            if (e.CloseReason is CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
            }
        }

        private void ExtServerWin_Load(object sender, EventArgs e)
        {
            this.GetReadyClients();
        }

        #endregion

        #region Auto-generated

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExtServerWin));
            this.m_PanelRoot = new Panel();
            this.m_ToolTip = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // m_PanelRoot
            // 
            this.m_PanelRoot.Dock = DockStyle.Fill;
            this.m_PanelRoot.Location = new Point(0, 0);
            this.m_PanelRoot.Name = "m_PanelRoot";
            this.m_PanelRoot.Size = new System.Drawing.Size(624, 420);
            this.m_PanelRoot.TabIndex = 2;
            // 
            // ExtServerWin
            // 
            this.ClientSize = new System.Drawing.Size(624, 442);
            this.Controls.Add(this.m_PanelRoot);
            this.Name = "ExtServerWin";
            this.Text = "ExtServerWin";
            this.FormClosing += new FormClosingEventHandler(this.ExtServerWin_FormClosing);
            this.Load += new EventHandler(this.ExtServerWin_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
