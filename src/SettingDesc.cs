/*
 * Native-compatible record: an inline 256-character UTF-16 label, a 64-bit value, then a
 * pointer-sized field callers cannot read.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteTor
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    public struct SettingDesc
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Label;
        public Int64 Value;
        private IntPtr UpdateCallback;
    }
}
