/*
 * Drives one webcam session from the command line. It takes numeric ids for field of view and
 * broadcast window size plus a GPU index, and applies them through a WebcamGateway. It prints the
 * gateway's event and setting notifications as they come, then the graphics and USB reports and
 * the firewall result. Handlers are attached before Start so the start-up events are printed, and
 * the preview is closed before the gateway is disposed.
 */
using JalteTor;
using JalteTor.Analytics;
using JalteTor.Network;
using JalteTor.Webcam;
using System;

namespace WebcamExample
{
    /// <summary>
    /// Runs a webcam session through the library: its events, the preview, the camera settings,
    /// the GPU choice, the graphics and USB reports and the firewall rule.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Extra arguments are ignored. A non-numeric one makes long.Parse throw when its step
            // is reached, after Start and OpenPreview have run.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: WebcamExample FOV_OPTION_ID WINDOW_SIZE_OPTION_ID GPU_OPTION_INDEX");
                return 1;
            }

            var webcamGateway = new WebcamGateway();
            webcamGateway.WebcamEventNotified += (source, e) => Console.WriteLine("Event: {0}", e.Event);
            // UpdateWebcamSetting raises this event, so each applied setting is printed back.
            webcamGateway.CameraSettingNotified += OnCameraSetting;

            webcamGateway.Start();
            webcamGateway.OpenPreview();

            UpdateSetting(webcamGateway, CameraSetting.FOV, long.Parse(args[0]));
            UpdateSetting(webcamGateway, CameraSetting.BROADCAST_WINDOW_SIZE, long.Parse(args[1]));

            // HostConfig can be null, as it is after Dispose.
            if (webcamGateway.HostConfig != null)
            {
                foreach (var option in webcamGateway.HostConfig.GetGpuOptions())
                {
                    Console.WriteLine("GPU option: {0} ({1})", option.Label, option.Id);
                }
                // The argument is a position in the listed options, not an option Id; an index
                // equal to the count sends nothing.
                webcamGateway.HostConfig.SetGpuOptionByIndex(long.Parse(args[2]));
            }

            foreach (var entry in AnalyticsHelper.GetGraphicsDeviceInfoProperties())
            {
                Console.WriteLine("Graphics {0}: {1}", entry.Key, entry.Value);
            }
            foreach (var entry in AnalyticsHelper.GetUsbConnectionProperties())
            {
                Console.WriteLine("USB {0}: {1}", entry.Key, entry.Value);
            }
            Console.WriteLine("Firewall rule updated: {0}", Firewall.UpdateWebcamRule());

            webcamGateway.ClosePreview();
            webcamGateway.Dispose();
            return 0;
        }

        /// <summary>
        /// Lists the offered options, then applies optionId without checking it was among them.
        /// </summary>
        private static void UpdateSetting(WebcamGateway webcamGateway, CameraSetting settingId, long optionId)
        {
            foreach (var option in webcamGateway.GetWebcamSettingOptions(settingId))
            {
                Console.WriteLine("{0} option: {1} ({2})", settingId, option.Label, option.Id);
            }
            webcamGateway.UpdateWebcamSetting(settingId, optionId);
        }

        /// <summary>
        /// FOV and window size values become their enum member, or INVALID for undefined numbers; a
        /// FOV value of 4 prints LINEAR.
        /// </summary>
        private static void OnCameraSetting(object sender, WebcamGateway.CameraSettingArgs e)
        {
            switch (e.Id)
            {
                case CameraSetting.FOV:
                    Console.WriteLine("Setting {0}: {1}", e.Id, EnumHelper.ConvertTo((int)e.Value, Fov.INVALID));
                    break;
                case CameraSetting.BROADCAST_WINDOW_SIZE:
                    Console.WriteLine("Setting {0}: {1}", e.Id, EnumHelper.ConvertTo((int)e.Value, WindowSize.INVALID));
                    break;
                default:
                    Console.WriteLine("Setting {0}: {1}", e.Id, e.Value);
                    break;
            }
        }
    }
}
