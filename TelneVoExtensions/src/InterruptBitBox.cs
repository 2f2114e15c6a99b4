/*
 * Reads interrupt entries into rows. Each unnamed item with at least four children gives a bit
 * group (interrupt, mask and clear bits in that order), the values meaning interrupt, masked and
 * clear, and an optional display name. These are handed to the typed ConnectBits, and
 * InstallBitsPanel then builds one row per connected entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions
{
  public class InterruptBitBox : InterruptTypeBitBox
  {
    public InterruptBitBox (UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
      : base (property, extUIDataItems)
      { }

    //---------------

    protected override void Initialize (IEnumerable<ExtUIDataItem> extUIDataItems)
    {
      var exceptions = new List<Exception>();

      foreach (var extUIDataItem in extUIDataItems.NoNamed())
      {
        // Items with fewer than four children are skipped and raise no error.
        if (extUIDataItem.NumberOfChildren >= 4)
        {
          try
          {
            var bits = extUIDataItem[0].ValueToBitGroup();
            var intVal = extUIDataItem[1].Int32Value;
            var maskVal = extUIDataItem[2].Int32Value;
            var clrVal = extUIDataItem[3].Int32Value;
            var displayName = extUIDataItem.Children.Count() > 4 ? extUIDataItem[4].Value : null;

            // Missing positions become null; for example, a two-bit group has no clear bit, so
            // that row gets no clear-on-write.
            var i = bits.ElementAtOrDefault(0);
            var m = bits.ElementAtOrDefault(1);
            var c = bits.ElementAtOrDefault(2);

            ConnectBits(displayName, i, m, c, intVal, maskVal, clrVal);
          }
          catch (Exception ex)
          {
            exceptions.Add (ex);
          }
        }
      }

      exceptions.ThrowIfNotEmpty();

      //---------------

      InstallBitsPanel ();
    }
  }
}
