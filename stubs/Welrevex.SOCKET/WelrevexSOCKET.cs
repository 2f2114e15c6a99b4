// Stand-in, not the real vendor assembly: the socket data link type that CmodSOCKETLib_CSharp
// creates and recognises as CMOD.SOCKET.
namespace Welrevex.SOCKET;

/// <summary>The TCP socket data link to a board (here, to DeviceEmulator).</summary>
public sealed class WelrevexSOCKET : TCPCI.WelrevexSOCKETDataLink
{
}
