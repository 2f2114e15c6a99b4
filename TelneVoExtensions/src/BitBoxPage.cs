/*
 * Reads, writes and resets the bits behind a layout tab's visible bit boxes, and sets which header
 * actions are offered from what those bits allow. Each button handler collects its bits, holds a
 * one-time flag from their value-changed tap and a suspend flag, clears the value override, then
 * calls the device, and shows any exception in an error box. The suspend and resume handlers mark
 * the boxes busy or not busy. A background worker repeats reads at the header's frequency, and
 * changes to any box's ButtonLock re-evaluate whether the header is enabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions
{
    internal class BitBoxPage : UIBoxPage<BitBoxPageHeader, BitBoxLayoutTab, BitBoxLayoutRow, BitBox>
    {
        public BitBoxPage(BitBoxLayoutTab layoutTab) : base(layoutTab)
        {
            // Readable and IncludeRCRegisters look at all visible bits, while Writeable and
            // Resetable look only at bits from GeneralType() boxes; each flag is true when its
            // filtered set is not empty.
            Header.Readable = LayoutTab.VisibleBitBoxes.CollectBits().Readable().NotEmpty();
            Header.Writeable = LayoutTab.VisibleBitBoxes.GeneralType().CollectBits().Writeable().NotEmpty();
            Header.Resetable = LayoutTab.VisibleBitBoxes.GeneralType().CollectBits().Resetable().NotEmpty();
            Header.IncludeRCRegisters = LayoutTab.VisibleBitBoxes.CollectBits().ClearOnRead().NotEmpty();

            // After this first evaluation, only a ButtonLock change reported by the listener below
            // recomputes Enabled.
            updateHeaderEnabledStatus();

            LayoutTab.VisibleBitBoxes.AddPropertyChangedEventListener(onBitBoxPropertyChanged);
        }

        protected override void OnReadClick(object sender, EventArgs e)
        {
            Bit[] bits = LayoutTab.VisibleBitBoxes.CollectBits().ToArray();

            // The value-changed flag wraps the try/catch, so it is still held while an error box
            // is shown; the suspend flag inside is released before the catch runs.
            using (DisposableFlag valueChangedFlag = bits.ValueChangedEventTap().GetOneTimeFlag(null))
                try
                {
                    using (DisposableFlag suspendFlag = GetSuspendOneTimeFlag())
                    {
                        bits.SetValueOvr(false);

                        // If any register's access type string contains "RB", all bits go through
                        // the burst read; otherwise every bit uses the non-burst read.
                        if (bits.Registers().Any(x => x.AccessTypeString.Contains("RB")))
                            bits.BurstReadDev(null);
                        else
                            bits.NonBurstReadDev(null);
                    }
                }
                catch (Exception exception)
                {
                    ErrMsgBox.Show(
                        FindForm(),
                        exception,
                        $"Read {LayoutTab.Name.EncloseDoubleQutoes()}");
                }
        }

        protected override void OnWriteClick(object sender, EventArgs e)
        {
            // Unlike reading, writing uses only bits from GeneralType() boxes, matching the
            // Writeable flag.
            Bit[] bits = LayoutTab.VisibleBitBoxes.GeneralType().CollectBits().ToArray();

            using (DisposableFlag valueChangedFlag = bits.ValueChangedEventTap().GetOneTimeFlag(null))
                try
                {
                    using (DisposableFlag suspendFlag = GetSuspendOneTimeFlag())
                    {
                        bits.SetValueOvr(false);

                        if (bits.Registers().Any(x => x.AccessTypeString.Contains("WB")))
                            bits.BurstWriteDev(null);
                        else
                            bits.NonBurstWriteDev(null);
                    }
                }
                catch (Exception exception)
                {
                    ErrMsgBox.Show(
                        FindForm(),
                        exception,
                        $"Write {LayoutTab.Name.EncloseDoubleQutoes()}");
                }
        }

        protected override void OnResetClick(object sender, EventArgs e)
        {
            Bit[] bits = LayoutTab.VisibleBitBoxes.GeneralType().CollectBits().ToArray();

            using (DisposableFlag valueChangedFlag = bits.ValueChangedEventTap().GetOneTimeFlag(null))
                try
                {
                    using (DisposableFlag suspendFlag = GetSuspendOneTimeFlag())
                    {
                        bits.SetValueOvr(false);
                        // Reset has no burst branch.
                        bits.NonBurstResetDev(null);
                    }
                }
                catch (Exception exception)
                {
                    ErrMsgBox.Show(
                        FindForm(),
                        exception,
                        $"Reset {LayoutTab.Name.EncloseDoubleQutoes()}");
                }
        }

        protected override void OnGeneralSuspendSuspended(object sender, EventArgs e)
        {
            // Busy is set on suspend and cleared on resume; the parent is refreshed so the change
            // is repainted.
            LayoutTab.VisibleBitBoxes.SetBusy(true);

            Parent.Refresh();
        }

        protected override void OnGeneralSuspendResumed(object sender, EventArgs e)
        {
            LayoutTab.VisibleBitBoxes.SetBusy(false);

            Parent.Refresh();
        }

        protected override void OnAutoReadWorkerDoWork(object sender, EventArgs e)
        {
            Bit[] bits;
            // Without RC registers, clear-on-read bits are removed with Except. The bit set is
            // fixed when the worker starts.
            if (Header.AutoReadIncludeRCRegisters)
                bits = LayoutTab.VisibleBitBoxes.CollectBits().ToArray();
            else
                bits = LayoutTab.VisibleBitBoxes.CollectBits().Except(LayoutTab.VisibleBitBoxes.CollectBits().ClearOnRead().ToArray()).ToArray();

            Worker worker = (Worker)sender;
            while (!worker.Aborting)
            {
                // Waits until AutoReadFreq milliseconds have passed since the last read started,
                // checking Aborting every 100 ms. For example, with a frequency of 1000, about ten
                // sleeps pass before the next read.
                while (worker.TimeStamp.AddMilliseconds(Header.AutoReadFreq) > DateTime.Now)
                {
                    if (worker.Aborting)
                        return;

                    Thread.Sleep(100);
                }

                // The timestamp is taken before the read, so the interval runs from the start of
                // one read to the start of the next.
                worker.TimeStamp = DateTime.Now;

                if (bits.Registers().Any(x => x.AccessTypeString.Contains("RB")))
                    bits.BurstReadDev((int _percentage) => !worker.Aborting);
                else
                    bits.NonBurstReadDev((int _percentage) => !worker.Aborting);
            }
        }

        private void updateHeaderEnabledStatus()
        {
            Header.Enabled = LayoutTab.VisibleBitBoxes.Where(_bitBox => !_bitBox.ButtonLock).NotEmpty();
        }

        private void onBitBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BitBox bitBox = (BitBox)sender;
            // Property changes other than ButtonLock are ignored.
            if (bitBox.CheckPropertyChanged(e.PropertyNames(), () => bitBox.ButtonLock))
                updateHeaderEnabledStatus();
        }
    }
}
