/*
 * Static wrapper that forwards one request to a native firewall library. It passes a window handle
 * as a 64-bit integer (0 by default) and returns the native flag, marshalled as a 4-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteTor.Network
{
    public class Firewall
    {
        internal class UnmanagedApi
        {
            private const string DLL_PATH = "JalteTor.Firewall.dll";

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool FirewallUpdateWebcamRule(
                Int64 clientWindowHandle);
        }

        public static bool UpdateWebcamRule(Int64 clientWindowHandle = 0)
        {
            return UnmanagedApi.FirewallUpdateWebcamRule(clientWindowHandle);
        }
    }
}
