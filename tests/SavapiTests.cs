using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SavapiNET;
using Xunit;

namespace Tests
{
    public class SavapiTests : Engine
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh folder.
        /// </summary>
        private readonly string vdf = WriteVdf(NewFolder(), "3.4.5.6", "Worm.Alpha", "Trojan.Beta");

        [Fact]
        public void Initialize_with_product_id_reads_the_signatures_beside_the_program()
        {
            Savapi.Initialize(1u, protectionCloud: ProtectionCloud.Disabled);
            Assert.True(Savapi.IsInitialized);
            Assert.Equal(new Version(1, 0, 0, 1), Savapi.VdfVersion);
            Savapi.Uninitialize();
            Assert.False(Savapi.IsInitialized);
        }

        [Fact]
        public void Initialize_with_properties_starts_the_protection_cloud()
        {
            Initialize(vdf, ProtectionCloud.Enabled);
            Assert.True(Savapi.IsInitialized);
            Assert.True(Savapi.IsApcInitialized);
        }

        [Fact]
        public void Initialize_without_a_signature_file_throws_the_engine_status()
        {
            // An empty folder has no savapi.vdf, so initialization throws VdfNotFound and leaves
            // the engine uninitialized.
            var error = Assert.Throws<SavapiException>(() => Initialize(NewFolder()));
            Assert.Equal(Status.VdfNotFound, error.Code);
            Assert.False(Savapi.IsInitialized);
        }

        [Fact]
        public void Versions_come_from_the_engine_and_the_signature_file()
        {
            Initialize(vdf);
            Assert.Equal(new Version(1, 0, 0, 0), Savapi.Version);
            // VdfVersion matches the first line of the file, which WriteVdf writes as VDF 3.4.5.6.
            Assert.Equal(new Version(3, 4, 5, 6), Savapi.VdfVersion);
            Assert.Contains("VDF version: 3.4.5.6", Savapi.EngineVersion);
        }

        [Fact]
        public void ScanDirectory_reports_every_file_clean_or_infected()
        {
            Initialize(vdf);
            var folder = NewFolder();
            var clean = WriteFile(folder, "clean.txt", "nothing here");
            // A nested file with the name sitting among other bytes checks recursion and substring
            // matching. Its type, virus, is the middle field of the signature line.
            var infected = WriteFile(folder, "sub/infected.exe", "xx Trojan.Beta xx");
            var preScanned = new List<string>();
            var statuses = new Dictionary<string, FileStatusData>();
            using (var scanner = Savapi.CreateScanner())
            {
                scanner.OnPreScan += (s, e) => preScanned.Add(e.PreScanData.FileDetails.Name);
                scanner.OnReportFileStatus += (s, e) => statuses[e.FileStatusData.FileDetails.Name] = e.FileStatusData;
                scanner.ScanDirectory(folder, null);
            }
            Assert.Equal(new[] { clean, infected }.OrderBy(p => p), preScanned.OrderBy(p => p));
            Assert.Equal(ScanStatus.ScanFileClean, statuses[clean].ScanAnswer);
            Assert.Equal(ScanStatus.ScanFileInfected, statuses[infected].ScanAnswer);
            Assert.Equal("Trojan.Beta", statuses[infected].MalwareInfo.Name);
            Assert.Equal("virus", statuses[infected].MalwareInfo.Type);
        }

        [Fact]
        public void A_signature_that_straddles_two_reads_of_a_large_file_is_found()
        {
            Initialize(vdf);
            // Worked numbers: 1,048,572 'a' bytes put the 10-byte name at offsets 1,048,572 to
            // 1,048,581. The name therefore straddles the 1 MiB mark, with 4 bytes before it and 6
            // after.
            var content = new string('a', (1 << 20) - 4) + "Worm.Alpha" + new string('b', 1 << 20);
            Assert.Equal(ScanStatus.ScanFileInfected, ScanOne(Savapi.CreateScanner(), content));
        }

