using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// A chart of side-by-side bars. AxisX holds the bar edges in order: bar n spans from the n-th to
/// the (n+1)-th X value, and its height is the n-th Y value, drawn in that Y data's colour. Both
/// axes label their values with ValueFormat and ValueUnit.
/// </summary>
internal class BarChart : TelneVoUserControlBase
{
    /// <summary>
    /// One value of an axis.
    /// </summary>
    public class AxisData
    {
        public double Value { get; set; }
    }

    /// <summary>
    /// A bar edge.
    /// </summary>
    public class XData : AxisData
    {
    }

    /// <summary>
    /// A bar height, with the bar's colour.
    /// </summary>
    public class YData : AxisData
    {
        public Color Color { get; private set; }

        public YData(Color color)
        {
            Color = color;
        }
    }

    /// <summary>
    /// The values of an axis by name, in the order added, and how they are labelled.
    /// </summary>
    public class Axis<TAxisData> where TAxisData : AxisData
    {
        public PublicStringIndexedDictionaryType<TAxisData> Data { get; } = new PublicStringIndexedDictionaryType<TAxisData>(true);
        public string ValueFormat { get; set; } = "F0";
        public string ValueUnit { get; set; } = "";

        public string Label(double value) => value.ToString(ValueFormat) + ValueUnit;
    }

    public Axis<XData> AxisX { get; } = new Axis<XData>();
    public Axis<YData> AxisY { get; } = new Axis<YData>();

    public BarChart()
    {
        DoubleBuffered = true;
        BackColor = Color.White;
        Size = new Size(946, 114);
    }

    /// <summary>
    /// The plot area: the client area less room for the axis labels.
    /// </summary>
    protected Rectangle Domain => Rectangle.FromLTRB(60, 8, Math.Max(61, ClientSize.Width - 20), Math.Max(9, ClientSize.Height - 20));

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        var xs = AxisX.Data.Values.Where(_data => _data != null).Select(_data => _data.Value).ToArray();
        var ys = AxisY.Data.Values.Where(_data => _data != null).ToArray();
        if (xs.Length < 2 || ys.Length == 0)
            return;

        var domain = Domain;
        var xMin = xs.Min();
        var xSpan = Math.Max(xs.Max() - xMin, 1e-9);
        var yMax = Math.Max(ys.Max(_data => _data.Value), 1e-9);
        Func<double, float> toX = _value => (float)(domain.Left + (_value - xMin) / xSpan * domain.Width);
        Func<double, float> toY = _value => (float)(domain.Bottom - _value / yMax * domain.Height);

        var g = e.Graphics;
        using (var axisPen = new Pen(Color.Gray))
        using (var textBrush = new SolidBrush(ForeColor))
        {
            g.DrawLine(axisPen, domain.Left, domain.Bottom, domain.Right, domain.Bottom);
            g.DrawLine(axisPen, domain.Left, domain.Top, domain.Left, domain.Bottom);

            for (int i = 0; i < ys.Length && i + 1 < xs.Length; i++)
            {
                float left = toX(xs[i]), right = toX(xs[i + 1]), top = toY(ys[i].Value);
                using (var brush = new SolidBrush(ys[i].Color))
                    g.FillRectangle(brush, left, top, Math.Max(right - left, 0), domain.Bottom - top);
                var label = AxisY.Label(ys[i].Value);
                var size = g.MeasureString(label, Font);
                g.DrawString(label, Font, textBrush, (left + right - size.Width) / 2, Math.Max(top - size.Height, 0));
            }

            foreach (var x in xs.Distinct())
            {
                var label = AxisX.Label(x);
                var size = g.MeasureString(label, Font);
                g.DrawString(label, Font, textBrush, toX(x) - size.Width / 2, domain.Bottom + 2);
            }
            g.DrawString(AxisY.Label(yMax), Font, textBrush, 2, domain.Top);
        }
    }
}
