/*
 * Pairs a timestamp with a packed channel sample that holds one bit per channel.
 */
namespace ProtocolCoreModule.Structure
{
    public struct DiscreteWaveForm
    {
        public double TimeStamp;
        public short ChannelValue;

        public DiscreteWaveForm(double timeStamp, short symbol)
        {
            TimeStamp = timeStamp;
            ChannelValue = symbol;
        }
        /// <summary>
        /// Shifts first and then masks, so the result is 0 or 1; for example, ChannelValue 0x0800
        /// with index 11 gives 1.
        /// </summary>
        public int GetChannelState(int index)
        {
            return ChannelValue >> index & 0x0001;
        }
    }
}
