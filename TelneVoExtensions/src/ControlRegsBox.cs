/*
 * Register-group box that hands a property and its data items to GeneralTypeRegBox, with the last
 * two flags set opposite to StatusRegsBox.
 */
namespace TelneVo.Extensions
{
    using System.Collections.Generic;
    using TelneVo.Data;

    public class ControlRegsBox : GeneralTypeRegBox
    {
        #region Constructor Overloading

        public ControlRegsBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
            : base(false, false, false, property, extUIDataItems, false, true)
        { }

        #endregion // Constructor Overloading
    }
}
