/*
 * Native layouts and callback signatures for identity calls. Strings cross as LPStr, which is ANSI
 * and not UTF-8 like OnErrorCallback's message. ListAccountsCallback receives the accounts as an
 * array whose length comes from its first argument.
 */
using Google.Hpe.Utils;
using System.Runtime.InteropServices;

namespace Google.Play.Games.Service.MibeRa
{
    /// <summary>
    /// Sequential layout keeps the two string pointers in declaration order, and Pack = 0 uses the
    /// platform's default packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    public struct AccountDetails {
        [MarshalAs(UnmanagedType.LPStr)] public string AccountId;
        [MarshalAs(UnmanagedType.LPStr)] public string Email;
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AddExternalAccountCallback([MarshalAs(UnmanagedType.LPStr)] string accountId);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void RemoveAccountCallback();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void GetAccessTokenCallback([MarshalAs(UnmanagedType.LPStr)] string token);

    /// <summary>
    /// SizeParamIndex = 0 tells the marshaller that count gives the array length; with count 2, two
    /// AccountDetails structs are read.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ListAccountsCallback(
        int count,
        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 0)]
        AccountDetails[] accounts);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LaunchSignInFlowCallback([MarshalAs(UnmanagedType.LPStr)] string accountId);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void BootstrapExternalAccountManagerCallback([MarshalAs(UnmanagedType.LPStr)] string authCode);
}
