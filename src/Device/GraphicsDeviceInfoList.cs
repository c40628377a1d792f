/*
 * Wraps a native list of graphics devices behind an opaque handle. Initialize creates the list,
 * each getter queries one device by index through it, and Dispose or the finalizer releases it.
 * Callers must check Initialize's result and pass indexes below GetDeviceCount. Memory sizes pass
 * through unchanged, the version number is mapped to D3dFeatureLevel with INVALID for unknown
 * numbers, and labels are copied from native UTF-16 strings.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteTor.Device
{
    public class GraphicsDeviceInfoList : IDisposable
    {
        /// <summary>
        /// Every import uses Cdecl and the same library file, which the runtime loads on the first
        /// call to any of them.
        /// </summary>
        private static class NativeApi
        {
            private const string DLL_PATH = "JalteTor.WebcamGateway.dll";

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr GraphicsDeviceInfoCreate();

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void GraphicsDeviceInfoRelease(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int GraphicsDeviceInfoGetCount(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern int GraphicsDeviceInfoGetSupportedVersion(
                IntPtr handle,
                int idx);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong GraphicsDeviceInfoGetDedicatedVideoMemory(
                IntPtr handle,
                int idx);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong GraphicsDeviceInfoGetDedicatedSystemMemory(
                IntPtr handle,
                int idx);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong GraphicsDeviceInfoGetSharedSystemMemory(
                IntPtr handle,
                int idx);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr GraphicsDeviceInfoGetLabel(
                IntPtr handle,
                int idx);
        }

        /// <summary>
        /// IntPtr.Zero means not yet created or already released; Dispose relies on this to release
        /// at most once.
        /// </summary>
        private IntPtr mHandle;

        public GraphicsDeviceInfoList()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>true, if initialized was successful, otherwise false.</returns>
        public bool Initialize()
        {
            // A zero handle means native creation failed, and there is nothing to release.
            mHandle = NativeApi.GraphicsDeviceInfoCreate();
            return mHandle != IntPtr.Zero;
        }

        public void Dispose()
        {
            // Zeroing the handle after release turns a second Dispose, including the finalizer's,
            // into a no-op.
            if (mHandle != IntPtr.Zero)
            {
                NativeApi.GraphicsDeviceInfoRelease(mHandle);
                mHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Releases the native list when the owner never called Dispose.
        /// </summary>
        ~GraphicsDeviceInfoList()
        {
            Dispose();
        }

        public int GetDeviceCount()
        {
            return NativeApi.GraphicsDeviceInfoGetCount(mHandle);
        }

        public D3dFeatureLevel GetFeatureLevel(int deviceIdx)
        {
            // The raw version number is checked against D3dFeatureLevel; a number with no matching
            // member becomes D3dFeatureLevel.INVALID instead of an undefined enum value.
            int supportedVersion = NativeApi.GraphicsDeviceInfoGetSupportedVersion(
                mHandle,
                deviceIdx);
            return EnumHelper.ConvertTo(supportedVersion, D3dFeatureLevel.INVALID);
        }

        public ulong GetDedicatedVideoMemory(int deviceIdx)
        {
            return NativeApi.GraphicsDeviceInfoGetDedicatedVideoMemory(
                mHandle,
                deviceIdx);
        }

        public ulong GetDedicatedSystemMemory(int deviceIdx)
        {
            return NativeApi.GraphicsDeviceInfoGetDedicatedSystemMemory(
                mHandle,
                deviceIdx);
        }

        public ulong GetSharedSystemMemory(int deviceIdx)
        {
            return NativeApi.GraphicsDeviceInfoGetSharedSystemMemory(
                mHandle,
                deviceIdx);
        }

        public string GetLabel(int deviceIdx)
        {
            // The pointer is read as a null-terminated UTF-16 string and copied into a new managed
            // string; a null pointer yields null.
            return Marshal.PtrToStringUni(NativeApi.GraphicsDeviceInfoGetLabel(
                mHandle,
                deviceIdx));
        }
    }
}
