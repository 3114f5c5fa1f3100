// Stand-in for UnityEngine.SystemInfo: plain values read from this machine, the operating system an Android phone's; no graphics device (Unity's "Null Device").
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static readonly Lazy<string> model = new Lazy<string>(() => ReadLine("/sys/class/dmi/id/product_name") ?? Environment.MachineName);
        static readonly Lazy<string> uniqueId = new Lazy<string>(() =>
        {
            string source = ReadLine("/etc/machine-id") ?? Environment.MachineName;
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant();
        });
        static readonly Lazy<int> frequency = new Lazy<int>(() =>
        {
            try
            {
                string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("cpu MHz"));
                if (line != null && double.TryParse(line.Substring(line.IndexOf(':') + 1).Trim(),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double mhz))
                    return (int)mhz;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return 0;
        });

        public static string deviceModel => model.Value;
        public static string deviceUniqueIdentifier => uniqueId.Value;
        public static DeviceType deviceType => DeviceType.Desktop;
        // The phone the game is made for, in the form Unity reports on Android.
        public static string operatingSystem => "Android OS 10 / API-29 (QP1A.190711.020)";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => frequency.Value;
        /// <summary>
        /// Memory the .NET GC may use, which a container or GC limit can lower, not the machine's
        /// physical RAM in MB as Unity gives.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 0;
        public static int graphicsPixelFillrate => -1;

        static string ReadLine(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;
                string text = File.ReadAllText(path).Trim();
                return text.Length == 0 ? null : text;
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
    }

    public enum DeviceType
    {
        Unknown = 0,
        Desktop = 3
    }
}
