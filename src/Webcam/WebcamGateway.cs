using System;
using System.Runtime.InteropServices;

namespace JalteTor.Webcam
{
    /// <summary>
    /// The Webcam Gateway provides basic Camera streaming in the Preview window.
    /// </summary>
    ///
    /// <remarks>
    /// Sample usage:
    ///
    /// <code language="csharp">
    /// using JalteTor.Webcam;
    ///
    /// public class WebcamProgram
    /// {
    ///     public void StartWebcam()
    ///     {
    ///         // Create an instance of the Webcam Gateway with default parameters
    ///         var webcamGateway = new WebcamGateway();
    ///
    ///         // Register for Webcam Events
    ///         webcamGateway.WebcamEventNotified += OnWebcamEvent;
    ///
    ///         // Register for Camera Settings
    ///         webcamGateway.CameraSettingNotified += OnCameraSetting;
    ///
    ///         // Start the Webcam Process
    ///         webcamGateway.Start();
    ///
    ///         // Open the webcam preview window        
    ///         webcamGateway.OpenPreview();
    ///
    ///         // Stop the Webcam Process when you're finished
    ///         webcamGateway.Dispose();
    ///     }
    ///
    ///     private void OnWebcamEvent(object source, WebcamGateway.WebcamEventArgs e)
    ///     {
    ///         // Determine the type of Event
    ///         switch (e.Event)
    ///         {
    ///             case WebcamEvent.CONNECTED:
    ///             {
    ///                 break;
    ///             }
    ///             default:
    ///             {
    ///                 break;
    ///             }
    ///         }
    ///     }
    ///
    ///     private void OnCameraSetting(object sender, WebcamGateway.CameraSettingArgs e)
    ///     {
    ///         // Determine the type of Setting and act
    ///         switch (e.Id)
    ///         {
    ///             case CameraSetting.FOV:
    ///             {
    ///                 break;
    ///             }
    ///             default:
    ///             {
    ///                 break;
    ///             }
    ///         }
    ///     }
    /// }
    /// </code>
    /// </remarks>
    public class WebcamGateway : IDisposable
    {
        /// <summary>
        /// Entry points into the native gateway library. Every call except WebcamCreateHandle takes
        /// the handle that WebcamCreateHandle returned.
        /// </summary>
        private static class NativeApi
        {
            /// <summary>
            /// DllImport resolves the library on the first call rather than at type load, so a
            /// missing DLL only shows up at that call.
            /// </summary>
            private const string DLL_PATH = "JalteTor.WebcamGateway.dll";

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr WebcamCreateHandle(
                IntPtr hInst,
                [MarshalAs(UnmanagedType.LPWStr)] string windowName);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamReleaseHandle(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamStart(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamOpenPreview(IntPtr handle);

            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamClosePreview(IntPtr handle);

            /// <summary>
            /// The runtime turns this into a native function pointer. The managed delegate must
            /// stay reachable for as long as native code holds that pointer.
            /// </summary>
            internal delegate void WebcamEventDelegate(WebcamEvent webcamEvent);
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamSetEventListener(
                IntPtr handle,
                WebcamEventDelegate listener);

            internal delegate void CameraSettingDelegate(
                CameraSetting settingId,
                long value);
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamSetCameraSettingListener(
                IntPtr handle,
                CameraSettingDelegate listener);

            /// <summary>
            /// SizeParamIndex 2 names settingsLength, so the marshaler builds the managed array
            /// from that out count.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamSettingGetSettings(
                IntPtr handle,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 2)]
                out SettingDesc[] settings,
                out int settingsLength);

