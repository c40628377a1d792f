/*
 * Gathers hardware facts into flat string-to-string dictionaries for analytics, one for every
 * graphics adapter and one for a single USB connection. Each method creates a native-backed
 * wrapper in a using block and calls Initialize. Only when that returns true does it read values
 * and store them as strings via ToString. Leaving the block disposes the wrapper, which releases
 * its native handle. When Initialize fails, the caller gets an empty dictionary, not null or an
 * exception.
 */
using JalteTor.Device;
using System.Collections.Generic;

namespace JalteTor.Analytics
{
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Keys follow Device:{index}:{name}, so adapter 0's feature level is stored under
        /// Device:0:FeatureLevel and adapter 1's label under Device:1:Label. The index keeps every
        /// key unique, so Dictionary.Add never meets a duplicate. A count of 0 leaves the result
        /// empty.
        /// </summary>
        public static IDictionary<string, string> GetGraphicsDeviceInfoProperties()
        {
            var properties = new Dictionary<string, string>();

            using (var graphicsDeviceInfoList = new GraphicsDeviceInfoList())
            {
                if (graphicsDeviceInfoList.Initialize())
                {
                    // Read the count once, after Initialize succeeded; every per-device getter
                    // below expects an index from 0 to count-1 on the same handle.
                    var deviceCount = graphicsDeviceInfoList.GetDeviceCount();

                    for (var deviceIdx = 0; deviceIdx < deviceCount; ++deviceIdx)
                    {
                        properties.Add(
                            string.Format("Device:{0}:{1}", deviceIdx, "FeatureLevel"),
                            graphicsDeviceInfoList.GetFeatureLevel(deviceIdx).ToString());
                        properties.Add(
                            string.Format("Device:{0}:{1}", deviceIdx, "DedVideoMemory"),
                            graphicsDeviceInfoList.GetDedicatedVideoMemory(deviceIdx).ToString());
                        properties.Add(
                            string.Format("Device:{0}:{1}", deviceIdx, "DedSysMemory"),
                            graphicsDeviceInfoList.GetDedicatedSystemMemory(deviceIdx).ToString());
                        properties.Add(
                            string.Format("Device:{0}:{1}", deviceIdx, "SharedSysMemory"),
                            graphicsDeviceInfoList.GetSharedSystemMemory(deviceIdx).ToString());
                        // GetLabel yields null when the native pointer is null; Dictionary accepts
                        // null values, so the entry is still added.
                        properties.Add(
                            string.Format("Device:{0}:{1}", deviceIdx, "Label"),
                            graphicsDeviceInfoList.GetLabel(deviceIdx));
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Stores fixed keys for one connection. The flags become "True" or "False", and Speed
        /// becomes the UsbSpeed member name (INVALID for unknown codes).
        /// </summary>
        public static IDictionary<string, string> GetUsbConnectionProperties()
        {
            var properties = new Dictionary<string, string>();

            using (var usbConnection = new UsbConnection())
            {
                if (usbConnection.Initialize())
                {
                    properties.Add("Label", usbConnection.GetLabel());
                    properties.Add("Id", usbConnection.GetId().ToString());
                    properties.Add("DeviceClass", usbConnection.GetGlobalDeviceClass().ToString());
                    properties.Add("HubIndex", usbConnection.GetHubIndex().ToString());
                    properties.Add("PortIndex", usbConnection.GetPortIndex().ToString());
                    properties.Add("Speed", usbConnection.GetSpeed().ToString());
                    properties.Add("IsUsb110", usbConnection.IsUsb110().ToString());
                    properties.Add("IsUsb200", usbConnection.IsUsb200().ToString());
                    properties.Add("IsUsb300", usbConnection.IsUsb300().ToString());
                    properties.Add("IsOperatingAtSuperSpeedOrHigher", usbConnection.IsOperatingAtSuperSpeedOrHigher().ToString());
                    properties.Add("IsSuperSpeedCapableOrHigher", usbConnection.IsSuperSpeedCapableOrHigher().ToString());
                    properties.Add("IsOperatingAtSuperSpeedPlusOrHigher", usbConnection.IsOperatingAtSuperSpeedPlusOrHigher().ToString());
                    properties.Add("IsSuperSpeedPlusCapableOrHigher", usbConnection.IsSuperSpeedPlusCapableOrHigher().ToString());
                    properties.Add("IsCommsDevice", usbConnection.IsCommsDevice().ToString());
                    properties.Add("IsTypeC", usbConnection.IsTypeC().ToString());

                    // The first class is written alone and each later one gets a leading comma, so
                    // there is no trailing comma. Three interfaces with classes 1, 2 and 3 give
                    // "1,2,3", and a count of 0 or less stores an empty string.
                    var interfacesCsv = "";
                    var interfaceDescriptorsCount = usbConnection.GetInterfaceDescriptorsCount();
                    if (interfaceDescriptorsCount > 0)
                    {
                        interfacesCsv = string.Format("{0}", usbConnection.GetInterfaceDescriptorClass(0));
                        for (var index = 1; index < interfaceDescriptorsCount; ++index)
                        {
                            interfacesCsv +=
                                string.Format(",{0}", usbConnection.GetInterfaceDescriptorClass(index));
                        }
                    }
                    properties.Add("Interfaces", interfacesCsv);
                    properties.Add("IsRndis", usbConnection.IsCommsDevice().ToString());
                }
            }

            return properties;
        }
    }
}
