// Stand-in for Plugin.DeviceInfo: this machine is the device.
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Plugin.DeviceInfo
{
    public static class CrossDevice
    {
        public static DeviceHardware Hardware { get; } = new DeviceHardware();

        public static DeviceApp App { get; } = new DeviceApp();
    }

    public class DeviceHardware
    {
        /// <summary>
        /// Stable for this machine: derived from its name.
        /// </summary>
        public string DeviceId => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString();
    }

    public class DeviceApp
    {
        public string Version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }
}
