/*
 * Wraps a native object describing one USB connection behind an opaque handle. Initialize creates
 * it, each getter forwards the handle to one native query, and Dispose or the finalizer releases
 * it once. Integers and flags come back unchanged, the speed is mapped to UsbSpeed with INVALID
 * for unknown codes, and the label is copied from a native UTF-16 string. Call the getters only
 * after Initialize has returned true, since until then the handle is IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteTor.Device
{
    public class UsbConnection : IDisposable
    {
        /// <summary>
        /// Each entry point takes the handle returned by UsbConnectionCreate and uses the Cdecl
        /// calling convention.
        /// </summary>
        private static class NativeApi
        {
            /// <summary>
            /// Same library file as the graphics and webcam wrappers, so all of them depend on that
            /// one library being loadable.
            /// </summary>
            private const string DLL_PATH = "JalteTor.WebcamGateway.dll";

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr UsbConnectionCreate();

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void UsbConnectionRelease(IntPtr handle);

            /// <summary>
            /// Returns a pointer to a native UTF-16 string; GetLabel copies it into a managed
            /// string and keeps no pointer.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr UsbConnectionGetLabel(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetId(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetGlobalDeviceClass(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetInterfaceDescriptorsCount(IntPtr handle);

            /// <summary>
            /// The index is zero-based and should stay below the value of
            /// UsbConnectionGetInterfaceDescriptorsCount.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetInterfaceDescriptorClass(
                IntPtr handle,
                int index);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetHubIndex(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetPortIndex(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int UsbConnectionGetSpeed(IntPtr handle);

            /// <summary>
            /// A bool return without MarshalAs is marshalled as a 4-byte Win32 BOOL, so any
            /// non-zero native value reads as true. This holds for each bool import below.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsUsb110(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsUsb200(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsUsb300(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsOperatingAtSuperSpeedOrHigher(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsSuperSpeedCapableOrHigher(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsOperatingAtSuperSpeedPlusOrHigher(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsSuperSpeedPlusCapableOrHigher(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsCommsDevice(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool UsbConnectionIsTypeC(IntPtr handle);
        }

        /// <summary>
        /// IntPtr.Zero means not yet created or already released.
        /// </summary>
        private IntPtr mHandle;

        public UsbConnection()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>true, if initialized was successful, otherwise false.</returns>
        public bool Initialize()
        {
            // A zero handle means native creation failed, and callers should then skip every
            // getter.
            mHandle = NativeApi.UsbConnectionCreate();
            return mHandle != IntPtr.Zero;
        }

        public void Dispose()
        {
            // Zeroing after release keeps a later Dispose or the finalizer from releasing the same
            // handle twice.
            if (mHandle != IntPtr.Zero)
            {
                NativeApi.UsbConnectionRelease(mHandle);
                mHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Frees the native object when the owner never called Dispose.
        /// </summary>
        ~UsbConnection()
        {
            Dispose();
        }

        public string GetLabel()
        {
            // A null native pointer gives a null string.
            return Marshal.PtrToStringUni(NativeApi.UsbConnectionGetLabel(mHandle));
        }

        /// <summary>
        /// The raw native integer; AnalyticsHelper stores it as its decimal text.
        /// </summary>
        public int GetId()
        {
            return NativeApi.UsbConnectionGetId(mHandle);
        }

        public int GetGlobalDeviceClass()
        {
            return NativeApi.UsbConnectionGetGlobalDeviceClass(mHandle);
        }

        public int GetInterfaceDescriptorsCount()
        {
            // A result of 0 or less means GetInterfaceDescriptorClass has no valid index to ask
            // for.
            return NativeApi.UsbConnectionGetInterfaceDescriptorsCount(mHandle);
        }

        /// <summary>
        /// Expects 0 &lt;= index &lt; GetInterfaceDescriptorsCount(); the range is not checked
        /// here.
        /// </summary>
        public int GetInterfaceDescriptorClass(int index)
        {
            return NativeApi.UsbConnectionGetInterfaceDescriptorClass(mHandle, index);
        }

        public int GetHubIndex()
        {
            return NativeApi.UsbConnectionGetHubIndex(mHandle);
        }

        public int GetPortIndex()
        {
            return NativeApi.UsbConnectionGetPortIndex(mHandle);
        }

        public UsbSpeed GetSpeed()
        {
            // A native speed code with no matching UsbSpeed member comes back as UsbSpeed.INVALID,
            // not as an undefined enum value.
            return EnumHelper.ConvertTo(NativeApi.UsbConnectionGetSpeed(mHandle), UsbSpeed.INVALID);
        }

        public bool IsUsb110()
        {
            return NativeApi.UsbConnectionIsUsb110(mHandle);
        }

        public bool IsUsb200()
        {
            return NativeApi.UsbConnectionIsUsb200(mHandle);
        }

        public bool IsUsb300()
        {
            return NativeApi.UsbConnectionIsUsb300(mHandle);
        }

        public bool IsOperatingAtSuperSpeedOrHigher()
        {
            return NativeApi.UsbConnectionIsOperatingAtSuperSpeedOrHigher(mHandle);
        }

        public bool IsSuperSpeedCapableOrHigher()
        {
            return NativeApi.UsbConnectionIsSuperSpeedCapableOrHigher(mHandle);
        }

        public bool IsOperatingAtSuperSpeedPlusOrHigher()
        {
            return NativeApi.UsbConnectionIsOperatingAtSuperSpeedPlusOrHigher(mHandle);
        }

        public bool IsSuperSpeedPlusCapableOrHigher()
        {
            return NativeApi.UsbConnectionIsSuperSpeedPlusCapableOrHigher(mHandle);
        }

        public bool IsCommsDevice()
        {
            return NativeApi.UsbConnectionIsCommsDevice(mHandle);
        }

        public bool IsTypeC()
        {
            return NativeApi.UsbConnectionIsTypeC(mHandle);
        }
    }
}
