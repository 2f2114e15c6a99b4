/*
 * Status boxes that reuse the general bit and register boxes with fixed base settings and label
 * their read button Refresh.
 */
using System.Collections.Generic;

using TelneVo.Data;

namespace TelneVo.Extensions
{
    public class StatusBitBox : GeneralTypeBitBox
    {
        /// <summary>
        /// Only the property and the data items vary per instance. The null first argument and all
        /// four flags are fixed.
        /// </summary>
        public StatusBitBox(
            UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems
        ) : base(
            null, false, false,
            property, extUIDataItems,
            false, false
        )
        {
            ReadButtonText = "Refresh";
        }
    }

    public class StatusRegBox : GeneralTypeRegBox
    {
        public StatusRegBox(
            UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems
        ) : base(
            null, false, false,
            property, extUIDataItems,
            false, false
        )
        {
            ReadButtonText = "Refresh";
        }
    }
}
