/*
 * Holds one current range's settings: EEPROM addresses for its offset and gain error codes, its
 * current limits, default and coefficient, and a floating-format string.
 */
namespace TelneVo.Extensions.MD03_LDCTL
{
    internal class MD05_RangeInformation
    {
        private int m_OfstErrAddr;
        private int m_GainErrAddr;
        private double m_IMax;
        private double m_IMin;
        private double m_IDefault;
        private double m_ICoeff;
        private string m_Floating;

        /// <summary>
        /// Current arguments are given in amps and stored in milliamps, so an i_max of 2.56 is kept
        /// as 2560. The coefficient and format string are stored unchanged.
        /// </summary>
        public MD05_RangeInformation(int ofst, int gain, double i_max, double i_min, double i_default, double i_coeff, string floating)
        {
            m_OfstErrAddr = ofst;
            m_GainErrAddr = gain;
            m_IMax = i_max * 1000;
            m_IMin = i_min * 1000;
            m_IDefault = i_default * 1000;
            m_ICoeff = i_coeff;
            m_Floating = floating;
        }

        public int OfstErrAddr
        {
            get { return m_OfstErrAddr; }
            set { m_OfstErrAddr = value; }
        }

        public int GainErrAddr
        {
            get { return m_GainErrAddr; }
            set { m_GainErrAddr = value; }
        }

        /// <summary>
        /// The setters store values as given, with no scaling, so callers pass milliamps directly.
        /// </summary>
        public double IMax
        {
            get { return m_IMax; }
            set { m_IMax = value; }
        }

        public double IMin
        {
            get { return m_IMin; }
            set { m_IMin = value; }
        }

        public double IDefault
        {
            get { return m_IDefault; }
            set { m_IDefault = value; }
        }

        public double ICoeff
        {
            get { return m_ICoeff; }
            set { m_ICoeff = value; }
        }

        public string Floating
        {
            get { return m_Floating; }
            set { m_Floating = value; }
        }
    }
}
