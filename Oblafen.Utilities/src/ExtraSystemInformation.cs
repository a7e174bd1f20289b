/*
 * Reads hardware figures over WMI by summing one property across every instance a query returns.
 * Memory capacity is the total of all memory modules. Clock speed is the total of all processors,
 * so two processors at 2400 give 4800. Each searcher and result collection is disposed, and with
 * no instances both methods return zero.
 */
using System.Management;

namespace Oblafen.Utilities
{
    public class ExtraSystemInformation
    {
        public static long GetPhysicalMemoryCapacity()
        {
            ObjectQuery winQuery = new ObjectQuery("select * from Win32_PhysicalMemory");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery))
            using (ManagementObjectCollection items = searcher.Get())
            {
                ulong totalPhysicalMemoryCapacity = 0;
                foreach (ManagementObject item in items)
                {
                    // The unboxing casts only succeed if WMI returns exactly ulong here and uint
                    // below; any other boxed type throws InvalidCastException.
                    totalPhysicalMemoryCapacity += (ulong)item["Capacity"];
                }
                return ((long)totalPhysicalMemoryCapacity);
            }
        }

        public static long GetProcessorCurrentClockSpeed()
        {
            ObjectQuery winQuery = new ObjectQuery("select * from Win32_Processor");
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery))
            using (ManagementObjectCollection items = searcher.Get())
            {
                ulong totalCurrentClockSpeed = 0;
                foreach (ManagementObject item in items)
                {
                    totalCurrentClockSpeed += (uint)item["CurrentClockSpeed"];
                }
                return ((long)totalCurrentClockSpeed);
            }
        }
    }
}
