/*
 * Draws a temperature bar chart. The X axis holds four temperature breakpoints, and the Y axis
 * holds a percentage for each of the three bands between them, coloured cool, room and hot. Two
 * groups of named bits drive these values. Each bind replaces the previous set, copies the bits'
 * current decoded values onto the axis entries of the same name, and then listens for changes.
 * Each change event hands the same update to BestInvokeAsync, which refreshes the axis and
 * invalidates the chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions.ModelGauge
{
    internal class JEITABarChart : BarChart
    {
        static readonly Color CoolColor = WelrevexColors.Warning;
        static readonly Color RoomColor = WelrevexColors.GoOrOkStatus;
        static readonly Color HotColor = WelrevexColors.Error;

        public const string TempAttrKey = "TEMP";

        Library.PublicStringIndexedDictionaryType<Bit> m_TempBits = new Library.PublicStringIndexedDictionaryType<Bit>(true);
        Library.PublicStringIndexedDictionaryType<Bit> m_DataBits = new Library.PublicStringIndexedDictionaryType<Bit>(true);

        public JEITABarChart():base()
        {
            this.AxisX.ValueFormat = "0";
            this.AxisX.ValueUnit = "°C";

            this.AxisY.ValueFormat = "0";
            this.AxisY.ValueUnit = "%";

            // These defaults show until bits are bound. Keys T1 to T4 must match the names of the
            // bits passed to BindTemperatureBits.
            this.AxisX.Data.SetValue("T1", new XData { Value = 0 }, true);
            this.AxisX.Data.SetValue("T2", new XData { Value = 10 }, true);

            // (10.0°C ~ 45.0°C range) - room area
            this.AxisX.Data.SetValue("T3", new XData { Value = 45 }, true);

            this.AxisX.Data.SetValue("T4", new XData { Value = 55 }, true);

            // Each Y key names the band between two X points. For example, "T2~T3" spans 10 to 45
            // and defaults to 100%. Data bits must use these exact names.
            this.AxisY.Data.SetValue("T1~T2", new YData(CoolColor) { Value = 50 }, true);
            this.AxisY.Data.SetValue("T2~T3", new YData(RoomColor) { Value = 100 }, true);
            this.AxisY.Data.SetValue("T3~T4", new YData(HotColor) { Value = 50 }, true);
        }

        public void BindTemperatureBits(IEnumerable<KeyValuePair<string, Bit>> tempBits)
        {
            // The listener is taken off the old bits before clearing, so replaced bits no longer
            // trigger updates.
            this.m_TempBits.Values.RemoveValueChangedListener(this.onTempBitValueChanged);
            this.m_TempBits.Clear();
            this.m_TempBits.SetValues(tempBits, true);

            // Values are pushed once before listening, so the chart matches the bits at once.
            this.handleBindedBitValueChanged(this.m_TempBits, this.AxisX);
            this.m_TempBits.Values.AddValueChangedListener(this.onTempBitValueChanged);
        }

        public void BindDataBits(IEnumerable<KeyValuePair<string, Bit>> dataBits)
        {
            this.m_DataBits.Values.RemoveValueChangedListener(this.onDataBitValueChanged);
            this.m_DataBits.Clear();
            this.m_DataBits.SetValues(dataBits, true);

            this.handleBindedBitValueChanged(this.m_DataBits, this.AxisY);
            this.m_DataBits.Values.AddValueChangedListener(this.onDataBitValueChanged);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.m_TempBits.Values.RemoveValueChangedListener(this.onTempBitValueChanged);
                this.m_TempBits.Clear();
                this.m_DataBits.Values.RemoveValueChangedListener(this.onDataBitValueChanged);
                this.m_DataBits.Clear();
            }
        }

        private void handleBindedBitValueChanged<TAxisData>(IEnumerable<KeyValuePair<string, Bit>> bits, Axis<TAxisData> axis)
            where TAxisData : AxisData
        {
            // The unit is taken from the first bit only. An empty set makes First() throw.
            axis.ValueUnit = bits.First().Value.ValueFormulaUnit();

            // The loop walks the axis keys, not the bits. Extra bits are ignored, and a missing
            // one throws KeyNotFoundException.
            foreach (var dataName in axis.Data.Keys)
            {
                Bit dataBit = bits.ValueOf(dataName);
                if (dataBit == null)
                {
                    throw Exceptions.New<KeyNotFoundException>("\"{0}\" bit is not found.", dataName);
                }

                axis.Data[dataName].Value = dataBit.DecodedBitValueToHumanValue().Value;
            }

            this.Invalidate();
        }

        private void onTempBitValueChanged(object sender, EventArgs e)
        {
            // The update goes through BestInvokeAsync rather than running directly in the handler.
            this.BestInvokeAsync(new Action<Library.PublicStringIndexedDictionaryType<Bit>, Axis<XData>>(this.handleBindedBitValueChanged), this.m_TempBits, this.AxisX);
        }

        private void onDataBitValueChanged(object sender, EventArgs e)
        {
            this.BestInvokeAsync(new Action<Library.PublicStringIndexedDictionaryType<Bit>, Axis<YData>>(this.handleBindedBitValueChanged), this.m_DataBits, this.AxisY);
        }
    }
}
