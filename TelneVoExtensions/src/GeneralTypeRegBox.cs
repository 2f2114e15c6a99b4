/*
 * Builds a register-based bit box. For each unnamed configuration item it resolves the first child
 * to a register, orders that register's bits by an optional LSBFIRST child, and connects each bit
 * to the box under the display name "$BITDESC". Failures are gathered per item so that later items
 * are still tried, and the list goes to ThrowIfNotEmpty before InstallBitsPanel runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions
{
  public class GeneralTypeRegBox : GeneralTypeBitBox
  {
    /// <summary>
    /// Protected, so only subclasses create it; all capability flags, including null ones, go to
    /// GeneralTypeBitBox unchanged.
    /// </summary>
    protected GeneralTypeRegBox (bool? supportsRead, bool? supportsWrite, bool? supportsReset, UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems, bool? supportsReadBurst, bool? supportsWriteBurst)
      : base (supportsRead, supportsWrite, supportsReset, property, extUIDataItems, supportsReadBurst, supportsWriteBurst)
      {}

    //---------------

    protected override void Initialize (IEnumerable<ExtUIDataItem> extUIDataItems)
    {
      var exceptions = new List<Exception>();

      foreach (var extUIDataItem in extUIDataItems.NoNamed())
      {
        try
        {
          var children = extUIDataItem.Children;

          // Register
          {
            // A first child that does not resolve to a register stops this item with a
            // FormatException quoting its text.
            var register = children.ElementAt(0).ValueToRegister();
            if (register == null)
              throw Exceptions.New<FormatException>("\"{0}\" register is not found.", children.ElementAt(0).Value);

            var lsbMsbText = children.Named("LSBFIRST").SingleOrDefault();

            // With no LSBFIRST child the register's own bit order is kept; true sorts by ascending
            // address (0, 1, 2) and false by descending (2, 1, 0).
            var bits = lsbMsbText == null ? register.Bits :
                      ( lsbMsbText.Value.StringToBool(false) ? register.Bits.OrderBy(_bit => _bit.Address) // LSB first
                                                             : register.Bits.OrderByDescending(_bit => _bit.Address)); // MSB first

            foreach (var bit in bits)
              ConnectBit(bit, "$BITDESC");
          }
        }
        catch (Exception ex)
        {
          exceptions.Add (ex);
        }
      }

      exceptions.ThrowIfNotEmpty();

      //---------------

      InstallBitsPanel ();
    }
  }
}
