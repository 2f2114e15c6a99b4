using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// A dial with up to two hands, each bound to a bit. A hand points at the bit's raw value within
/// its bit width (0 at the left end of the arc, all ones at the right end); the dial's labels show
/// the bit's decoded value in ValueLabelFormat with its formula unit. The first bound hand is the
/// primary one, the second the secondary one. Values are taken by SyncUpBindedBits.
/// </summary>
internal class BitRadialGauge : TelneVoUserControlBase
{
    private class Hand
    {
        public string Name;
        public ProgramData.Bit Bit;
        public double Fraction;
        public string Label = "";
    }

    private readonly List<Hand> m_Hands = new List<Hand>();
    private string m_Title = "";

    public BitRadialGauge()
    {
        DoubleBuffered = true;
        BackColor = Color.White;
        Size = new Size(114, 114);
    }

    public string Title
    {
        get { return m_Title; }
        set { m_Title = value ?? ""; Invalidate(); }
    }

    /// <summary>
    /// Numeric format of the value labels, e.g. "F3".
    /// </summary>
    public string ValueLabelFormat { get; set; } = "F0";

    public string PrimaryHandName => m_Hands.ElementAtOrDefault(0)?.Name;

    public string SecondaryHandName => m_Hands.ElementAtOrDefault(1)?.Name;

    /// <summary>
    /// Binds bit to the hand named handName; a dial takes two hands, and binding a held name
    /// rebinds that hand. With syncUp the hand takes the bit's value at once.
    /// </summary>
    public void BindGaugingBit(string handName, ProgramData.Bit bit, bool syncUp)
    {
        var hand = m_Hands.FirstOrDefault(_hand => _hand.Name == handName);
        if (hand == null)
        {
            if (m_Hands.Count >= 2)
                throw Exceptions.New<InvalidOperationException>("Gauge \"{0}\" has no room for hand \"{1}\".", Title, handName);
            hand = new Hand { Name = handName };
            m_Hands.Add(hand);
        }
        hand.Bit = bit;

        if (syncUp)
            SyncUpBindedBits();
    }

    /// <summary>
    /// Takes the bound bits' present values into the hands and redraws.
    /// </summary>
    public void SyncUpBindedBits()
    {
        foreach (var hand in m_Hands)
        {
            var bit = hand.Bit;
            var fullScale = (double)bit.BitMask();
            hand.Fraction = fullScale <= 0 ? 0 : (bit.IntValue & bit.BitMask()) / fullScale;

            var humanValue = bit.DecodedBitValueToHumanValue();
            hand.Label = humanValue.HasValue
                ? humanValue.Value.ToString(ValueLabelFormat) + " " + bit.ValueFormulaUnit()
                : IBitwiseOperableExtension.GetBitValueHexString(bit, bit.IntValue);
        }
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        var size = Math.Max(Math.Min(ClientSize.Width, ClientSize.Height) - 16, 10);
        var dial = new RectangleF((ClientSize.Width - size) / 2f, 14, size, size);
        var center = new PointF(dial.Left + dial.Width / 2, dial.Top + dial.Height / 2);

        using (var textBrush = new SolidBrush(ForeColor))
        using (var arcPen = new Pen(MaximColors.ADIBlue, 4))
        {
            var format = new StringFormat { Alignment = StringAlignment.Center };
            g.DrawString(Title, Font, textBrush, new RectangleF(0, 0, ClientSize.Width, 14), format);

            // The arc runs from 135 degrees (lower left) through the top to 45 degrees.
            g.DrawArc(arcPen, dial, 135, 270);

            var colors = new[] { Color.Black, Color.OrangeRed };
            for (int i = 0; i < m_Hands.Count; i++)
            {
                var angle = (135 + 270 * Math.Min(Math.Max(m_Hands[i].Fraction, 0), 1)) * Math.PI / 180;
                var length = dial.Width / 2 * (i == 0 ? 0.85f : 0.65f);
                using (var handPen = new Pen(colors[i], 2))
                    g.DrawLine(handPen, center, new PointF(center.X + (float)Math.Cos(angle) * length, center.Y + (float)Math.Sin(angle) * length));

                using (var labelBrush = new SolidBrush(colors[i]))
                    g.DrawString(m_Hands[i].Label, Font, labelBrush, new RectangleF(0, center.Y + dial.Height / 6 + i * 14, ClientSize.Width, 14), format);
            }
        }
    }
}
