namespace TelneVo.Extensions
{
    using System.Collections.Generic;
    using TelneVo.Data;

    public class StatusRegsBox : GeneralTypeRegBox
    {
        #region Constructor Overloading

        public StatusRegsBox(UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
            : base(false, false, false, property, extUIDataItems, true, false)
        {
            // For this box the read action is labelled "Refresh" instead of the default text.
            this.ReadButtonText = "Refresh";
        }

        #endregion // Constructor Overloading
    }
}
