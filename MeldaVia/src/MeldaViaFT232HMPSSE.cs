/*
 * Fixes the data link's banner prefix and gives a one-entry baud rate list.
 */
using MeldaVia.FT232HMPSSED;

namespace MeldaVia
{
    public class MeldaViaFT232HMPSSE : MeldaViaFT232HMPSSEDataLink
    {
        public MeldaViaFT232HMPSSE()
            : base("MeldaVia FT232H (MPSSE)", new uint[1])
        {
        }
    }
}
