// Stand-in for the Unity engine: SystemInfo, the machine's description; the graphics device is Unity's null device, as nothing renders.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : string.Empty); }
        }

        public static string processorType
        {
            get
            {
                const string cpuInfo = "/proc/cpuinfo";
                if (File.Exists(cpuInfo))
                {
                    var model = File.ReadLines(cpuInfo).FirstOrDefault(l => l.StartsWith("model name"));
                    if (model != null && model.Contains(":"))
                    {
                        return model.Substring(model.IndexOf(':') + 1).Trim();
                    }
                }
                // Where there is no /proc/cpuinfo, this gives only the architecture name, whereas
                // Unity reports the processor's model name.
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "Unity Technologies"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0 [1.0]"; }
        }

        // In megabytes.
        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }
}
