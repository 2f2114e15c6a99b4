/*
 * NodeList reads and writes a static field, so every instance, including one made by
 * deserialization, shares one node list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ProtocolCoreModule.Structure
{
    [Serializable]
    public sealed class TraceConfigurations
    {
        static List<NodeStructure> nodeList = new List<NodeStructure>();

        public List<NodeStructure> NodeList
        {
            get { return nodeList; }
            set { nodeList = value; }
        }
    }
}
