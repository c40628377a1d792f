/*
 * Checks the reports AnalyticsHelper builds from the device lines a StubMachine writes. Each gpu
 * line gives one Device:N key set, and the usb connection gives one key set. An undefined feature
 * level reads INVALID, and '-' interfaces read empty. With neither kind of line, both reports are
 * empty.
 */
using JalteTor.Analytics;
using System.Collections.Generic;
using Xunit;

namespace JalteTor.Tests
{
    public class AnalyticsHelperTests
    {
        [Fact]
        public void GraphicsReportHoldsEveryAdapter()
        {
            // After gpu come an id, the feature level, three memory sizes and a label that may
            // contain spaces. N counts lines from 0 rather than using the id, and 0xc100 reads as
            // FEATURE_LEVEL_12_1.
            new StubMachine("gpu 1 0xc100 8589934592 0 17179869184 Discrete GPU", "gpu 2 0xb000 0 134217728 4294967296 Integrated");

            var expected = new Dictionary<string, string>
            {
                { "Device:0:FeatureLevel", "FEATURE_LEVEL_12_1" },
                { "Device:0:DedVideoMemory", "8589934592" },
                { "Device:0:DedSysMemory", "0" },
                { "Device:0:SharedSysMemory", "17179869184" },
                { "Device:0:Label", "Discrete GPU" },
                { "Device:1:FeatureLevel", "FEATURE_LEVEL_11_0" },
                { "Device:1:DedVideoMemory", "0" },
                { "Device:1:DedSysMemory", "134217728" },
                { "Device:1:SharedSysMemory", "4294967296" },
                { "Device:1:Label", "Integrated" },
            };
            Assert.Equal(expected, AnalyticsHelper.GetGraphicsDeviceInfoProperties());
        }

        [Fact]
        public void UnknownFeatureLevelIsReportedInvalid()
        {
            // 0x9400 lies between FEATURE_LEVEL_9_3 and FEATURE_LEVEL_10_0, so it matches no
            // member.
            new StubMachine("gpu 1 0x9400 0 0 0 Old");

            Assert.Equal("INVALID", AnalyticsHelper.GetGraphicsDeviceInfoProperties()["Device:0:FeatureLevel"]);
        }

        [Fact]
        public void UsbReportDescribesTheConnection()
        {
            // Speed 3 maps to SUPER_SPEED, and the nine flag digits, read left to right, give
            // IsUsb110 through IsTypeC. Only the Webcam line's values appear, not the Hub's.
            new StubMachine("usb 7 239 1 3 3 011110011 14,14,1 Webcam", "usb 8 9 0 1 2 110000000 9 Hub");

            var expected = new Dictionary<string, string>
            {
                { "Label", "Webcam" },
                { "Id", "7" },
                { "DeviceClass", "239" },
                { "HubIndex", "1" },
                { "PortIndex", "3" },
                { "Speed", "SUPER_SPEED" },
                { "IsUsb110", "False" },
                { "IsUsb200", "True" },
                { "IsUsb300", "True" },
                { "IsOperatingAtSuperSpeedOrHigher", "True" },
                { "IsSuperSpeedCapableOrHigher", "True" },
                { "IsOperatingAtSuperSpeedPlusOrHigher", "False" },
                { "IsSuperSpeedPlusCapableOrHigher", "False" },
                { "IsCommsDevice", "True" },
                { "IsTypeC", "True" },
                { "Interfaces", "14,14,1" },
                { "IsRndis", "True" },
            };
            Assert.Equal(expected, AnalyticsHelper.GetUsbConnectionProperties());
        }

        [Fact]
        public void UsbWithoutInterfacesReportsNone()
        {
            // The '-' interfaces field still yields the key, with an empty value.
            new StubMachine("usb 7 239 1 3 2 010000000 - Webcam");

            Assert.Equal("", AnalyticsHelper.GetUsbConnectionProperties()["Interfaces"]);
        }

        [Fact]
        public void NoAdapterOrUsbGivesEmptyReports()
        {
            // An option line alone has no gpu or usb line, so both dictionaries are empty but
            // present.
            new StubMachine("option 43 0 Wide");

            Assert.Empty(AnalyticsHelper.GetGraphicsDeviceInfoProperties());
            Assert.Empty(AnalyticsHelper.GetUsbConnectionProperties());
        }
    }
}