        [Fact]
        public void ScanDirectory_with_a_pattern_scans_only_matching_files()
        {
            Initialize(vdf);
            var folder = NewFolder();
            WriteFile(folder, "a.txt", "Worm.Alpha");
            var exe = WriteFile(folder, "b.exe", "Worm.Alpha");
            var reported = new List<string>();
            using (var scanner = Savapi.CreateScanner())
            {
                scanner.OnReportFileStatus += (s, e) => reported.Add(e.FileStatusData.FileDetails.Name);
                // With the pattern, only b.exe is reported, although a.txt is infected too.
                scanner.ScanDirectory(folder, "*.exe");
            }
            Assert.Equal(new[] { exe }, reported);
        }

        [Fact]
        public void AbortScan_stops_a_running_scan()
        {
            Initialize(vdf);
            var folder = NewFolder();
            for (var i = 0; i < 100; i++) WriteFile(folder, $"file{i}.txt", "clean");
            var scanned = 0;
            using (var scanner = Savapi.CreateScanner())
            {
                // Aborting inside the fifth pre-scan event must stop the scan before any further
                // file of the hundred gets a pre-scan event.
                scanner.OnPreScan += (s, e) => { if (++scanned == 5) scanner.AbortScan(); };
                scanner.ScanDirectory(folder, null);
            }
            Assert.Equal(5, scanned);
        }

        [Fact]
        public void A_file_that_cannot_be_read_is_reported_as_an_error()
        {
            Initialize(vdf);
            var folder = NewFolder();
            var missing = Path.Combine(folder, "gone.txt");
            // A dangling symlink is listed in the folder but cannot be opened, so it produces a
            // FileOpenFailed error instead of a status.
            symlink(Path.Combine(folder, "nowhere"), missing);
            var errors = new List<SavapiNET.ErrorEventArgs>();
            using (var scanner = Savapi.CreateScanner())
            {
                scanner.OnReportError += (s, e) => errors.Add(e);
                scanner.ScanDirectory(folder, null);
            }
            var error = Assert.Single(errors);
            Assert.Equal(missing, error.FileDetails.Name);
            Assert.Equal(Status.FileOpenFailed, error.Code);
        }

