/*
 * Runs the plug-in manager library against a local HTTP server and the registry keys it reads. It
 * covers locating update lists, sorting install packs into available, updated and installed,
 * comparing and downloading product database files, downloading an installer, and reading host
 * versions. Each test gets its own server and temp folder, and Dispose removes the server, the
 * registry keys the tests create, and the files named after the folder. ReadEurope is the shared
 * first step: it stores the location list URL in the registry and returns the location whose list
 * URLs the comparers then fetch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviLix.PluginManager.PluginManagerLib;
using BelviLix.Tests.Helpers;
using Microsoft.Win32;
using Xunit;

namespace BelviLix.Tests
{
    /// <summary>
    /// The plug-in manager against manifests served from 127.0.0.1, with the registry value and
    /// the Uninstall keys that it reads set in Mono's registry.
    /// </summary>
    public sealed class PluginManagerTests : IDisposable
    {
        /// <summary>
        /// The tests place one product key under the 64-bit uninstall root and one under the
        /// Wow6432Node root, so both roots are set up.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string Uninstall32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Installed is registered under the 64-bit root in upper case with braces. OldVersion goes
        /// under the 32-bit root in lower case, so the manifest ids only match if case and braces
        /// are ignored.
        /// </summary>
        private const string Installed = "{11111111-1111-1111-1111-111111111111}";
        private const string OldVersion = "{22222222-2222-2222-2222-222222222222}";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own server and folder.
        /// </summary>
        private readonly LocalHttpServer server = new LocalHttpServer();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));

        public PluginManagerTests()
        {
            Directory.CreateDirectory(dir);
            // The user agent seen by the server becomes PluginUpdater/2017.5/ShuntPlugin, with the
            // space in Shunt Plugin removed.
            Commons.SetUserAgentValue("Shunt Plugin");
        }

        public void Dispose()
        {
            server.Dispose();
            // The second argument, false, keeps each delete quiet when the key was never created.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Welvidor Oy", false);
            foreach (var key in new[] { Uninstall, Uninstall32 })
                foreach (var guid in new[] { Installed, OldVersion })
                    Registry.LocalMachine.DeleteSubKeyTree(key + "\\" + guid, false);
            // On Linux the library's backslash paths create files in the temp root whose names
            // start with the folder name. They are matched by that prefix and removed.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(dir), Path.GetFileName(dir) + "*"))
                File.Delete(file);
            Directory.Delete(dir, true);
        }

        private Location ReadEurope(string program = "mcaca")
        {
            // Each element is put on its own line before serving. The mcaca program has two lists,
            // one with a percent-encoded space in its URL. A second location with no programs
            // checks that every location name is listed.
            string list = server.Add("updatelocations.xml", (
                "<Locations><Location><Name>Europe</Name>" +
                "<Program><ProgramName>mcrev</ProgramName><List><ListName>plugins</ListName><URL>http://127.0.0.1/rev.xml</URL></List></Program>" +
                "<Program><ProgramName>mcaca</ProgramName>" +
                "<List><ListName>plugins</ListName><URL>" + server.BaseUrl + "aca%20plugins.xml</URL></List>" +
                "<List><ListName>databases</ListName><URL>" + server.BaseUrl + "databases.xml</URL></List></Program>" +
                "</Location><Location><Name>Nordic</Name></Location></Locations>").Replace("><", ">\n<"));
            // The reader finds the location list through this registry value, so the value must be
            // written before ReadLocations.
            using (var key = Registry.LocalMachine.CreateSubKey(Commons.CheckForUpdatesRegKey))
                key.SetValue(Commons.LocationListURLRegValue, list);
            var reader = new LocationReader { Program = program };
            reader.ReadLocations();
            Assert.Equal(new[] { "Europe", "Nordic" }, reader.GetLocations());
            return reader.GetLocation("Europe");
        }

        [Fact]
        public void UpdateLocationsComeFromTheRegistryNamedListForTheHostProgram()
        {
            var aca = ReadEurope();
            // The percent-encoded space comes back decoded.
            Assert.Equal(server.BaseUrl + "aca plugins.xml", aca.ListURLs["plugins"]);
            Assert.Equal(server.BaseUrl + "databases.xml", aca.ListURLs["databases"]);
            Assert.Contains("PluginUpdater/2017.5/ShuntPlugin", server.UserAgents);

            // Another program name gets the other Program entry, which has only a plugins list.
            Assert.Equal(new[] { "plugins" }, ReadEurope("Revit 2020").ListURLs.Keys);

            // Without Program set, ReadLocations throws its own message. A list URL that the
            // server does not have yields the connection error.
            var unnamed = Assert.Throws<ApplicationException>(() => new LocationReader().ReadLocations());
            Assert.Equal("Program name has not been initialized.", unnamed.Message);
            using (var key = Registry.LocalMachine.CreateSubKey(Commons.CheckForUpdatesRegKey))
                key.SetValue(Commons.LocationListURLRegValue, server.BaseUrl + "missing.xml");
            var offline = Assert.Throws<ApplicationException>(() => new LocationReader { Program = "mcaca" }.ReadLocations());
            Assert.Equal("Could not connect to server.", offline.Message);
        }

        /// <summary>
        /// Builds one manifest entry. The defaults give an all-architecture Ventilation pack for
        /// mcaca from 2019.1, with no upper version and nothing replaced.
        /// </summary>
        private static string Pack(string id, string name, string replaces = "", string arch = "All",
            string disciplines = "<string>Ventilation</string>", string min = "2019.1", string max = "")
        {
            return "<InstallPack><Id>" + id + "</Id><PluginName>" + name + "</PluginName><CpuArchitecture>" + arch +
                "</CpuArchitecture><Disciplines>" + disciplines + "</Disciplines><Replaces>" + replaces +
                "</Replaces><Programs><ProgramVersion><ProgramName>mcaca</ProgramName><ProgramMinVersion>" + min +
                "</ProgramMinVersion><ProgramMaxVersion>" + max + "</ProgramMaxVersion></ProgramVersion></Programs></InstallPack>";
        }

        [Fact]
        public void InstallPacksAreSortedIntoAvailableUpdatedAndInstalled()
        {
            // The uninstall roots are created before single product keys are added under them.
            foreach (var key in new[] { Uninstall, Uninstall32 })
                Registry.LocalMachine.CreateSubKey(key).Close();
            Registry.LocalMachine.CreateSubKey(Uninstall + "\\" + Installed).Close();
            Registry.LocalMachine.CreateSubKey(Uninstall32 + "\\" + OldVersion.ToLower()).Close();
            // Each pack tests one rule against version 2019.4 and the Ventilation discipline.
            // TooNew starts at 2020.1 and TooOld ends at 2018.9. OtherDiscipline and the
            // empty-discipline pack do not name Ventilation. OneOfTwoRanges matches through its
            // first range even though the second starts at 2021.1.
            server.Add("aca plugins.xml", "<InstallPackArray><products>" +
                Pack("33333333-3333-3333-3333-333333333333", "New") +
                Pack(Installed.Trim('{', '}').ToLower(), "Present") +
                Pack("{44444444-4444-4444-4444-444444444444}", "Successor", "<string>" + OldVersion.Trim('{', '}') + "</string>") +
                Pack("{55555555-5555-5555-5555-555555555555}", "TooNew", min: "2020.1") +
                Pack("{66666666-6666-6666-6666-666666666666}", "TooOld", max: "2018.9") +
                Pack("{77777777-7777-7777-7777-777777777777}", "OtherDiscipline", disciplines: "<string>Sewerage</string>") +
                Pack("{88888888-8888-8888-8888-888888888888}", "AllDisciplinesOnly", disciplines: "") +
                Pack("{99999999-9999-9999-9999-999999999999}", "ThirtyTwoBit", arch: "32-bit") +
                Pack("{aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa}", "OneOfTwoRanges").Replace("</Programs>",
                    "<ProgramVersion><ProgramName>mcaca</ProgramName><ProgramMinVersion>2021.1</ProgramMinVersion></ProgramVersion></Programs>") +
                "</products></InstallPackArray>");
            var compare = new InstallPackCompare
            {
                SelectedProgram = "mcaca",
                SelectedProgramVersion = "2019.4",
                Location = ReadEurope(),
                Disciplines = new List<string> { "Ventilation" },
            };

            compare.CheckPlugins();

            // AvailablePlugins keeps manifest order and leaves out every pack that failed a rule
            // here, including the 32-bit one. The id is reported with braces even though the
            // manifest gave none.
            Assert.Equal(new[] { "New", "OneOfTwoRanges" }, compare.AvailablePlugins.Select(p => p.PluginName));
            Assert.Equal("{33333333-3333-3333-3333-333333333333}", compare.AvailablePlugins[0].Id);
            // Present matches the Installed key despite its missing braces and lower case.
            Assert.Equal(new[] { "Present" }, compare.InstalledPlugins.Select(p => p.PluginName));
            var updated = Assert.Single(compare.UpdatedPlugins);
            Assert.Equal("Successor", updated.PluginName);
            // Successor replaces the key found under the 32-bit root, and PreviousInstallGuid is
            // reported in the braced upper-case form.
            Assert.Equal(OldVersion, updated.PreviousInstallGuid);

            // With every discipline selected, the pack with an empty discipline list becomes
            // available.
            compare.Disciplines = Utility.AllDisciplines();
            compare.CheckPlugins();
            Assert.Contains("AllDisciplinesOnly", compare.AvailablePlugins.Select(p => p.PluginName));
        }

        /// <summary>
        /// Builds one database manifest entry with an empty discipline list. Size is the byte count
        /// the download is checked against.
        /// </summary>
        private static string Update(string name, string date, long size, string url, string replaces = "", string min = "2019.1")
        {
            return "<FileUpdate><Name>" + name + "</Name><Date>" + date + "</Date><Size>" + size + "</Size><URL>" + url +
                "</URL><Disciplines /><Replaces>" + replaces + "</Replaces><Programs><ProgramVersion><ProgramName>mcaca</ProgramName>" +
                "<ProgramMinVersion>" + min + "</ProgramMinVersion></ProgramVersion></Programs></FileUpdate>";
        }

        [Fact]
        public void ProductDatabasesAreComparedDownloadedAndRecordedInUpdateInfo()
        {
            // a.qpd and old.qpd exist locally. updateinfo.xml records A.qpd, in a different case,
            // and old.qpd, both dated 2020-01-01 in Ask mode.
            File.WriteAllText(Path.Combine(dir, "a.qpd"), "old a");
            File.WriteAllText(Path.Combine(dir, "old.qpd"), "old");
            // The library builds its paths with backslashes, so on Linux its updateinfo.xml and
            // downloads sit beside the folder under those names.
            File.WriteAllText(dir + "\\updateinfo.xml", ("<UpdateInfo><Item><Name>A.qpd</Name><Date>2020-01-01</Date>" +
                "<UpdateMode>Ask</UpdateMode></Item><Item><Name>old.qpd</Name><Date>2020-01-01</Date><UpdateMode>Ask</UpdateMode></Item></UpdateInfo>").Replace("><", ">\n<"));
            // Every entry downloads the same 12-byte body. That matches the size given for new.qpd
            // but not the 99 given for extra.qpd.
            string content = server.Add("files/new.qpd", "new database");
            server.Add("databases.xml", "<ProductArray><products>" +
                Update("a.qpd", "2021-05-01T00:00:00", 0, content) +
                Update("new.qpd", "2021-06-01T00:00:00", 12, content, "<string>OLD.qpd</string>") +
                Update("extra.qpd", "2021-06-01T00:00:00", 99, content) +
                Update("future.qpd", "2021-06-01T00:00:00", 12, content, min: "2025.1") +
                Update("symbols.mcs", "2021-06-01T00:00:00", 12, content) +
                "</products></ProductArray>");
            var compare = new UpdateCompare
            {
                Location = ReadEurope(),
                SelectedProgram = "mcaca",
                SelectedProgramVersion = "2019.1",
                Content = "product",
                PathInUserComputer = dir,
            };

            compare.CompareUpdates();

            // a.qpd is newer than its recorded date, new.qpd replaces old.qpd (named as OLD.qpd),
            // and extra.qpd is unknown locally. future.qpd needs 2025.1, and the .mcs file lands
            // in none of the three lists.
            Assert.Equal(new[] { "a.qpd" }, compare.FileUpdates.Keys);
            Assert.Equal(new[] { "new.qpd" }, compare.FileReplacements.Keys);
            Assert.Equal(new[] { "extra.qpd" }, compare.FileNewOnes.Keys);
            // The installed date comes from updateinfo.xml, matched by name regardless of case.
            Assert.Equal(new DateTime(2020, 1, 1), compare.InstalledFileDate("a.qpd"));
            // Raising the host version to 2020.0 still leaves a.qpd as the only update.
            compare.SelectedProgramVersion = "2020.0";
            compare.CompareUpdates();
            Assert.Equal(new[] { "a.qpd" }, compare.FileUpdates.Keys);

            Assert.True(compare.DownloadUpdate(compare.FileReplacements["new.qpd"]));
            // The file lands under the backslash name beside the folder and gets the write time
            // asserted next.
            Assert.Equal("new database", File.ReadAllText(dir + "\\new.qpd"));
            Assert.Equal(new DateTime(2021, 6, 1, 12, 0, 0), File.GetLastWriteTime(dir + "\\new.qpd"));
            // extra.qpd declares 99 bytes but receives 12, so the download is refused with the
            // size message in LastError.
            Assert.False(compare.DownloadUpdate(compare.FileNewOnes["extra.qpd"]));
            Assert.Equal("Downloaded file size does not match, downloaded file might be corrupted. Check your internet connection.", compare.LastError);

            // UpdateInfo rewrites updateinfo.xml. The replaced old.qpd is switched to No, while
            // a.qpd, which was not downloaded, keeps Ask and its 2020-01-01 date.
            compare.UpdateInfo();
            var items = new FileItemReader { DataDirectory = dir, Extension = ".qpd" }.ReadItems().ToDictionary(i => i.Name);
            Assert.Equal("No", items["old.qpd"].UpdateMode);
            Assert.Equal("Ask", items["a.qpd"].UpdateMode);
            Assert.Equal(new DateTime(2020, 1, 1), items["a.qpd"].Date);
        }

        [Fact]
        public void InstallerIsDownloadedUnderAFreeNameAndItsSizeChecked()
        {
            // The served body is five bytes, which matches FileSize.
            var pack = new InstallPack { FileName = "setup.msi", FileSize = 5, URL = server.Add("setup.msi", "12345") };
            var downloader = new Downloader();

            Assert.True(downloader.Download(pack, dir));
            Assert.Equal(dir + "\\setup.msi", downloader.FilePath);
            // A second download into the same folder does not overwrite the first. It takes the
            // next free name, setup (2).msi.
            Assert.True(downloader.Download(pack, dir));
            Assert.Equal(dir + "\\setup (2).msi", downloader.FilePath);
            Assert.Equal("12345", File.ReadAllText(downloader.FilePath));

            pack.FileSize = 6;
            // With FileSize 6, the five-byte body fails the size check.
            Assert.False(downloader.Download(pack, dir, true));
            Assert.Equal("Downloaded file size does not match, downloaded file might be corrupted. Check your internet connection.", downloader.LastError);
        }

        [Fact]
        public void InstalledHostVersionsAreReadFromTheRegistry()
        {
            // Nothing is registered yet, so the version is empty.
            Assert.Equal(string.Empty, McAca.GetVersion());
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Welvidor Oy\BelviLix"))
                key.SetValue("CurrentVersion", "2019 UR2");
            // 2019 UR2 is stored and read back as 1920.
            Assert.Equal("1920", McAca.GetVersion());
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Welvidor Oy\BelviLix-RS\2018_r2019"))
                key.SetValue("CurrentVersion", "2018.3.1");
            // The key named by both years joined with _r is read, and 2018.3.1 is returned as
            // 1830.
            Assert.Equal("1830", McRev.GetVersion("2018", "2019"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Welvidor Oy\BelviLix-RS\2013"))
                key.SetValue("CurrentVersionNumber", "1310dev");
            Assert.Equal("1310DEV", McRev.GetVersion("2013", "2014"));
        }
    }
}
