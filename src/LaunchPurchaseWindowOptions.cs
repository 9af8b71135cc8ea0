/*
 * Native layout for purchase window options: a 32-bit process id followed by a 64-bit window
 * handle, in sequential order.
 */
using System.Runtime.InteropServices;
using System;

namespace Google.Play.Games.Service.MibeRa
{
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    public struct LaunchPurchaseWindowOptions
    {
        [MarshalAs(UnmanagedType.I4)]  
        public Int32 SourcePid;

        [MarshalAs(UnmanagedType.I8)]
        public Int64 SourceWindowHandle;
    }
}
