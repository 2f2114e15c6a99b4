using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace TelneVo.Library.GUI;

/// <summary>
/// A numeric up-down for whole numbers: Value is an int.
/// </summary>
public class IntegerUpDown : NumericUpDown
{
    private bool m_Setting;

    public IntegerUpDown()
    {
        this.DecimalPlaces = 0;
    }

    /// <summary>
    /// A number typed but not yet taken counts, as on .NET (Mono's Value leaves it out); a value
    /// outside Minimum and Maximum is set to the nearer of the two. While a value set in code raises
    /// ValueChanged, the old text does not count (Mono updates the text after the event).
    /// </summary>
    [DefaultValue(0)]
    public new int Value
    {
        get
        {
            var style = this.Hexadecimal ? NumberStyles.HexNumber : NumberStyles.Integer | NumberStyles.AllowThousands;
            if (!m_Setting && int.TryParse(this.Text, style, CultureInfo.CurrentCulture, out int typed) && typed != base.Value)
                this.Value = typed;
            return (int)base.Value;
        }
        set
        {
            m_Setting = true;
            try { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); }
            finally { m_Setting = false; }
        }
    }

    /// <summary>
    /// Whether thousands are separated in the shown number.
    /// </summary>
    [DefaultValue(false)]
    public bool Thousands
    {
        get { return this.ThousandsSeparator; }
        set { this.ThousandsSeparator = value; }
    }
}
