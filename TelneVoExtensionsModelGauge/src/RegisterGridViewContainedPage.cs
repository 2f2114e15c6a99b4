using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// A ModelGauge tab page: an add-ons panel on top (hidden while AddOnsPanelHeight is 0) for the
/// page's own controls, and a register grid below it. Pages fill the grid in OnHALReady, once
/// HAL has loaded the client's ext-UI data.
/// </summary>
internal class RegisterGridViewContainedPage : TelneVoUserControlBase
{
    protected Panel m_PanelAddOns;
    private RegisterGridView m_RegisterGridView;

    /// <summary>
    /// A Hex cell of the grid was edited and confirmed.
    /// </summary>
    public event EventHandler<RegisterGridView.HexColumnChangedEventArgs> RegisterGridViewHexColumnChanged;

    public RegisterGridViewContainedPage()
    {
        m_PanelAddOns = new Panel();
        m_PanelAddOns.Dock = DockStyle.Top;
        m_PanelAddOns.Height = 0;
        m_PanelAddOns.Visible = false;
        m_PanelAddOns.Name = "m_PanelAddOns";

        m_RegisterGridView = new RegisterGridView();
        m_RegisterGridView.Dock = DockStyle.Fill;
        m_RegisterGridView.Name = "m_RegisterGridView";
        m_RegisterGridView.HexColumnChanged += onRegisterGridViewHexColumnChanged;

        // The grid fills what the docked-top panel leaves, so it is added first.
        Controls.Add(m_RegisterGridView);
        Controls.Add(m_PanelAddOns);

        HAL.Ready += onHALReady;
    }

    /// <summary>
    /// Name of the register group the page shows; the grid carries it as its accessible name.
    /// </summary>
    public string RegisterGridViewGroup
    {
        get { return m_RegisterGridView.AccessibleName; }
        set { m_RegisterGridView.AccessibleName = value; }
    }

    /// <summary>
    /// Height of the add-ons panel; 0 hides it.
    /// </summary>
    public int AddOnsPanelHeight
    {
        get { return m_PanelAddOns.Height; }
        set
        {
            m_PanelAddOns.Height = value;
            m_PanelAddOns.Visible = value > 0;
        }
    }

    public RegisterGridView RegisterGridView => m_RegisterGridView;

    /// <summary>
    /// True when the grid has no rows.
    /// </summary>
    public bool RegisterGridViewEmpty => !m_RegisterGridView.ShowingRegistersAndBits.Any();

    /// <summary>
    /// Shows elements in the grid, one row per bit: a register gives a row for each of its bits.
    /// </summary>
    protected void SetupRegisterGridView<T>(IEnumerable<T> elements) where T : class
    {
        var bits = elements.SelectMany(_element => _element is ProgramData.Register register
            ? register.Bits
            : new[] { (ProgramData.Bit)(object)_element });

        m_RegisterGridView.BeginDataSourceEdit();
        m_RegisterGridView.Clear();
        m_RegisterGridView.AddSource(bits.ToArray());
        m_RegisterGridView.EndDataSourceEdit();
    }

    /// <summary>
    /// Runs when HAL has loaded the client's ext-UI data.
    /// </summary>
    protected virtual void OnHALReady(EventArgs e)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            HAL.Ready -= onHALReady;
        base.Dispose(disposing);
    }

    private void onHALReady(object sender, EventArgs e)
    {
        OnHALReady(e);
    }

    private void onRegisterGridViewHexColumnChanged(object sender, RegisterGridView.HexColumnChangedEventArgs e)
    {
        RegisterGridViewHexColumnChanged?.Invoke(this, e);
    }
}
