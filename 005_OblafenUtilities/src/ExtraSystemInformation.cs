using System.Management;

namespace Oblafen.Utilities
{
    public class ExtraSystemInformation
    {
        public static long GetPhysicalMemoryCapacity()
        {
            ObjectQuery winQuery = new ObjectQuery("select * from Win32_PhysicalMemory");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery);
            ulong totalPhysicalMemoryCapacity = 0;
            foreach (ManagementObject item in searcher.Get())
            {
                totalPhysicalMemoryCapacity += (ulong)item["Capacity"];
            }
            return ((long)totalPhysicalMemoryCapacity);
        }

        public static long GetProcessorCurrentClockSpeed()
        {
            ObjectQuery winQuery = new ObjectQuery("select * from Win32_Processor");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery);
            ulong totalCurrentClockSpeed = 0;
            foreach (ManagementObject item in searcher.Get())
            {
                totalCurrentClockSpeed += (uint)item["CurrentClockSpeed"];
            }
            return ((long)totalCurrentClockSpeed);
        }
    }
}