            /// <summary>
            /// SizeParamIndex counts from zero over handle, settingId, options and optionsLength,
            /// so 3 names optionsLength.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamSettingGetOptions(
                IntPtr handle,
                Int64 settingId,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Struct, SizeParamIndex = 3)]
                out OptionDesc[] options,
                out int optionsLength);

            /// <summary>
            /// settingId and value are both 64-bit here, so callers widen their ids before passing
            /// them.
            /// </summary>
            [DllImport(
                DLL_PATH,
                CallingConvention = CallingConvention.Cdecl)]
            internal static extern void WebcamSettingUpdateSetting(
                IntPtr handle,
                long settingId,
                long value);
        }

        /// <summary>
        /// Zero means the handle was never created or has already been released. Dispose relies on
        /// this.
        /// </summary>
        private IntPtr mHandle;
        /// <summary>
        /// Both delegates are kept in fields so the GC cannot collect them while native code holds
        /// their pointers. A delegate held only in a local could be collected, and a later callback
        /// would then hit freed memory.
        /// </summary>
        private NativeApi.WebcamEventDelegate mWebcamEventDelegate;
        private NativeApi.CameraSettingDelegate mCameraSettingDelegate;

        /// <summary>
        /// Provides the Webcam Event in addition to the Webcam Event Type to the listener.
        /// </summary>
        public class WebcamEventArgs : EventArgs
        {
            public WebcamEvent Event { get; internal set; }
        }

        /// <summary>
        /// Provides the changed Camera Setting and its value to the listener.
        /// </summary>
        public class CameraSettingArgs : EventArgs
        {
            public CameraSetting Id { get; internal set; }
            public long Value { get; internal set; }
        }
        /// <summary>
        /// Raised from inside the native callbacks. Handlers run on whichever thread the native
        /// side calls back on.
        /// </summary>
        public event EventHandler<WebcamEventArgs> WebcamEventNotified;
        public event EventHandler<CameraSettingArgs> CameraSettingNotified;

        /// <summary>
        /// Initialize the Webcam Gateway. 
        /// </summary>
        /// <param name="hInst">The Windows instance for the renderer's window - 0 is the main program instance</param>
        /// <param name="previewWindowName">A descriptive Windows name for the renderer window</param>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     // Create an instance of the Webcam Gateway with default parameters
        ///     var webcamGateway = new WebcamGateway();
        /// }
        /// </code>
        /// </example>
        public WebcamGateway(IntPtr hInst = new IntPtr(), string previewWindowName = "JalteTor Webcam Preview")
        {
            // The handle is created first because both listeners and HostConfig below are bound to
            // it.
            mHandle = NativeApi.WebcamCreateHandle(hInst, previewWindowName);

            // Events that arrive while nobody is subscribed are dropped, because the
            // null-conditional Invoke skips an empty event.
            mWebcamEventDelegate = new NativeApi.WebcamEventDelegate(webcamEvent =>
            {
                var e = new WebcamEventArgs();
                e.Event = webcamEvent;
                WebcamEventNotified?.Invoke(this, e);
            });

            // Registered only after the field is assigned, so native code receives the delegate
            // that the field keeps alive.
            NativeApi.WebcamSetEventListener(mHandle, mWebcamEventDelegate);

            mCameraSettingDelegate = new NativeApi.CameraSettingDelegate((settingId, value) => {
                var e = new CameraSettingArgs();
                e.Id = settingId;
                e.Value = value;
                CameraSettingNotified?.Invoke(this, e);
            });

            // Setting changes arrive as a CameraSetting id plus a 64-bit value, with no check
            // against the enum.
            NativeApi.WebcamSetCameraSettingListener(mHandle, mCameraSettingDelegate);

            // HostConfig is left null when native creation fails, so callers must check it for
            // null before use.
            HostConfig = new Device.HostConfig();
            if (!HostConfig.Initialize(mHandle))
            {
                HostConfig = null;
            }
        }

        /// <summary>
        /// Release the WebcamGateway object. 
        /// </summary>
        public void Dispose()
        {
            // After an explicit Dispose, the finalizer is suppressed so the release path does not
            // run a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the WebcamGateway object. 
        /// </summary>
        ~WebcamGateway()
        {
            Dispose(disposing: false);
        }

        /// <summary>
        /// Release the WebcamGateway object. 
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // HostConfig is released before the gateway handle because it was created from that
            // handle.
            if (HostConfig != null)
            {
                HostConfig.Dispose();
                HostConfig = null;
            }

            // Checking for zero makes repeated Dispose calls, and a finalizer that runs after
            // Dispose, do nothing.
            if (mHandle != IntPtr.Zero)
            {
                NativeApi.WebcamSetEventListener(mHandle, null);
                NativeApi.WebcamReleaseHandle(mHandle);
                // Zeroed so that any later Dispose skips the native release.
                mHandle = IntPtr.Zero;
            }
        }

        public Device.HostConfig HostConfig { get; private set; }

        /// <summary>
        /// Opens the Webcam process.
        /// </summary>
        /// 
        /// <returns>
        /// none
        /// </returns>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     public void Start()
        ///     {
        ///         var webcamGateway = new WebcamGateway();
        ///
        ///         // Register for Notification Events
        ///         webcamGateway.WebcamEventNotified += OnWebcamEvent;
        ///
        ///         // Register for Camera Settings
        ///         webcamGateway.CameraSettingNotified += OnCameraSetting;
        ///
        ///         // Start the Webcam Process
        ///         webcamGateway.Start();
        ///     }
        /// }
        /// </code>
        /// </example>
        /// 
        public void Start()
        {
            // Must be called before OpenPreview. The handle must still be live, that is, not yet
            // disposed.
            NativeApi.WebcamStart(mHandle);
        }

        /// <summary>
        /// Displays the video preview window
        /// Client shall call Start() first
        /// </summary>
        /// 
        /// <returns>
        /// none
        /// </returns>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     public void Preview()
        ///     {
        ///         var webcamGateway = new WebcamGateway();
        ///
        ///         // Register for Notification Events
        ///         webcamGateway.WebcamEventNotified += OnWebcamEvent;
        ///
        ///         // Register for Camera Settings
        ///         webcamGateway.CameraSettingNotified += OnCameraSetting;
        ///
        ///         // Start the Webcam Process
        ///         webcamGateway.Start();
        ///
        ///         // Display the video preview window
        ///         webcamGateway.OpenPreview();
        ///     }
        /// }
        /// </code>
        /// </example>
        /// 
        public void OpenPreview()
        {
            NativeApi.WebcamOpenPreview(mHandle);
        }

        /// <summary>
        /// Closes the video preview window
        /// </summary>
        /// 
        /// <returns>
        /// none
        /// </returns>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     public void ClosePreview()
        ///     {
        ///         var webcamGateway = new WebcamGateway();
        ///
        ///         // Register for Notification Events
        ///         webcamGateway.WebcamEventNotified += OnWebcamEvent;
        ///
        ///         // Register for Camera Settings
        ///         webcamGateway.CameraSettingNotified += OnCameraSetting;
        ///
        ///         // Close the video preview window
        ///         webcamGateway.ClosePreview();
        ///     }
        /// }
        /// </code>
        /// </example>
        /// 
        public void ClosePreview()
        {
            NativeApi.WebcamClosePreview(mHandle);
        }

        /// <summary>
        /// Gets the Webcam Setting Options for the specified Setting
        /// </summary>
        /// 
        /// <param name="settingId">The Webcam Setting Id</param>
        /// 
        /// <returns>
        /// The array of Options descriptions
        /// </returns>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     public void GetWebcamSettingOptions(CameraSetting settingId)
        ///     {
        ///         var webcamGateway = new WebcamGateway();
        ///
        ///         // Get the list of possible options
        ///         OptionDesc[] webcamSettingOptions = webcamGateway.GetWebcamSettingOptions(settingId);
        ///     }
        /// }
        /// </code>
        /// </example>
        /// 
        public OptionDesc[] GetWebcamSettingOptions(CameraSetting settingId)
        {
            OptionDesc[] options;
            int optionsLength;

            // The CameraSetting is cast to int and widened to Int64 for the native signature, so
            // INVALID goes through as -1.
            NativeApi.WebcamSettingGetOptions(
                mHandle,
                (int)settingId,
                out options,
                out optionsLength);

            // optionsLength is not used here because the marshaler has already sized options from
            // it.
            return options;
        }

        /// <summary>
        /// Changes the Webcam Setting option
        /// </summary>
        /// 
        /// <param name="settingId">The Webcam Setting Id</param>
        /// <param name="optionId">The Webcam Setting Option Id</param>
        /// 
        /// <returns>
        /// none
        /// </returns>
        /// 
        /// <example>
        /// <code language="csharp">
        /// using JalteTor.Webcam;
        ///
        /// public class WebcamProgram
        /// {
        ///     public void UpdateWebcamSetting(CameraSetting settingId, long someUserSelectedOptionId)
        ///     {
        ///         var webcamGateway = new WebcamGateway();
        ///
        ///         // Update the Webcam Setting
        ///         webcamGateway.UpdateWebcamSetting(settingId, someUserSelectedOptionId);
        ///     }
        /// }
        /// </code>
        /// </example>
        /// 
        public void UpdateWebcamSetting(CameraSetting settingId, long optionId)
        {
            // optionId is passed through unchanged. It is expected to be an OptionDesc.Id returned
            // by GetWebcamSettingOptions.
            NativeApi.WebcamSettingUpdateSetting(mHandle, (int)settingId, optionId);
        }
    }
}
