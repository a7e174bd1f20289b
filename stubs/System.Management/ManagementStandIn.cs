// Stand-in for WMI's System.Management, which these machines lack (Mono's throws NotImplementedException).
// Not Microsoft's code: written from the calls in Oblafen.Utilities/src/ExtraSystemInformation.cs, it
// answers the two queries made there from the machine itself (/proc/meminfo, /proc/cpuinfo) and no other.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
        internal readonly string QueryString;

        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }
    }

    public class ManagementObject
    {
        private readonly string propertyName;
        private readonly object propertyValue;

        internal ManagementObject(string propertyName, object propertyValue)
        {
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
        }

        public object this[string propertyName]
        {
            get
            {
                if (!string.Equals(propertyName, this.propertyName, StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("The WMI stand-in has no property " + propertyName);
                return propertyValue;
            }
        }
    }

    public class ManagementObjectCollection : System.Collections.IEnumerable, IDisposable
    {
        private readonly IEnumerable<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        // The objects are read into memory: there is nothing to release.
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            switch (query.QueryString.Trim().ToLowerInvariant())
            {
                case "select * from win32_physicalmemory":
                    return new ManagementObjectCollection(new[] { new ManagementObject("Capacity", PhysicalMemoryBytes()) });
                case "select * from win32_processor":
                    return new ManagementObjectCollection(Processors());
                default:
                    throw new NotSupportedException("The WMI stand-in does not answer: " + query.QueryString);
            }
        }

        // The stand-in holds no handle: there is nothing to release.
        public void Dispose()
        {
        }

        // MemTotal in /proc/meminfo is in kB.
        private static ulong PhysicalMemoryBytes()
        {
            string memTotal = File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:"));
            return ulong.Parse(memTotal.Substring(9).Trim().Split(' ')[0], CultureInfo.InvariantCulture) * 1024;
        }

        // One object per processor package ("physical id"), or one where /proc/cpuinfo names none.
        private static List<ManagementObject> Processors()
        {
            return File.ReadAllText("/proc/cpuinfo")
                .Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Fields)
                .GroupBy(fields => fields.TryGetValue("physical id", out string id) ? id : "")
                .Select(package => package.Select(fields => fields.TryGetValue("cpu MHz", out string mhz) ? mhz : null)
                                          .FirstOrDefault(mhz => mhz != null))
                .Select(mhz => new ManagementObject("CurrentClockSpeed", mhz != null
                    ? (uint)Math.Round(double.Parse(mhz, CultureInfo.InvariantCulture))
                    : ScalingCurrentMHz()))
                .ToList();
        }

        private static Dictionary<string, string> Fields(string block)
        {
            var fields = new Dictionary<string, string>();
            foreach (string line in block.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return fields;
        }

        // Where /proc/cpuinfo has no "cpu MHz" (often on Arm): cpu0's current frequency in kHz, or 0.
        private static uint ScalingCurrentMHz()
        {
            const string path = "/sys/devices/system/cpu/cpu0/cpufreq/scaling_cur_freq";
            if (!File.Exists(path))
                return 0;
            return (uint)Math.Round(ulong.Parse(File.ReadAllText(path).Trim(), CultureInfo.InvariantCulture) / 1000.0);
        }
    }
}
