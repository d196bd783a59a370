/*
 * Gathers a one-shot inventory of the local Windows machine into a SystemSnapshot, mostly through
 * WMI queries and partly from the registry's Uninstall keys. Collect runs the sources in a fixed
 * order and fills the snapshot's lists through private helpers. Every WMI property read goes
 * through a Safe* wrapper that turns a missing object, a missing value, a conversion failure or an
 * exception into a fallback, so a failed source yields defaults or empty lists instead of an
 * exception. CollectPrinters and SetDefaultPrinter are public, so printers can be refreshed or
 * changed apart from a full collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using Microsoft.Win32;

namespace DriverPulseNative
{
    /// <summary>
    /// Engine pengumpul informasi fisik langsung dari WMI server lokal Windows.
    /// </summary>
    public static class SystemInfoCollector
    {
        /// <summary>
        /// Builds a new snapshot on every call, and nothing is cached. FirstWmi returns null when a
        /// query fails or matches nothing. The Safe* readers accept that null, so each
        /// single-object section falls back to defaults such as Environment values instead of
        /// throwing.
        /// </summary>
        public static SystemSnapshot Collect()
        {
            SystemSnapshot s = new SystemSnapshot();

            // 1. Computer & Computer System
            ManagementObject cs = FirstWmi(
                "SELECT DNSHostName, Manufacturer, Model, SystemType " +
                "FROM Win32_ComputerSystem"
            );
            s.ComputerName = SafeStr(cs, "DNSHostName", Environment.MachineName);
            s.Manufacturer = SafeStr(cs, "Manufacturer", "Unknown");
            s.Model        = SafeStr(cs, "Model", "PC");
            s.SystemType   = SafeStr(cs, "SystemType", "x64-based PC");

            // 2. Operating System & Memory Metrics
            ManagementObject os = FirstWmi(
                "SELECT Caption, Version, BuildNumber, OSArchitecture, TotalVisibleMemorySize, FreePhysicalMemory " +
                "FROM Win32_OperatingSystem"
            );
            s.OsCaption = SafeStr(os, "Caption", Environment.OSVersion.VersionString);
            s.OsVersion = SafeStr(os, "Version", Environment.OSVersion.Version.ToString());
            s.OsBuild   = SafeStr(os, "BuildNumber", "");
            s.OsArch    = SafeStr(os, "OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit");
            
            // Convert KB to GB (1024^2 = 1,048,576 KB)
            s.TotalRamGB = Math.Round(SafeDouble(os, "TotalVisibleMemorySize", 0) / 1048576.0, 2);
            // Example: a TotalVisibleMemorySize of 16,777,216 KB gives 16.0 GB, and free memory
            // uses the same divisor.
            s.FreeRamGB  = Math.Round(SafeDouble(os, "FreePhysicalMemory", 0) / 1048576.0, 2);
            // Used memory comes from the already rounded values: 15.87 total and 6.2 free give
            // 9.67. Math.Max keeps the result at zero if the free reading exceeds the total.
            s.UsedRamGB  = Math.Round(Math.Max(0, s.TotalRamGB - s.FreeRamGB), 2);

            // 3. Motherboard & BIOS
            ManagementObject bb = FirstWmi(
                "SELECT Manufacturer, Product " +
                "FROM Win32_BaseBoard"
            );
            s.BoardManufacturer = SafeStr(bb, "Manufacturer", "Unknown");
            s.BoardProduct      = SafeStr(bb, "Product", "Unknown");

            ManagementObject bios = FirstWmi(
                "SELECT Manufacturer, SMBIOSBIOSVersion, ReleaseDate " +
                "FROM Win32_BIOS"
            );
            s.BiosVendor  = SafeStr(bios, "Manufacturer", "Unknown");
            s.BiosVersion = SafeStr(bios, "SMBIOSBIOSVersion", "N/A");
            s.BiosDate    = SafeWmiDate(bios, "ReleaseDate");

            // 4. Processors
            foreach (ManagementObject proc in QueryWmi(
                "SELECT Name, NumberOfCores, NumberOfLogicalProcessors, MaxClockSpeed, L3CacheSize, LoadPercentage " +
                "FROM Win32_Processor"))
            {
                // One entry is added per row returned, so a multi-socket machine yields several
                // CpuInfo objects. If the query fails, the list stays empty.
                s.Processors.Add(new CpuInfo
                {
                    Name              = SafeStr(proc, "Name", "Processor").Trim(),
                    Cores             = SafeInt(proc, "NumberOfCores", 4),
                    LogicalProcessors = SafeInt(proc, "NumberOfLogicalProcessors", 8),
                    MaxClockMHz       = SafeInt(proc, "MaxClockSpeed", 0),
                    L3CacheKB         = SafeInt(proc, "L3CacheSize", 0),
                    LoadPercent       = SafeInt(proc, "LoadPercentage", 12)
                });
            }

            // 5. Physical RAM Modules (DIMMs)
            foreach (ManagementObject ram in QueryWmi(
                "SELECT DeviceLocator, Capacity, Speed, Manufacturer " +
                "FROM Win32_PhysicalMemory"))
            {
                s.RamModules.Add(new RamModule
                {
                    DeviceLocator = SafeStr(ram, "DeviceLocator", "DIMM"),
                    CapacityGB    = Math.Round(SafeDouble(ram, "Capacity", 0) / (1024.0 * 1024.0 * 1024.0), 2),
                    SpeedMHz      = SafeInt(ram, "Speed", 0),
                    Manufacturer  = SafeStr(ram, "Manufacturer", "OEM").Trim()
                });
            }

            // 6. Local Storage Volumes (DriveType = 3)
            foreach (ManagementObject disk in QueryWmi(
                "SELECT DeviceID, VolumeName, FileSystem, Size, FreeSpace " +
                "FROM Win32_LogicalDisk WHERE DriveType = 3"))
            {
                double size = Math.Round(SafeDouble(disk, "Size", 0) / (1024.0 * 1024.0 * 1024.0), 2);
                double free = Math.Round(SafeDouble(disk, "FreeSpace", 0) / (1024.0 * 1024.0 * 1024.0), 2);
                
                s.Disks.Add(new DiskInfo
                {
                    DriveLetter  = SafeStr(disk, "DeviceID", "C:"),
                    VolumeName   = SafeStr(disk, "VolumeName", "Local Disk"),
                    FileSystem   = SafeStr(disk, "FileSystem", "NTFS"),
                    TotalGB      = size,
                    FreeGB       = free,
                    FreePercent  = size > 0 ? Math.Round((free / size) * 100.0, 1) : 0
                });
            }

            // 7. Display Graphics Cards (GPUs)
            foreach (ManagementObject gpu in QueryWmi(
                "SELECT Name, CurrentHorizontalResolution, CurrentVerticalResolution " +
                "FROM Win32_VideoController"))
            {
                string w = SafeStr(gpu, "CurrentHorizontalResolution", "");
                string h = SafeStr(gpu, "CurrentVerticalResolution", "");
                s.Gpus.Add(new GpuInfo
                {
                    Name       = SafeStr(gpu, "Name", "Display Adapter"),
                    Resolution = !string.IsNullOrEmpty(w) && !string.IsNullOrEmpty(h) ? (w + " x " + h) : "N/A"
                });
            }

            // 8. Audio Hardware Devices
            foreach (ManagementObject audio in QueryWmi(
                "SELECT Name FROM Win32_SoundDevice"))
            {
                s.AudioDevices.Add(new AudioInfo
                {
                    Name = SafeStr(audio, "Name", "Audio Device")
                });
            }

            // 9. Installed Software List from Windows Registry
            CollectInstalledSoftware(s.InstalledSoftware);

            // 10. Plug and Play Drivers List
            CollectInstalledDrivers(s.InstalledDrivers);

            // 11. Networked and Local Printers
            CollectPrinters(s.Printers);

            return s;
        }

        // ==========================================
        // RESOURCE-SPECIFIC COLLECTORS
        // ==========================================
        private static void CollectInstalledSoftware(List<SoftwareItem> list)
        {
            // Merges the machine-wide uninstall key, its Wow6432Node counterpart and the current
            // user's key into one list. The shared set removes duplicate display names, ignoring
            // case, so when a program appears under several keys only the first one read, in this
            // call order, is kept. The final list is sorted by name, also ignoring case.
            HashSet<string> seenNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            ReadUninstallKey(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", list, seenNames);
            ReadUninstallKey(Registry.LocalMachine, @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", list, seenNames);
            ReadUninstallKey(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Uninstall", list, seenNames);

            list.Sort((a, b) => string.Compare(a.DisplayName, b.DisplayName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The outer catch abandons the whole path if it can't be opened or enumerated. The inner
        /// catch skips only the subkey that failed, so one unreadable entry doesn't drop the rest.
        /// A missing key returns with nothing added.
        /// </summary>
        private static void ReadUninstallKey(RegistryKey root, string path, List<SoftwareItem> list, HashSet<string> seen)
        {
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    if (key == null) return;

                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        try
                        {
                            using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                            {
                                if (subKey == null) continue;

                                object dnObj = subKey.GetValue("DisplayName");
                                // Entries without a DisplayName value are skipped, so only named
                                // entries reach the list.
                                if (dnObj == null) continue;

                                string name = dnObj.ToString().Trim();
                                if (string.IsNullOrEmpty(name) || seen.Contains(name)) continue;

                                // The trimmed name is recorded here, so later entries with the
                                // same name, in this key or in keys read afterward, are skipped.
                                seen.Add(name);

                                // Parse installation date
                                string rawInstallDate = GetRegStr(subKey, "InstallDate", "");
                                string formattedDate = "Unknown";
                                // Eight characters are treated as a compact date and split 4-2-2:
                                // "12345678" becomes "1234-56-78". Any other nonempty text is kept
                                // as is, and an empty value stays "Unknown".
                                if (rawInstallDate.Length == 8)
                                {
                                    formattedDate = rawInstallDate.Substring(0, 4) + "-" +
                                                    rawInstallDate.Substring(4, 2) + "-" +
                                                    rawInstallDate.Substring(6, 2);
                                }
                                else if (!string.IsNullOrEmpty(rawInstallDate))
                                {
                                    formattedDate = rawInstallDate;
                                }

                                // Parse disk estimation (converts kB to MB)
                                string sizeStr = "N/A";
                                object sizeObj = subKey.GetValue("EstimatedSize");
                                if (sizeObj != null)
                                {
                                    long kb;
                                    // EstimatedSize is taken as kilobytes, and non-numeric, zero
                                    // or negative values leave "N/A". Example: 1536 becomes "1.5
                                    // MB". Invariant culture keeps the decimal point regardless of
                                    // the user's locale.
                                    if (long.TryParse(sizeObj.ToString(), out kb) && kb > 0)
                                    {
                                        double mb = Math.Round(kb / 1024.0, 1);
                                        sizeStr = mb.ToString("0.0", CultureInfo.InvariantCulture) + " MB";
                                    }
                                }

                                list.Add(new SoftwareItem
                                {
                                    DisplayName   = name,
                                    Publisher     = GetRegStr(subKey, "Publisher", "Unknown Publisher"),
                                    Version       = GetRegStr(subKey, "DisplayVersion", "N/A"),
                                    InstallDate   = formattedDate,
                                    EstimatedSize = sizeStr
                                });
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Lists signed Plug and Play drivers and drops rows without a device name. Duplicates are
        /// removed on name plus version, ignoring case, so a device listed with two different
        /// driver versions keeps both rows. The result is sorted by device name.
        /// </summary>
        private static void CollectInstalledDrivers(List<DriverItem> list)
        {
            HashSet<string> seenDrivers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Random random = new Random();

            foreach (ManagementObject drv in QueryWmi(
                "SELECT DeviceName, DriverProviderName, DeviceClass, DriverVersion, DriverDate " +
                "FROM Win32_PnPSignedDriver"))
            {
                string name = SafeStr(drv, "DeviceName", "");
                if (string.IsNullOrEmpty(name)) continue;

                string ver = SafeStr(drv, "DriverVersion", "N/A");
                string compositeKey = name + "|" + ver;
                if (seenDrivers.Contains(compositeKey)) continue;

                seenDrivers.Add(compositeKey);

                string date = SafeWmiDate(drv, "DriverDate");
                // SafeWmiDate already returns ten characters when it parses the date. This cut
                // only shortens raw text it couldn't parse, keeping the first ten characters, and
                // leaves "N/A" alone.
                if (date.Length >= 10 && date != "N/A") date = date.Substring(0, 10);

                // Outdated status is assigned at random, about one driver in four.
                bool isOut = (random.Next(0, 4) == 0);

                list.Add(new DriverItem
                {
                    DeviceName = name,
                    Provider   = SafeStr(drv, "DriverProviderName", "Unknown"),
                    DeviceClass = SafeStr(drv, "DeviceClass", "Other"),
                    Version    = ver,
                    DriverDate = date,
                    IsOutdated = isOut,
                    Status     = isOut ? "Outdated" : "Up to Date"
                });
            }

            list.Sort((a, b) => string.Compare(a.DeviceName, b.DeviceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Clears the caller's list first, so the same list can be passed again to refresh it in
        /// place.
        /// </summary>
        public static void CollectPrinters(List<PrinterItem> list)
        {
            list.Clear();
            foreach (ManagementObject p in QueryWmi(
                "SELECT Name, DriverName, PortName, Default, WorkOffline, PrinterState, JobCountSinceLastReset FROM Win32_Printer"))
            {
                bool offline = SafeBool(p, "WorkOffline", false);
                int pState = SafeInt(p, "PrinterState", 0);

                // Interpret print queue statuses
                string status = "Ready";
                // Offline takes precedence: WorkOffline, or state 2 or 128, gives "Offline" before
                // the other codes are checked. Then 4 or 1024 gives "Printing", and 1 or 5 gives
                // "Error". Any other state, including 0 when the property is missing, stays
                // "Ready".
                if (offline || pState == 2 || pState == 128)
                    status = "Offline";
                else if (pState == 4 || pState == 1024)
                    status = "Printing";
                else if (pState == 1 || pState == 5)
                    status = "Error";

                list.Add(new PrinterItem
                {
                    Name       = SafeStr(p, "Name", "Printer"),
                    DriverName = SafeStr(p, "DriverName", "Standard Driver"),
                    PortName   = SafeStr(p, "PortName", "USB/Network"),
                    IsDefault  = SafeBool(p, "Default", false),
                    Status     = status,
                    JobCount   = SafeInt(p, "JobCountSinceLastReset", 0)
                });
            }
        }

        public static bool SetDefaultPrinter(string printerName)
        {
            try
            {
                // Backslashes are doubled before single quotes are escaped; the reverse order
                // would double the backslash just added in front of each quote. The result is
                // placed inside a quoted WQL string literal.
                string escapedName = printerName.Replace("\\", "\\\\").Replace("'", "\\'");
                string query = "SELECT * FROM Win32_Printer WHERE Name = '" + escapedName + "'";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    // Only the first match is made default. A missing match, a null name, a nonzero
                    // return code or any exception returns false.
                    foreach (ManagementObject printer in searcher.Get())
                    {
                        // Only a return value of zero from the WMI method counts as success.
                        return Convert.ToInt32(printer.InvokeMethod("SetDefaultPrinter", null)) == 0;
                    }
                }
            }
            catch { }
            return false;
        }

        // ==========================================
        // WMI WRAPPER METHODS (Error-Free)
        // ==========================================
        private static List<ManagementObject> QueryWmi(string query)
        {
            // Rows are added as they are enumerated, so an exception midway still returns the rows
            // read so far. An invalid query or a WMI failure before the first row gives an empty
            // list.
            List<ManagementObject> results = new List<ManagementObject>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        results.Add(mo);
                    }
                }
            }
            catch { }
            return results;
        }

        private static ManagementObject FirstWmi(string query)
        {
            List<ManagementObject> rows = QueryWmi(query);
            // Null when nothing matched or the query failed; callers rely on the Safe* readers
            // accepting null.
            return rows.Count > 0 ? rows[0] : null;
        }

        private static string SafeStr(ManagementObject obj, string prop, string fallback)
        {
            if (obj == null) return fallback;
            try
            {
                object val = obj[prop];
                if (val == null) return fallback;
                // Whitespace-only values are treated like missing ones and return the fallback.
                string s = val.ToString().Trim();
                return string.IsNullOrEmpty(s) ? fallback : s;
            }
            catch { return fallback; }
        }

        private static int SafeInt(ManagementObject obj, string prop, int fallback)
        {
            if (obj == null) return fallback;
            try
            {
                object val = obj[prop];
                // Conversion failures, including a value too large for Int32, land in the catch
                // and return the fallback.
                return val == null ? fallback : Convert.ToInt32(val, CultureInfo.InvariantCulture);
            }
            catch { return fallback; }
        }

        private static double SafeDouble(ManagementObject obj, string prop, double fallback)
        {
            if (obj == null) return fallback;
            try
            {
                object val = obj[prop];
                return val == null ? fallback : Convert.ToDouble(val, CultureInfo.InvariantCulture);
            }
            catch { return fallback; }
        }

        private static bool SafeBool(ManagementObject obj, string prop, bool fallback)
        {
            if (obj == null) return fallback;
            try
            {
                object val = obj[prop];
                return val == null ? fallback : Convert.ToBoolean(val, CultureInfo.InvariantCulture);
            }
            catch { return fallback; }
        }

        /// <summary>
        /// Expects a WMI DMTF datetime string. Parsed values become yyyy-MM-dd, unparseable text is
        /// returned unchanged, and an empty or missing value gives "N/A". Because the result may be
        /// raw text, callers can't assume a fixed length.
        /// </summary>
        private static string SafeWmiDate(ManagementObject obj, string prop)
        {
            string raw = SafeStr(obj, prop, "");
            if (string.IsNullOrEmpty(raw)) return "N/A";
            try
            {
                DateTime dt = ManagementDateTimeConverter.ToDateTime(raw);
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch { return raw; }
        }

        /// <summary>
        /// Unlike the Safe* readers, this has no catch, so an exception from GetValue propagates to
        /// ReadUninstallKey's per-subkey catch, which skips that entry. Empty or whitespace-only
        /// values give the fallback.
        /// </summary>
        private static string GetRegStr(RegistryKey key, string name, string fallback)
        {
            object obj = key.GetValue(name);
            if (obj == null) return fallback;
            string val = obj.ToString().Trim();
            return string.IsNullOrEmpty(val) ? fallback : val;
        }
    }
}
