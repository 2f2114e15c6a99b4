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
        /// <summary>The items given with a name ("K=V").</summary>
        public static IEnumerable<ExtUIDataItem> Named(this IEnumerable<ExtUIDataItem> items)
        {
            return items.Where(_item => _item.IsNamed);
        }
        /// <summary>The items given without a name, known by position only.</summary>
        public static IEnumerable<ExtUIDataItem> NoNamed(this IEnumerable<ExtUIDataItem> items)
        {
            return items.Where(_item => !_item.IsNamed);
        }
        /// <summary>The items named name, without regard to case.</summary>
        public static IEnumerable<ExtUIDataItem> Named(this IEnumerable<ExtUIDataItem> items, string name)
        {
            return items.Named().Where(_item => _item.Name.InsensitivelyEquals(name));
        }
        /// <summary>The value of the child named name; fallback when there is no such child.</summary>
        public static string ValueOrDefaultOfChild(this ExtUIDataItem item, string name, string fallback)
        {
            var child = item[name];
            return (child == null) ? fallback : child.Value;
        }
        /// <summary>The value of the child named name as a number; fallback when there is no such child.</summary>
        public static int Int32ValueOrDefaultOfChild(this ExtUIDataItem item, string name, int fallback)
        {
            var child = item[name];
            return (child == null) ? fallback : child.Int32Value;
        }
        /// <summary>The item's children; none when item is null.</summary>
        public static IEnumerable<ExtUIDataItem> ChildrenOrEmpty(this ExtUIDataItem item)
        {
            return (item == null) ? Enumerable.Empty<ExtUIDataItem>() : item.Children;
        }
        /// <summary>The one item named name, without regard to case; null when none is.</summary>
        public static ExtUIDataItem NamedSingle(this IEnumerable<ExtUIDataItem> items, string name)
        {
            return items.Named().SingleOrDefault(_item => _item.Name.InsensitivelyEquals(name));
        }
        /// <summary>The ext-UI data of a search result, without their IDs.</summary>
        public static IEnumerable<ExtUIData> Values(this IEnumerable<KeyValuePair<string, ExtUIData>> pairs)
        {
            return pairs.Select(_pair => _pair.Value);
        }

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
