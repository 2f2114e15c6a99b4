/*
 * Mutable bag of public fields: script and command types, the last keyword, addresses and counts
 * kept as strings, timing values, arbitration settings, and burst and interrupt flags. Nothing
 * validates the fields or links one to another.
 */
using ProtocolCoreModule.Interface;

namespace ProtocolCoreModule.Structure
{
    public class Pointer
    {
        public eScriptType ScriptType = eScriptType.NA;
        public eKeywords LastKeyword = eKeywords.NA;
        public eCMDTYPE CommandType = eCMDTYPE.EXT_REG_RESERVED;
        public eSlaveType ResponseType = eSlaveType.Normal_Operation;
        public eTransferType TransferType = eTransferType.NA;
        public bool Hsdr = true;
        /// <summary>
        /// Response, DataCount, Command, volt, tCO, tDC and tIMG start at -1 rather than 0, so a
        /// later assignment of 0 can be told apart from the starting value.
        /// </summary>
        public int Response = -1;

        /// <summary>
        /// These string fields start as null, unlike the three arbitration strings below, which
        /// start empty.
        /// </summary>
        public string RegAddress;
        public string SlaveAddress;
        public string Mid;


        public string ByteCount;
        public string DataWriteCount;
        public int DataCount = -1;
        public int Command = -1;

        public string Data;
        public string DataMask;

        public double volt = -1;
        public double tHIGH;
        public double tLOW;
        public double tCO = -1;
        public int tDC = -1;
        public int tIMG = -1;
        public int Freq;
        public eImgRes res = eImgRes.res;
        /// <summary>
        /// Factor starts at 100, and Hsdr and hasData start true; every other bool field here
        /// starts false.
        /// </summary>
        public int Factor = 100;
        public bool hasData = true;
        public string Error;


        public string MasterArbitrationType = "";
        public string EnableMasterArbitration = "";
        public string Priority = "";

        public bool hadDataParity = false;
        public bool Int1Enable;
        public bool Int2Enable;
        public bool Int3Enable;
        public bool Int4Enable;
        /*** SPMI 1.1 Burst Porcessing ***/
        public bool A_bit;
        public bool Sr_bit; // Synchronous Reporting

        /***SPMI 2.1 Microsecond Management Request ***/
        public bool FalseArbitration;
        public int NonBOMReqTime;
        public int SClkReleaseTime;
        public int ArbReqTime;
        public int ReadLatency;
        public bool IsRegAccess=false;
    }
}
