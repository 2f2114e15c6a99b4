using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library.GUI;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions.ModelGauge;

/// <summary>
/// The Chart tab: the bits of group "CHART" over time, one line each, every line scaled to its
/// own range and listed in the legend with its latest value. SyncUp takes a point after each read,
/// at most ChartPointPerMinute points a minute, and keeps the last ChartMaxPoint points.
/// </summary>
internal class ChartPage : TelneVoUserControlBase
{
    private class Series
    {
        public Bit Bit;
        public readonly List<double> Points = new List<double>();
        public string Latest = "";
    }

    private static readonly Color[] s_Colors = { MaximColors.ADIBlue, Color.OrangeRed, Color.ForestGreen, Color.DarkViolet, Color.Goldenrod, Color.Teal };

    private readonly List<Series> m_Series = new List<Series>();
    private DateTime m_LastPoint = DateTime.MinValue;

    public ChartPage()
    {
        DoubleBuffered = true;
        BackColor = Color.White;
        HAL.Ready += onHALReady;
    }

    public int ChartMaxPoint { get; set; } = 600;

    public int ChartPointPerMinute { get; set; } = 60;

    /// <summary>
    /// Takes a point of every charted bit's present value, unless the last point is newer than
    /// a ChartPointPerMinute share of a minute.
    /// </summary>
    public void SyncUp()
    {
        var now = DateTime.Now;
        if ((now - m_LastPoint).TotalMilliseconds < 60000.0 / Math.Max(ChartPointPerMinute, 1))
            return;
        m_LastPoint = now;

        foreach (var series in m_Series)
        {
            var humanValue = series.Bit.DecodedBitValueToHumanValue();
            var value = humanValue ?? series.Bit.IntValue;
            series.Points.Add(value);
            if (series.Points.Count > ChartMaxPoint)
                series.Points.RemoveRange(0, series.Points.Count - ChartMaxPoint);
            series.Latest = humanValue.HasValue
                ? value.ToString("F3") + " " + series.Bit.ValueFormulaUnit()
                : IBitwiseOperableExtension.GetBitValueHexString(series.Bit, series.Bit.IntValue);
        }
        Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            HAL.Ready -= onHALReady;
        base.Dispose(disposing);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        var plot = Rectangle.FromLTRB(10, 10, Math.Max(11, ClientSize.Width - 220), Math.Max(11, ClientSize.Height - 10));

        using (var framePen = new Pen(Color.Gray))
            g.DrawRectangle(framePen, plot);

        for (int i = 0; i < m_Series.Count; i++)
        {
            var series = m_Series[i];
            var color = s_Colors[i % s_Colors.Length];
            using (var brush = new SolidBrush(color))
                g.DrawString(series.Bit.Name + "  " + series.Latest, Font, brush, plot.Right + 10, plot.Top + i * 18);

            if (series.Points.Count < 2)
                continue;
            var min = series.Points.Min();
            var span = Math.Max(series.Points.Max() - min, 1e-9);
            var step = (float)plot.Width / Math.Max(ChartMaxPoint - 1, 1);
            var points = series.Points.Select((_value, _index) => new PointF(
                plot.Left + _index * step,
                (float)(plot.Bottom - (_value - min) / span * plot.Height))).ToArray();
            using (var pen = new Pen(color, 1.5f))
                g.DrawLines(pen, points);
        }
    }

    private void onHALReady(object sender, EventArgs e)
    {
        m_Series.Clear();
        m_Series.AddRange(HAL.GroupBits("CHART").Select(_bit => new Series { Bit = _bit }));
        m_LastPoint = DateTime.MinValue;
        Invalidate();
    }
}
