/*
 * Runs SystemInfoCollector against repository text written by each test and named through
 * WMI_REPOSITORY. It checks the derived snapshot fields, the fallbacks when a class has no
 * instance, the printer status rules and a default-printer change that writes back to the file.
 * The variable is process-wide, so these tests depend on the non-parallel setting declared for the
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DriverPulseNative.Tests
{
    public class WmiTests
    {
        // Points the WMI stand-in at a repository file of the test's own.
        private static void Repository(string text)
        {
            // A GUID file name means each test reads only its own text; the files are left in the
            // temp folder.
            string path = Path.Combine(Path.GetTempPath(), "dp-wmi-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, text);
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", path);
        }

        [Fact]
        public void Collect_ComputesTheSnapshotFromWmi()
        {
            // The driver with no DeviceName should be dropped. "wi-fi" 2.0 repeats Wi-Fi 2.0 apart
            // from case and should be dropped. Wi-Fi 3.0 differs in version, so it stays.
            Repository(@"
[Win32_ComputerSystem]
DNSHostName=desk-01
Manufacturer=Contoso
Model=Tower 5
SystemType=x64-based PC
[Win32_OperatingSystem]
Caption=Windows 11 Pro
Version=10.0.22631
BuildNumber=22631
OSArchitecture=64-bit
TotalVisibleMemorySize=16777216
FreePhysicalMemory=4194304
[Win32_BaseBoard]
Manufacturer=Contoso
Product=Z790
[Win32_BIOS]
Manufacturer=AMI
SMBIOSBIOSVersion=1.20
ReleaseDate=20230415000000.000000+000
[Win32_Processor]
Name=  Core i7  
NumberOfCores=8
NumberOfLogicalProcessors=16
MaxClockSpeed=3600
L3CacheSize=24576
LoadPercentage=7
[Win32_PhysicalMemory]
DeviceLocator=DIMM1
Capacity=8589934592
Speed=3200
Manufacturer=Kingston
[Win32_LogicalDisk]
DeviceID=C:
DriveType=3
VolumeName=System
FileSystem=NTFS
Size=107374182400
FreeSpace=26843545600
[Win32_LogicalDisk]
DeviceID=E:
DriveType=2
Size=1073741824
[Win32_VideoController]
Name=GPU One
CurrentHorizontalResolution=1920
CurrentVerticalResolution=1080
[Win32_VideoController]
Name=GPU Two
[Win32_SoundDevice]
Name=Speakers
[Win32_PnPSignedDriver]
DriverVersion=1.0
[Win32_PnPSignedDriver]
DeviceName=Wi-Fi
DriverVersion=2.0
DriverDate=20220101000000.000000+000
[Win32_PnPSignedDriver]
DeviceName=wi-fi
DriverVersion=2.0
[Win32_PnPSignedDriver]
DeviceName=Audio
DriverProviderName=Realtek
[Win32_PnPSignedDriver]
DeviceName=Wi-Fi
DriverVersion=3.0
");
            SystemSnapshot s = SystemInfoCollector.Collect();

            // OsBuild comes from BuildNumber, not Version, and the CIM ReleaseDate becomes
            // 2023-04-15.
            Assert.Equal(new[] { "desk-01", "Contoso", "Tower 5", "Windows 11 Pro", "22631", "Z790", "AMI", "1.20", "2023-04-15" },
                         new[] { s.ComputerName, s.Manufacturer, s.Model, s.OsCaption, s.OsBuild, s.BoardProduct, s.BiosVendor, s.BiosVersion, s.BiosDate });
            // Memory sizes are in KB: 16777216 / 1024 / 1024 = 16 GB total, 4194304 gives 4 GB
            // free, and used is 16 − 4 = 12.
            Assert.Equal(new[] { 16.0, 4.0, 12.0 }, new[] { s.TotalRamGB, s.FreeRamGB, s.UsedRamGB });
            CpuInfo cpu = Assert.Single(s.Processors);
            Assert.Equal("Core i7", cpu.Name);
            Assert.Equal(new[] { 8, 16, 3600, 24576, 7 }, new[] { cpu.Cores, cpu.LogicalProcessors, cpu.MaxClockMHz, cpu.L3CacheKB, cpu.LoadPercent });
            // Capacity is in bytes: 8589934592 / 1024³ = 8.0 GB.
            Assert.Equal(8.0, Assert.Single(s.RamModules).CapacityGB);
            DiskInfo disk = Assert.Single(s.Disks);
            // Only the DriveType 3 disk is kept, so E: is left out. 107374182400 / 1024³ = 100 GB,
            // 26843545600 gives 25 GB free, and 25 / 100 is 25 percent.
            Assert.Equal(new object[] { "C:", 100.0, 25.0, 25.0 }, new object[] { disk.DriveLetter, disk.TotalGB, disk.FreeGB, disk.FreePercent });
            // GPU Two has no resolution properties, so it shows N/A.
            Assert.Equal(new[] { "1920 x 1080", "N/A" }, s.Gpus.Select(g => g.Resolution));
            Assert.Equal("Speakers", Assert.Single(s.AudioDevices).Name);

            Assert.Equal(new[] { "Audio|N/A|N/A", "Wi-Fi|2.0|2022-01-01", "Wi-Fi|3.0|N/A" },
                         s.InstalledDrivers.Select(d => d.DeviceName + "|" + d.Version + "|" + d.DriverDate));
            Assert.All(s.InstalledDrivers, d => Assert.Equal(d.IsOutdated ? "Outdated" : "Up to Date", d.Status));
        }

        [Fact]
        public void Collect_FallsBackWhereAClassHasNoInstanceAndKeepsARawBiosDate()
        {
            // "2023/04/15" is not a CIM datetime, so the conversion cannot parse it and the raw
            // text is expected back.
            Repository("# only a BIOS\n[Win32_BIOS]\nReleaseDate=2023/04/15\n");
            SystemSnapshot s = SystemInfoCollector.Collect();

            Assert.Equal("2023/04/15", s.BiosDate);
            // With no ComputerSystem instance, the name falls back to the machine's own name and
            // the model to "PC".
            Assert.Equal(new[] { Environment.MachineName, "Unknown", "PC", "Unknown", "Unknown", "N/A" },
                         new[] { s.ComputerName, s.Manufacturer, s.Model, s.BoardManufacturer, s.BiosVendor, s.BiosVersion });
            // No OperatingSystem instance means every RAM figure is zero.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, new[] { s.TotalRamGB, s.FreeRamGB, s.UsedRamGB });
            Assert.Empty(s.Processors);
            Assert.Empty(s.InstalledDrivers);
            Assert.Empty(s.Printers);
        }

        [Fact]
        public void CollectPrinters_RefreshesInPlaceWithTheStatusRules()
        {
            // WorkOffline=TRUE should give Offline even with PrinterState 4. States 1024, 5 and 3
            // map to Printing, Error and Ready, and a printer without Default or a job count reads
            // false and 0.
            Repository(@"
[Win32_Printer]
Name=Offline flag
WorkOffline=TRUE
PrinterState=4
[Win32_Printer]
Name=Busy
PrinterState=1024
[Win32_Printer]
Name=Jammed
PrinterState=5
[Win32_Printer]
Name=Idle
PrinterState=3
Default=TRUE
JobCountSinceLastReset=2
");
            List<PrinterItem> list = new List<PrinterItem>();
            SystemInfoCollector.CollectPrinters(list);
            // A second call on the same list must still leave four entries, so the list is
            // refilled, not appended to.
            SystemInfoCollector.CollectPrinters(list);

            Assert.Equal(new[] { "Offline flag:Offline", "Busy:Printing", "Jammed:Error", "Idle:Ready" },
                         list.Select(p => p.Name + ":" + p.Status));
            Assert.Equal(new[] { false, false, false, true }, list.Select(p => p.IsDefault));
            Assert.Equal(new[] { 0, 0, 0, 2 }, list.Select(p => p.JobCount));
        }

        [Fact]
        public void SetDefaultPrinter_EscapesTheNameAndMakesOnlyThatPrinterDefault()
        {
            // In the file the second name is \\srv\Bob's HP, which the query must escape for the
            // WHERE text; that printer has no Default line, so one gets added.
            Repository("[Win32_Printer]\nName=Office\nDefault=TRUE\n[Win32_Printer]\nName=\\\\srv\\Bob's HP\n");

            Assert.True(SystemInfoCollector.SetDefaultPrinter(@"\\srv\Bob's HP"));
            List<PrinterItem> list = new List<PrinterItem>();
            SystemInfoCollector.CollectPrinters(list);
            // The old default Office is rewritten to FALSE.
            Assert.Equal(new[] { "Office:False", @"\\srv\Bob's HP:True" }, list.Select(p => p.Name + ":" + p.IsDefault));

            // No printer has this name, and a null name also fails.
            Assert.False(SystemInfoCollector.SetDefaultPrinter("Nobody's printer"));
            Assert.False(SystemInfoCollector.SetDefaultPrinter(null));
        }
    }
}
