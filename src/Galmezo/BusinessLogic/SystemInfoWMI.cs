/*
 * Fills the SystemInfo records from WMI. Query returns every instance of a class as a list, and
 * Text turns one property into trimmed text. The OS, processor and memory readers take the first
 * instance; network keeps only adapters flagged physical, and drives take every logical disk.
 * Numbers go through Convert, so a missing numeric property becomes zero, while an empty query
 * result makes First throw to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// System information read through WMI. A probe that WMI cannot answer throws, and the caller
    /// (StaticMethods.AssignOrDefault) falls back.
    /// </summary>
    internal static class SystemInfoWMI
    {
        private static List<ManagementBaseObject> Query(string wmiClass)
        {
            // A SelectQuery given only a class name selects all properties of all instances.
            using (var searcher = new ManagementObjectSearcher(new SelectQuery(wmiClass)))
            using (ManagementObjectCollection results = searcher.Get())
            {
                // ToList enumerates every result while the searcher and collection are still open.
                return results.Cast<ManagementBaseObject>().ToList();
            }
        }

        private static string Text(ManagementBaseObject item, string property)
        {
            // Every string field in the records passes through here.
            return Convert.ToString(item[property])?.Trim();
        }

        internal static SystemInfo.OS GetOSInfo()
        {
            // First throws when the query returns no instance, and that exception reaches the
            // caller.
            ManagementBaseObject os = Query("Win32_OperatingSystem").First();
            return new SystemInfo.OS { Name = Text(os, "Caption"), Version = Text(os, "Version"), Architecture = Text(os, "OSArchitecture") };
        }

        internal static SystemInfo.CPU GetProcessorInfo()
        {
            List<ManagementBaseObject> processors = Query("Win32_Processor");
            // The first processor supplies name, cores, speed and width; with two sockets,
            // NumberOfCPUs is 2 but NumberOfCores is only the first one's count.
            ManagementBaseObject main = processors.First();
            return new SystemInfo.CPU
            {
                MainCPU = Text(main, "Name"),
                NumberOfCores = Convert.ToInt32(main["NumberOfCores"]),
                Speed = Convert.ToInt32(main["CurrentClockSpeed"]),
                NumberOfCPUs = processors.Count,
                DataWidth = Convert.ToInt32(main["DataWidth"])
            };
        }

        /// <summary>
        /// Total physical memory in bytes.
        /// </summary>
        internal static long GetMemory()
        {
            // WMI gives TotalPhysicalMemory as an unsigned 64-bit value, which is converted to
            // long; 16 GiB gives 17179869184.
            return Convert.ToInt64(Query("Win32_ComputerSystem").First()["TotalPhysicalMemory"]);
        }

        internal static SystemInfo.Network[] GetNetworkInfo()
        {
            // An adapter with no PhysicalAdapter value converts to false and is dropped. Speed
            // uses integer division, so 1000000000 becomes 1000 and an unset speed becomes 0.
            // Status is the numeric NetConnectionStatus code as text, not a name.
            return Query("Win32_NetworkAdapter")
                .Where(adapter => Convert.ToBoolean(adapter["PhysicalAdapter"]))
                .Select(adapter => new SystemInfo.Network
                {
                    Type = Text(adapter, "AdapterType"),
                    Name = Text(adapter, "NetConnectionID"),
                    Description = Text(adapter, "Description"),
                    Speed = Convert.ToUInt64(adapter["Speed"]) / 1000000,
                    Status = Text(adapter, "NetConnectionStatus")
                }).ToArray();
        }

        internal static SystemInfo.FileSystemInfo[] GetFileSystemInfo()
        {
            // One record per logical disk in WMI's order; DeviceID is the letter with a colon,
            // such as "C:".
            return Query("Win32_LogicalDisk")
                .Select(disk => new SystemInfo.FileSystemInfo { DriveLetter = Text(disk, "DeviceID"), FileSystem = Text(disk, "FileSystem") })
                .ToArray();
        }
    }
}
