using ProtocolCoreModule.Interface;
using ProtocolCoreModule.Structure;


namespace ProtocolCoreModule
{
}
