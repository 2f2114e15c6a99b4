/*
 * Builds an interrupt bit panel from three named data items: an interrupt register, plus mask and
 * clear registers when present. Each interrupt bit is paired with the mask and clear bits at its
 * start index and connected with each register's mask value. Per-bit failures are collected and
 * checked together before the panel is installed.
 */
using TelneVo.Data;
using TelneVo.Library;
using System;
using System.Collections.Generic;

namespace TelneVo.Extensions
{
    public class InterruptRegBox : InterruptTypeBitBox
    {
        public InterruptRegBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems) : base(property, extUIDataItems)
        {
        }

        protected override void Initialize(IEnumerable<ExtUIDataItem> extUIDataItems)
        {
            List<Exception> exceptions = new List<Exception>();

            var interruptRegister = extUIDataItems.NamedSingle("INTREG");
            var maskRegister = extUIDataItems.NamedSingle("MASKREG");
            var clearRegister = extUIDataItems.NamedSingle("CLRREG");

            // Each bit of the interrupt register's value yields one connection, whatever the mask
            // and clear registers contain.
            foreach (var bit in interruptRegister[0].ValueToRegister().Bits)
            {
                try
                {
                    string desc = "$BITDESC";
                    Data.ProgramData.Bit interruptBit = bit;
                    int interruptBitMask = interruptRegister[1].Int32Value;
                    Data.ProgramData.Bit maskBit = maskRegister?[0].ValueToRegister()[interruptBit.StartBitIndex()];
                    // With no mask register, maskBit stays null and its mask value defaults to 1;
                    // the clear register follows the same rule.
                    int maskBitMask = maskRegister is null ? 1 : maskRegister[1].Int32Value;

                    Data.ProgramData.Bit clearBit = clearRegister?[0].ValueToRegister()[interruptBit.StartBitIndex()];
                    int clearBitMask = clearRegister is null ? 1 : clearRegister[1].Int32Value;

                    this.ConnectBits(desc, interruptBit, maskBit, clearBit, interruptBitMask, maskBitMask, clearBitMask);
                }
                catch (Exception e)
                {
                    // A failing bit doesn't stop the remaining bits, so every failure surfaces
                    // together.
                    exceptions.Add(e);
                }
            }
            exceptions.ThrowIfNotEmpty();
            // Installed only after all bits are connected and the collected exceptions are
            // checked.
            this.InstallBitsPanel();
        }
    }
}
