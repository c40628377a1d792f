/*
 * Checks WebcamGateway against StubMachine device lines. It covers the event sequences of Start
 * and of the preview, and the listing and updating of camera settings. It also covers GPU choice
 * by index and a repeated Dispose. Lists are checked after each using block, so they also show
 * that Dispose raises nothing further.
 */
using JalteTor.Webcam;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace JalteTor.Tests
{
    public class WebcamGatewayTests
    {
        /// <summary>
        /// The fields after usb are the id, class, hub, port, speed, nine flag digits, interfaces
        /// and label.
        /// </summary>
        private const string CAMERA = "usb 7 239 1 3 2 011000001 14,14,1 Webcam";

        [Fact]
        public void StartRaisesTheSessionEventsInOrder()
        {
            new StubMachine(CAMERA);
            var events = new List<WebcamEvent>();
            using (var gateway = new WebcamGateway())
            {
                gateway.WebcamEventNotified += (sender, e) => events.Add(e.Event);
                gateway.Start();
            }

            // Exactly three events means Dispose, run at the end of the using block, added none.
            Assert.Equal(
                new[] { WebcamEvent.OPENED, WebcamEvent.CAMERA_CONNECTED, WebcamEvent.CAMERA_STARTED },
                events);
        }

        [Fact]
        public void OpenAndClosePreviewRaiseTheirEvents()
        {
            new StubMachine(CAMERA);
            var events = new List<WebcamEvent>();
            using (var gateway = new WebcamGateway())
            {
                gateway.WebcamEventNotified += (sender, e) => events.Add(e.Event);
                // OpenPreview works without a prior Start.
                gateway.OpenPreview();
                gateway.ClosePreview();
            }

            Assert.Equal(new[] { WebcamEvent.OPEN_TEXTURE, WebcamEvent.CLOSED }, events);
        }

        [Fact]
        public void SettingOptionsAreListedAndAnUpdateIsNotified()
        {
            // The number after option selects the setting. FOV lists only the 43 lines, in file
            // order, and skips the 47 line.
            new StubMachine(CAMERA, "option 43 0 Wide", "option 47 12 1080p", "option 43 4 Linear");
            var changes = new List<(CameraSetting, Fov)>();
            using (var gateway = new WebcamGateway())
            {
                gateway.CameraSettingNotified +=
                    (sender, e) => changes.Add((e.Id, EnumHelper.ConvertTo((int)e.Value, Fov.INVALID)));

                var options = gateway.GetWebcamSettingOptions(CameraSetting.FOV);
                Assert.Equal(new[] { "Wide", "Linear" }, options.Select(o => o.Label));
                Assert.Equal(new long[] { 0, 4 }, options.Select(o => o.Id));

                // The update notifies the value 4, which ConvertTo turns into Fov.LINEAR.
                gateway.UpdateWebcamSetting(CameraSetting.FOV, 4);
            }

            Assert.Equal(new[] { (CameraSetting.FOV, Fov.LINEAR) }, changes);
        }

        [Fact]
        public void GpuOptionsAreListedAndOneIsChosenByIndex()
        {
            // There is no usb line here, yet HostConfig is set right after construction, without
            // Start.
            var machine = new StubMachine("gpu 0x10de 0xc100 1 2 3 Discrete", "gpu 0x8086 0xc000 0 0 3 Integrated");
            using (var gateway = new WebcamGateway())
            {
                var options = gateway.HostConfig.GetGpuOptions();
                Assert.Equal(new[] { "Discrete", "Integrated" }, options.Select(o => o.Label));
                Assert.Equal(new long[] { 0x10de, 0x8086 }, options.Select(o => o.Id));

                gateway.HostConfig.SetGpuOptionByIndex(1);
                // An index at the count is out of the list and sends nothing.
                gateway.HostConfig.SetGpuOptionByIndex(2);
            }

            // Index 1 sent the second option's Id, 0x8086, logged in decimal as 32902. Index 2
            // left no line.
            Assert.Equal(new[] { "gpu 32902" }, machine.Log());
        }

        [Fact]
        public void DisposeTwiceIsHarmless()
        {
            new StubMachine(CAMERA);
            var gateway = new WebcamGateway();
            gateway.Dispose();
            gateway.Dispose();

            // Dispose clears HostConfig, and the second call does not throw.
            Assert.Null(gateway.HostConfig);
        }
    }
}
