// Stand-in, not the real vendor assembly: the SPMI data link type that CmodSPMILib_CSharp
// creates and recognises as CMOD.SPMI.
namespace Welrevex.SPMI;

/// <summary>The SPMI data link to a board (here, to the emulated SPMI slaves).</summary>
public sealed class WelrevexSPMI : WelrevexSPMIDataLink
{
}