        [Fact]
        public void An_option_set_is_read_back_from_the_engine()
        {
            Initialize(vdf);
            using (var scanner = Savapi.CreateScanner())
            {
                scanner.Options.ArchiveMaxRecursion = 7;
                scanner.Options.ScanArchive = true;
                // Reading the value back as a string through the raw option call shows that it
                // reached the engine.
                Assert.Equal("7", scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_ARCHIVE_MAX_RECURSION));
                Assert.True(scanner.Options.ScanArchive);
            }
        }

        [Fact]
        public void RestartEngine_picks_up_a_changed_signature_file()
        {
            Initialize(vdf);
            WriteVdf(vdf, "4.0.0.0", "Virus.Gamma");
            Assert.Equal("ReloadStarted SignalReloadDone", ReloadEvents(Savapi.RestartEngine));
            Assert.Equal(new Version(4, 0, 0, 0), Savapi.VdfVersion);
            Assert.Equal(ScanStatus.ScanFileInfected, ScanOne(Savapi.CreateScanner(), "Virus.Gamma"));
        }

        [Fact]
        public void ReloadEngine_renews_scanners_made_before_it()
        {
            Initialize(vdf);
            var scanner = Savapi.CreateScanner();
            // The scanner is kept open so it can be used after the reload; before the reload,
            // Virus.Gamma is not a known signature.
            Assert.Equal(ScanStatus.ScanFileClean, ScanOne(scanner, "Virus.Gamma", dispose: false));
            WriteVdf(vdf, "5.0.0.0", "Virus.Gamma");
            // ReloadEngine adds a ReinitializeScanner event for the existing scanner, which then
            // finds the new signature.
            Assert.Equal("ReloadStarted ReinitializeScanner SignalReloadDone", ReloadEvents(Savapi.ReloadEngine));
            Assert.Equal(new Version(5, 0, 0, 0), Savapi.VdfVersion);
            Assert.Equal(ScanStatus.ScanFileInfected, ScanOne(scanner, "Virus.Gamma"));
        }

        [Fact]
        public void ReloadEngine_that_fails_signals_the_end_and_throws()
        {
            Initialize(vdf);
            File.Delete(Path.Combine(vdf, "savapi.vdf"));
            SavapiException failure = null;
            // The throw is caught inside the action, so ReloadEvents still returns the events. A
            // failed reload sends ReleaseScannerForEngineReload and still ends with
            // SignalReloadDone.
            Assert.Equal("ReloadStarted ReleaseScannerForEngineReload SignalReloadDone", ReloadEvents(() => failure = Assert.Throws<SavapiException>(() => Savapi.ReloadEngine())));
            Assert.Equal(Status.VdfNotFound, failure.Code);
        }

        [Fact]
        public void Logger_handlers_get_the_engine_messages_at_the_level_set()
        {
            var messages = new List<LoggerEventArgs>();
            EventHandler<LoggerEventArgs> handler = (s, e) => messages.Add(e);
            // At Error level the init messages are filtered out. Raising the level to Info lets
            // the restart's load message arrive, and after unsubscribing the list stays empty.
            Savapi.LogLevel = LoggingLevel.Error;
            Savapi.OnLoggerMessage += handler;
            try
            {
                Initialize(vdf);
                Assert.Empty(messages);
                Savapi.LogLevel = LoggingLevel.Info;
                Savapi.RestartEngine();
                Assert.Contains(messages, m => m.LoggingLevel == LoggingLevel.Info && m.LogMessage.Contains("VDF 3.4.5.6 loaded"));
            }
            finally
            {
                Savapi.OnLoggerMessage -= handler;
            }
            messages.Clear();
            Savapi.RestartEngine();
            Assert.Empty(messages);
        }

        [Fact]
        public void The_malware_names_file_lists_the_loaded_signatures_and_no_key_expires()
        {
            Initialize(vdf);
            var folder = NewFolder();
            Savapi.ExtractMalwareNames(folder);
            var file = Savapi.GetMalwareNamesFile();
            Assert.Equal(Path.Combine(folder, "malware_names.txt"), file);
            // The names follow the order of the signature file, and without a key no expiration is
            // reported.
            Assert.Equal(new[] { "Worm.Alpha", "Trojan.Beta" }, File.ReadAllLines(file));
            Assert.Null(Savapi.GetKeyExpiration());
        }

        /// <summary>
        /// The reload events that Savapi and the scanners are sent while reload runs.
        /// </summary>
        private static string ReloadEvents(Action reload)
        {
            var events = new List<ReloadEvent>();
            // One handler gathers the events from both static sources in the order they fire, and
            // string.Join writes out the enum names.
            EventHandler<ReloadEngineEventArgs> handler = (s, e) => events.Add(e.ReloadEvent);
            Savapi.EngineReloaded += handler;
            Scanner.EngineReload += handler;
            try
            {
                reload();
            }
            finally
            {
                Savapi.EngineReloaded -= handler;
                Scanner.EngineReload -= handler;
            }
            return string.Join(" ", events);
        }

        /// <summary>
        /// libc's symlink creates a link whose target need not exist.
        /// </summary>
        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        private static ScanStatus ScanOne(Scanner scanner, string content, bool dispose = true)
        {
            // Starts as clean, so a scan that reports nothing counts as clean.
            var status = ScanStatus.ScanFileClean;
            // Each call adds a new handler, so a reused scanner keeps the earlier ones, and each
            // handler writes to its own local.
            scanner.OnReportFileStatus += (s, e) => status = e.FileStatusData.ScanAnswer;
            scanner.ScanDirectory(WriteFile(NewFolder(), "sample.bin", content), null);
            if (dispose) scanner.Dispose();
            return status;
        }
    }
}
