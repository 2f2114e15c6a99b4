/*
 * Holds two trace path strings for XML serialization. Each new instance starts with the current
 * values of SessionConfiguration.TraceFilePath and SPMIDirectoryInfo.TraceFilePath, which the
 * public properties expose for reading and writing.
 */
using System;
using System.Xml.Serialization;

namespace ProtocolCoreModule.Structure
{
    [Serializable]
    public sealed class StorageConfigurations
    {
        [XmlIgnore]
        string tracePath = SessionConfiguration.TraceFilePath;

        [XmlIgnore]
        string traceFilePath = SPMIDirectoryInfo.TraceFilePath;

        public string TracePath
        {
            get { return tracePath; }
            set { tracePath = value; }
        }

        public string TraceFilePath
        {
            get { return traceFilePath; }
            set { traceFilePath = value; }
        }

    }
    
}
