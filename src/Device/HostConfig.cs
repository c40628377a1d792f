using System;
using System.Runtime.InteropServices;

namespace JalteTor.Device
{
    /// <summary>
    /// GPU selection for a gateway. WebcamGateway creates it with its own native handle and
    /// releases it before that handle.
    /// </summary>
    public class HostConfig : IDisposable
    {
        private static class NativeApi
        {
            private const string DLL_PATH = "JalteTor.WebcamGateway.dll";

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr HostConfigCreate(IntPtr gateway);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void HostConfigRelease(IntPtr hostConfig);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void HostConfigGetGpuOptions(
                IntPtr handle,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 2)]
                out OptionDesc[] descs,
                out int length);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void HostConfigSetGpuOption(IntPtr handle, long value);
        }

        private IntPtr mHandle;

        public HostConfig()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>true, if initialized was successful, otherwise false.</returns>
        public bool Initialize(IntPtr gateway)
        {
            // gateway must be a live WebcamGateway handle. A zero result makes this return false,
            // and WebcamGateway then drops the object.
            mHandle = NativeApi.HostConfigCreate(gateway);
            return mHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Release the HostConfig object. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the HostConfig object. 
        /// </summary>
        ~HostConfig()
        {
            Dispose(disposing: false);
        }

        /// <summary>
        /// Release the HostConfig object. 
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Checking for zero makes repeated Dispose calls, and the finalizer after an explicit
            // Dispose, do nothing.
            if (mHandle != IntPtr.Zero)
            {
                NativeApi.HostConfigRelease(mHandle);
                mHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns an array of OptionDesc for available GPU options.
        /// </summary>
        /// <returns>Array of OptionDesc.</returns>
        public OptionDesc[] GetGpuOptions()
        {
            OptionDesc[] optionDescs;
            int length;
            // length is not used because SizeParamIndex 2 already sized optionDescs from it.
            NativeApi.HostConfigGetGpuOptions(mHandle, out optionDescs, out length);
            return optionDescs;
        }

        /// <summary>
        /// Sets the selected GPU option by OptionDesc.Id.
        /// </summary>
        public void SetGpuOption(long value)
        {
            // value is an OptionDesc.Id, not a position in the list returned by GetGpuOptions.
            NativeApi.HostConfigSetGpuOption(mHandle, value);
        }

        /// <summary>
        /// Sets the selected GPU option by its index.
        /// </summary>
        public void SetGpuOptionByIndex(long optionIdx)
        {
            // The options are fetched again on every call, so the index refers to the current
            // native list.
            var gpuOptions = GetGpuOptions();
            // An index at or past the count is ignored without any error. With 3 options, index 3
            // changes nothing.
            if (optionIdx < gpuOptions.Length)
                NativeApi.HostConfigSetGpuOption(mHandle, gpuOptions[optionIdx].Id);
        }
    }
}
