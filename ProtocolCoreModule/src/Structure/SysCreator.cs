/*
 * Holds the settings of a Sys-type script as plain settable values: frequency, voltage, several
 * timing values, image resolution and a set of flags. ScriptType is fixed, so every instance
 * reports eScriptType.Sys through IScript. No member checks a value or links one value to another,
 * so ranges and combinations are left to the code that fills and reads the object.
 */
using ProdigyFramework.ComponentModel;
using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;
using System.Security.Cryptography;

namespace ProtocolCoreModule.Structure
{
    public class SysCreator : IScript
    {
        public eScriptType ScriptType
        {
            get { return eScriptType.Sys; }
        }
        public int Freq { get; set; }
        public double Volt { get; set; }
        public double TCO { get; set; }
        public double LowTime { get; set; }
        public double HighTime { get; set; }
        public double tSU { get; set; }
        
        public int tIMG { get; set; }

        public int tDC { get; set; }
        public double NonBOMReqTime { get; set; }
        public double SClkReleaseTime { get; set; }
        public int ArbReqTime { get; set; }
        public int ReadLatency { get; set; }
        public eImgRes ResImg;

        private bool isMethod1;
        private bool isMethod2;
        private bool isMethod3;
        private bool hasMasterArbitration;
        private bool isPrimary;

        /// <summary>
        /// The three method flags are independent booleans, and nothing here keeps exactly one of
        /// them set.
        /// </summary>
        public bool IsMethod1
        {
            get { return isMethod1; }
            set { isMethod1 = value; }
        }
        public bool IsMethod2
        {
            get { return isMethod2; }
            set { isMethod2 = value; }
        }
        public bool IsMethod3
        {
            get { return isMethod3; }
            set { isMethod3 = value; }
        }
        public bool HasMasterArbitration
        {
            get { return hasMasterArbitration; }
            set { hasMasterArbitration = value; }
        }

        public bool IsPrimary
        {
            get { return isPrimary; }
            set { isPrimary = value; }
        }
    }
}
