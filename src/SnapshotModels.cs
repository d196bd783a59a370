/*
 * Plain data classes that hold one snapshot of a Windows machine's hardware, operating system,
 * installed software, drivers and printers, as filled by SystemInfoCollector.Collect.
 * SystemSnapshot is the root and owns one list per repeating item type, while the other classes
 * are row types with no behavior. Sizes are stored already converted to gigabytes and rounded.
 * Dates, sizes and statuses in the software, driver and printer rows are preformatted strings
 * rather than typed values.
 */
using System;
using System.Collections.Generic;

namespace DriverPulseNative
{
    /// <summary>
    /// Model lengkap satu sesi snapshot sistem fisik Windows.
    /// </summary>
    public class SystemSnapshot
    {
        public string ComputerName { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string SystemType { get; set; }
        public string OsCaption { get; set; }
        public string OsVersion { get; set; }
        public string OsBuild { get; set; }
        public string OsArch { get; set; }
        public string BoardManufacturer { get; set; }
        public string BoardProduct { get; set; }
        public string BiosVendor { get; set; }
        public string BiosVersion { get; set; }
        public string BiosDate { get; set; }
        public List<CpuInfo> Processors { get; set; }
        /// <summary>
        /// Gigabytes rounded to two decimals. The collector derives UsedRamGB from the other two
        /// rounded values and floors it at zero.
        /// </summary>
        public double TotalRamGB { get; set; }
        public double FreeRamGB { get; set; }
        public double UsedRamGB { get; set; }
        public List<RamModule> RamModules { get; set; }
        public List<DiskInfo> Disks { get; set; }
        public List<GpuInfo> Gpus { get; set; }
        public List<AudioInfo> AudioDevices { get; set; }
        public List<SoftwareItem> InstalledSoftware { get; set; }
        public List<DriverItem> InstalledDrivers { get; set; }
        public List<PrinterItem> Printers { get; set; }

        /// <summary>
        /// Every list starts empty rather than null. Collectors can then call Add directly, and
        /// consumers can iterate a snapshot even when a WMI or registry source returned nothing.
        /// </summary>
        public SystemSnapshot()
        {
            Processors = new List<CpuInfo>();
            RamModules = new List<RamModule>();
            Disks = new List<DiskInfo>();
            Gpus = new List<GpuInfo>();
            AudioDevices = new List<AudioInfo>();
            InstalledSoftware = new List<SoftwareItem>();
            InstalledDrivers = new List<DriverItem>();
            Printers = new List<PrinterItem>();
        }
    }

    public class CpuInfo
    {
        public string Name { get; set; }
        public int Cores { get; set; }
        public int LogicalProcessors { get; set; }
        public int MaxClockMHz { get; set; }
        public int L3CacheKB { get; set; }
        public int LoadPercent { get; set; }
    }

    public class RamModule
    {
        public string DeviceLocator { get; set; }
        public double CapacityGB { get; set; }
        public int SpeedMHz { get; set; }
        public string Manufacturer { get; set; }
    }

    public class DiskInfo
    {
        public string DriveLetter { get; set; }
        public string VolumeName { get; set; }
        public string FileSystem { get; set; }
        public double TotalGB { get; set; }
        public double FreeGB { get; set; }
        /// <summary>
        /// A percentage from 0 to 100 with one decimal. It is set to 0 when TotalGB is 0, so a
        /// zero-sized volume never causes a division by zero.
        /// </summary>
        public double FreePercent { get; set; }
    }

    public class GpuInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// Either "width x height" or "N/A" when either dimension is missing.
        /// </summary>
        public string Resolution { get; set; }
    }

    public class AudioInfo
    {
        public string Name { get; set; }
    }

    public class SoftwareItem
    {
        public string DisplayName { get; set; }
        public string Publisher { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Preformatted text: eight-character registry values are split into dash-separated parts,
        /// other nonempty values are kept raw, and missing ones become "Unknown".
        /// </summary>
        public string InstallDate { get; set; }
        public string EstimatedSize { get; set; }
    }

    public class DriverItem
    {
        public string DeviceName { get; set; }
        public string Provider { get; set; }
        public string DeviceClass { get; set; }
        public string Version { get; set; }
        public string DriverDate { get; set; }
        /// <summary>
        /// Text that mirrors IsOutdated: "Outdated" or "Up to Date".
        /// </summary>
        public string Status { get; set; }
        public bool IsOutdated { get; set; }
    }

    public class PrinterItem
    {
        public string Name { get; set; }
        public string DriverName { get; set; }
        public string PortName { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// One of "Ready", "Offline", "Printing" or "Error", as derived in CollectPrinters.
        /// </summary>
        public string Status { get; set; }
        public int JobCount { get; set; }
    }
}
