/*
 * Treats several bits as one integer field whose parts are stored in a chosen order, most or least
 * significant first. Reads build one value by shifting each part's value in. Writes split a value
 * across the parts. The reset value exists only when every part has one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    public class OrderedBitTuple : BitTuple
    {
        public enum Order
        {
            MSBFirst,
            LSBFirst,
        }

        /// <summary>
        /// Tells which end base.Bits starts with. BitsMSBFirst and BitsLSBFirst reverse the stored
        /// order as needed, so Bits always yields base.Bits in its stored order.
        /// </summary>
        private Order m_Order;

        public override IEnumerable<Bit> Bits
        {
            get { return (m_Order == Order.MSBFirst) ? BitsMSBFirst : BitsLSBFirst; }
        }

        public override int IntValue
        {
            get
            {
                return getFromEachBit(_bit => _bit.IntValue);
            }
            set
            {
                setToEachBit(value, (_bit, _val) => { _bit.IntValue = _val; });
            }
        }
        public override bool   HasSignBit { get { return Bits.Any(_bit => _bit.HasSignBit); } }
        public override int    BitShift   { get { return 0; } }

        public override int OvrMask
        {
            get
            {
                return getFromEachBit(_bit => _bit.OvrMask);
            }
            set
            {
                setToEachBit(value, (_bit, _val) => { _bit.OvrMask = _val; });
            }
        }
        public override int OvrValue
        {
            get { return getFromEachBit(_bit => _bit.OvrValue); }
            set { setToEachBit(value, (_bit, _val) => { _bit.OvrValue = _val; }); }
        }

        public override int? ResetValue
        {
            get
            {
                // Any part without a reset value makes the combined reset value null.
                if (Bits.Any(_bit => _bit.ResetValue == null)) return null;
                return getFromEachBit(_bit => _bit.ResetValue.Value);
            }
        }
        public override AttrCollection Attrs
        {
            get
            {
                throw Exceptions.TBD;
            }
        }

        public IEnumerable<Bit> BitsMSBFirst { get { return (m_Order == Order.MSBFirst) ? base.Bits : base.Bits.Reverse(); } }
        public IEnumerable<Bit> BitsLSBFirst { get { return (m_Order == Order.LSBFirst) ? base.Bits : base.Bits.Reverse(); } }

        public OrderedBitTuple(string displayName, IEnumerable<ValueDescriptor> valueDescriptors, Order order, params Bit[] bits)
            : base(displayName, valueDescriptors, bits)
        {
            m_Order = order;
        }

        /// <summary>
        /// Walks the parts from most significant, shifting the total left by each part's length
        /// before OR-ing in its value. For example, parts 0x3 then 0x5, each 4 bits long, give
        /// 0x35.
        /// </summary>
        private int getFromEachBit(Func<Bit, int> get)
        {
            var value = 0;
            foreach (var bit in BitsMSBFirst)
            {
                value <<= bit.BitLength;
                value  |= get(bit);
            }
            return value;
        }
        /// <summary>
        /// Walks the parts from least significant, handing each the remaining value and then
        /// shifting it right by that part's length. For 0x35 over two 4-bit parts, the low part
        /// receives 0x35, higher bits included, and the high part receives 0x3.
        /// </summary>
        private void setToEachBit(int init, Action<Bit, int> set)
        {
            foreach (var bit in BitsLSBFirst)
            {
                set(bit, init);
                init >>= bit.BitLength;
            }
        }
    }
}
