using System;
using System.ComponentModel;
using System.Linq;

namespace TelneVo.Library.GUI;

/// <summary>
/// A combo box for a number of BitLength bits, shown as hex with "0x" ("0xFF"). Up to 8 bits the
/// list holds every value; wider numbers are typed. Typed text that is no number or does not fit
/// in BitLength leaves SelectedNumber as it was and is put back when the box is left.
/// </summary>
public class ByteComboBox : ComboBox
{
    private int m_BitLength = 8;
    private int m_SelectedNumber;

    public ByteComboBox()
    {
        fillItems();
    }

    /// <summary>
    /// Width of the number in bits; a change cuts SelectedNumber to the new width.
    /// </summary>
    [DefaultValue(8)]
    public int BitLength {
        get { return m_BitLength; }
        set {
            m_BitLength = value;
            fillItems();
            SelectedNumber = m_SelectedNumber;
        }
    }

    [DefaultValue(0)]
    public int SelectedNumber {
        get { return m_SelectedNumber; }
        set {
            m_SelectedNumber = value.GetMasked(m_BitLength);
            Text = format(m_SelectedNumber);
        }
    }

    protected override void OnTextChanged(EventArgs e) {
        if (Text.TryConvertSigned(out int number) && number >= 0 && number == number.GetMasked(m_BitLength)) {
            m_SelectedNumber = number;
        }
        base.OnTextChanged(e);
    }

    protected override void OnLeave(EventArgs e) {
        Text = format(m_SelectedNumber);
        base.OnLeave(e);
    }

    private string format(int number) {
        return number.HexStringPrefixed0x(m_BitLength);
    }

    private void fillItems() {
        Items.Clear();
        if (m_BitLength <= 8) {
            Items.AddRange(Enumerable.Range(0, 1 << m_BitLength).Select(format).ToArray<object>());
        }
    }
}
