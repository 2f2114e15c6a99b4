using System;
using System.Linq;
using System.Collections.Generic;
using TelneVo.Library;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    public static class ExtUIDataExtension
    {
        public static Bit ValueToBit(this ExtUIDataItem item)
        {
            // SingleOrDefault gives null when no bit parses, and throws when the value lists
            // several bits.
            return ValueToBitGroup(item).SingleOrDefault();
        }
        public static Bit[] ValueToBitGroup(this ExtUIDataItem item)
        {
            if ((item == null) || item.HasChildren())
                return new Bit[0];

            // Values joined by '|' are each parsed as a bit expression on the item's default
            // slave.
            if (item.Value.Contains("|"))
            {
                return item.Value.Split('|').Select(_expr => ProgramData.ParseBitExpression(_expr.Trim(), item.Site.DefaultSlave)).ToArray();
            }
            else
            {
                Bit parsed;
                // A single expression that does not parse gives an empty group rather than an
                // error.
                if (!ProgramData.TryParseBitExpression(item.Value, out parsed, item.Site.DefaultSlave))
                    return new Bit[0];
                return new[] { parsed };
            }
        }

        public static Register ValueToRegister(this ExtUIDataItem item)
        {
            if (item.HasChildren())
                return null;

            Register parsed;
            // A value that does not parse gives null.
            if (!ProgramData.TryParseRegisterExpression(item.Value, out parsed, item.Site.DefaultSlave))
                return null;

            return parsed;
        }
        public static Register[] ValueToRegisters(this ExtUIDataItem item)
        {
            Register[] registers;
            if ((item == null) || item.HasChildren())
                return new Register[0];

            // A value that does not parse as a register range gives an empty array.
            if (!ProgramData.TryParseRegisterRangeExpression(item.Value, out registers, item.Site.DefaultSlave))
                return new Register[0];
            return registers;
        }

        /// <summary>
        /// Items without a bit are skipped. Items whose value lists several bits make ValueToBit
        /// throw.
        /// </summary>
        public static IEnumerable<Bit> ValueToBit(this IEnumerable<ExtUIDataItem> items)
        {
            foreach (var item in items)
            {
                var bit = item.ValueToBit();
                if (bit != null) yield return bit;
            }
        }
    }
}
