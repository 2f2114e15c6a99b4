using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data
{
    public static class ProgramDataBitExtension
    {
        /// <summary>
        /// The name its value descriptor gives the bit's present value, e.g. "Reset"; null when the
        /// value has no name. Without nameOnly the hex value leads, e.g. "0x1 = Reset".
        /// </summary>
        public static string DecodedBitValueToHumanValueString(this ProgramData.Bit bit, bool nameOnly)
        {
            var name = bit.ValueDescriptor == null ? null : bit.ValueDescriptor.NameOf(bit.IntValue);
            // A formula bit is named by its value in units, e.g. "3.750 mV".
            var humanValue = bit.DecodedBitValueToHumanValue();
            if (name == null && humanValue.HasValue)
                name = (humanValue.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " " + bit.ValueFormulaUnit()).Trim();
            if (nameOnly || name == null) return name;
            return IBitwiseOperableExtension.GetBitValueHexString(bit, bit.IntValue) + " = " + name;
        }

        /// <summary>
        /// The bit's value in units by its value descriptor's formula (a SIGNBIT bit counts as
        /// signed); null when it has no formula.
        /// </summary>
        public static double? DecodedBitValueToHumanValue(this ProgramData.Bit bit)
        {
            if (bit.ValueDescriptor == null || !bit.ValueDescriptor.HasFormula) return null;
            var value = bit.IntValue & bit.BitMask();
            if (bit.HasSignBit && bit.BitLength < 32 && (value & (1 << (bit.BitLength - 1))) != 0)
                value -= 1 << bit.BitLength;
            return bit.ValueDescriptor.Evaluate(value);
        }

        /// <summary>
        /// The unit of the bit's value formula; empty when there is none.
        /// </summary>
        public static string ValueFormulaUnit(this ProgramData.Bit bit)
            => (bit.ValueDescriptor == null) ? "" : bit.ValueDescriptor.FormulaUnit;

        public static bool ValueDescriptionAvailable(this ProgramData.Bit bit)
            => bit.ValueDescriptor != null;

        public static void RemoveValueChangedListener(this IEnumerable<ProgramData.Bit> bits, System.EventHandler handler)
        {
            bits.Registers().ForEach(_register => _register.ValueChanged -= handler);
        }

        #region ValueDirty
        public static void SetValueDirty(this IEnumerable<ProgramData.Bit> bits, bool dirty)
        {
            // A null or empty set leaves every register unchanged.
            if (bits.NullOrEmpty()) return;

            // OR sets only this bit's positions in its register's BufferXOR and AND with the
            // complement clears only them, so other bits sharing the register keep their state.
            // With mask 0x0C and BufferXOR 0x01, marking gives 0x0D and clearing gives 0x01.
            if (dirty)
                bits.
                    ForEach(_bit => _bit.Register.BufferXOR |= _bit.ShiftedBitMask());
            else
                bits.
                    ForEach(_bit => _bit.Register.BufferXOR &= ~_bit.ShiftedBitMask());
        }
        #endregion

        #region NonBurst
        public static void NonBurstReadDev
            (this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var readables = bits.Readable();
            var registers = readables.Registers();
            // One mask per register, in the same order as the registers. It covers only the chosen
            // bits, so the device access is limited to them.
            var bitMasks = registers.Select(_register => readables.ChildrenOf(_register).BitMask());

            registers.
                NonBurstMaskedReadDev(bitMasks, progressCallback);
        }

        public static void NonBurstWriteDev
            (this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var writeables = bits.Writeable();
            var registers = writeables.Registers();
            var bitMasks = registers.Select(_register => writeables.ChildrenOf(_register).BitMask());

            registers.
                NonBurstMaskedWriteDev(bitMasks, progressCallback);
        }
        #endregion

        #region Reset
        /// <summary>
        /// Bits will turn dirty as changed on Reset, that's because bit changing don't write into firmware in time immediately. Write dirty data after Reset if possible
        /// </summary>
        public static void NonBurstResetDev(this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            // Materialized so the values assigned and the bits written afterwards are the same
            // set.
            var resetables = bits.Resetable().ToArray();
            // The value-changed tap and its one-time flag stay in place until both the assignments
            // and the device write finish.
            using (var onTimeFlag = resetables.ValueChangedEventTap().GetOneTimeFlag(null)) {
                foreach (var resetable in resetables)
                    resetable.IntValue = resetable.ResetValue.Value;

                // Without a connection, the reset values stay only in memory.
                if (Cmod.CmodComm.Current.IsConnected) resetables.NonBurstWriteDev(progressCallback);
            }
        }

        public static void BurstReadDev(this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var readables = bits.Readable();
            var registers = readables.Registers();
            var bitMasks = registers.Select(_register => readables.ChildrenOf(_register).BitMask());

            registers.
                BurstMaskedReadDev(bitMasks, progressCallback);
        }

        public static void BurstWriteDev(this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var writeables = bits.Writeable();
            var registers = writeables.Registers();
            var bitMasks = registers.Select(_register => writeables.ChildrenOf(_register).BitMask());

            registers.
                BurstMaskedWriteDev(bitMasks, progressCallback);
        }


        public static void BurstWithoutMaskWriteDev(this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var writeables = bits.Writeable();
            var registers = writeables.Registers();

            // No masks are passed, so whole registers are written, including bits outside the
            // given set.
            registers.
                BurstWithoutMaskWriteDev(progressCallback);
        }
        #endregion

        #region BurstReset
        /// <summary>
        /// Bits will turn dirty as changed on Reset, that's because bit changing don't write into firmware in time immediately. Write dirty data after Reset if possible
        /// </summary>
        public static void BurstResetDev(this IEnumerable<ProgramData.Bit> bits, ProgramData.IOProgressCallbackType progressCallback = null)
        {
            var resetables = bits.Resetable().ToArray();
            using (var onTimeFlag = resetables.ValueChangedEventTap().GetOneTimeFlag(null)) {
                foreach (var resetable in resetables)
                    resetable.IntValue = resetable.ResetValue.Value;

                if (Cmod.CmodComm.Current.IsConnected) resetables.BurstWriteDev(progressCallback);
            }
        }
        #endregion
    }
}
