/*
 * Native-compatible record: an inline 256-character UTF-16 label buffer followed by a 64-bit id.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteTor
{
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    public struct OptionDesc
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Label;
        public Int64 Id;
    }
}
