/*
 * Checks that Collect gathers installed software from the machine Uninstall key, its Wow6432Node
 * twin and the current user's Uninstall key. Entries with a blank or missing DisplayName are
 * dropped, and the first entry found for a name, ignoring case, wins. Fields are formatted or
 * filled with fallbacks. The constructor gives each test an empty machine store in a temp folder.
 * Current-user entries live in the real store, so they use GUID-named subkeys and are filtered and
 * deleted afterward.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

// Every test sets process-wide state (the registry store, WMI_REPOSITORY), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriverPulseNative.Tests
{
    public class SoftwareTests : IDisposable
    {
        private const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string Wow = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// A fresh GUID per test instance keeps these subkeys from clashing with real entries or
        /// earlier runs.
        /// </summary>
        private readonly string _userKey = "DriverPulseTest-" + Guid.NewGuid().ToString("N");

        public SoftwareTests()
        {
            // Mono keeps LocalMachine in this folder; CurrentUser stays the user's own store, so the
            // test's entries there go under unique subkeys and are removed again in Dispose.
            string machine = Path.Combine(Path.GetTempPath(), "dp-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(machine);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", machine);
        }

        public void Dispose()
        {
            // False means a key that was never created does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + @"\" + _userKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(Uninstall + @"\" + _userKey + "-2", false);
        }

        /// <summary>
        /// nameValues alternates name and value, so it must hold an even count.
        /// </summary>
        private static void Entry(RegistryKey root, string path, string sub, params object[] nameValues)
        {
            using (RegistryKey key = root.CreateSubKey(path + @"\" + sub))
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                    key.SetValue((string)nameValues[i], nameValues[i + 1]);
            }
        }

        [Fact]
        public void Collect_ReadsTheThreeUninstallKeysFirstKeyWinsAndSorts()
        {
            // The padded name should come back trimmed, and EstimatedSize 51200 becomes 50.0 MB,
            // which is 51200 / 1024.
            Entry(Registry.LocalMachine, Uninstall, "a", "DisplayName", " zeta tool ", "Publisher", "Machine",
                  "DisplayVersion", "1.0", "InstallDate", "20230415", "EstimatedSize", 51200);
            Entry(Registry.LocalMachine, Uninstall, "b", "DisplayName", "   ", "Publisher", "Blank name");
            Entry(Registry.LocalMachine, Uninstall, "c", "Publisher", "No name");
            // Same name as key a apart from case, so this later Wow entry with version 2.0 is
            // discarded.
            Entry(Registry.LocalMachine, Wow, "d", "DisplayName", "ZETA TOOL", "Publisher", "Wow", "DisplayVersion", "2.0");
            Entry(Registry.LocalMachine, Wow, "e", "DisplayName", "Alpha", "InstallDate", "April 2023", "EstimatedSize", "lots");
            // Loses to the Wow6432Node entry "Alpha", which is read first, so the user's publisher
            // is not kept.
            Entry(Registry.CurrentUser, Uninstall, _userKey, "DisplayName", "alpha", "Publisher", "User");
            Entry(Registry.CurrentUser, Uninstall, _userKey + "-2", "DisplayName", "Mid", "EstimatedSize", 0);

            var all = SystemInfoCollector.Collect().InstalledSoftware;
            // The current-user store may hold other programs, so only this test's three names are
            // compared.
            var mine = all.Where(x => new[] { "zeta tool", "alpha", "mid" }
                .Contains(x.DisplayName, StringComparer.OrdinalIgnoreCase)).ToList();

            Assert.DoesNotContain(all, x => x.Publisher == "Blank name" || x.Publisher == "No name");

            Assert.Equal(new[] { "Alpha", "Mid", "zeta tool" }, mine.Select(x => x.DisplayName));
            var zeta = mine[2];
            Assert.Equal(new[] { "Machine", "1.0", "2023-04-15", "50.0 MB" },
                         new[] { zeta.Publisher, zeta.Version, zeta.InstallDate, zeta.EstimatedSize });
            var alpha = mine[0];
            // Missing publisher and version get fallbacks, an unparsable date stays as given, and
            // a non-numeric size becomes N/A.
            Assert.Equal(new[] { "Unknown Publisher", "N/A", "April 2023", "N/A" },
                         new[] { alpha.Publisher, alpha.Version, alpha.InstallDate, alpha.EstimatedSize });
            // With no InstallDate the result is Unknown, and a size of 0 also shows N/A.
            Assert.Equal(new[] { "Unknown", "N/A" }, new[] { mine[1].InstallDate, mine[1].EstimatedSize });
        }
    }
}
