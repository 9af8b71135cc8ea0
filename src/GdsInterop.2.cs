/*
 * Native callback signatures for the core, PC id and game-session calls, all StdCall. Health and
 * policy acceptance report only completion. The PC id and session-token callbacks pass one LPStr
 * string. PrepareLaunchV2Callback also passes an int status before the token.
 */
using System.Runtime.InteropServices;
using Google.Hpe.Utils;
using Google.Play.Games.Service.MibeRa.Billing;

namespace Google.Play.Games.Service.MibeRa
{
    /************************************
     *  CORE
     ************************************/
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void HealthCallback();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AcceptGpgPoliciesCallback();

    /************************************
     *  PC ID
     ************************************/
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void GetPcIdCallback([MarshalAs(UnmanagedType.LPStr)] string pcId);

    /************************************
     *  GAME SESSION
     ************************************/
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PrepareLaunchCallback([MarshalAs(UnmanagedType.LPStr)] string sessionToken);

    /// <summary>
    /// status arrives as a raw int; PrepareLaunchStatus declares 0 through 3 in the game-session
    /// file.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PrepareLaunchV2Callback(
        int status,
        [MarshalAs(UnmanagedType.LPStr)] string sessionToken);
}
