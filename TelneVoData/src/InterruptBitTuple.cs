/*
 * Groups an interrupt's status, mask and clear bits into one tuple, kept in that order with no
 * value descriptors. It also holds the number each of the three fields is given to raise, enable
 * or clear the interrupt.
 */
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    public class InterruptBitTuple : BitTuple
    {
        /// <summary>
        /// Positions 0, 1 and 2 of the base bits. ElementAtOrDefault gives null for a position with
        /// no bit, and the name and description properties then give null rather than throwing.
        /// </summary>
        public Bit IntBit  { get { return Bits.ElementAtOrDefault(0); } }
        public Bit MaskBit { get { return Bits.ElementAtOrDefault(1); } }
        public Bit ClrBit  { get { return Bits.ElementAtOrDefault(2); } }
        /// <summary>
        /// All three values default to 1 and can only be set by the constructor.
        /// </summary>
        public int IntVal  { get; private set; }
        public int MaskVal { get; private set; }
        public int ClrVal  { get; private set; }

        public string IntBitName  { get { return (IntBit  == null) ? null : IntBit.Name;        } }
        public string IntBitDesc  { get { return (IntBit  == null) ? null : IntBit.Description; } }
        public string MaskBitName { get { return (MaskBit == null) ? null : MaskBit.Name;        } }
        public string MaskBitDesc { get { return (MaskBit == null) ? null : MaskBit.Description; } }
        public string ClrBitName  { get { return (ClrBit  == null) ? null : ClrBit.Name;        } }
        public string ClrBitDesc  { get { return (ClrBit  == null) ? null : ClrBit.Description; } }

        /// <param name="intVal">Set value to Interrupt field to activate interrupt.</param>
        /// <param name="maskVal">Set value to Interrupt Mask field to activate interrupt.</param>
        /// <param name="clrVal">Set value to Interrupt Clear field to clear interrupt.</param>
        public InterruptBitTuple(string displayName, Bit intBit, Bit maskBit, Bit clrBit, int intVal = 1, int maskVal = 1, int clrVal = 1)
            : base(displayName, null, intBit, maskBit, clrBit)
        {
            IntVal = intVal;
            MaskVal = maskVal;
            ClrVal = clrVal;
        }
    }
}
