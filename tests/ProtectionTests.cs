/*
 * Tests the protection layer in SavapiScanner: on-access start and stop, quarantine, clean
 * actions, history, the always-allowed list and a queue without duplicates. The class joins the
 * "scanner" collection, whose ScannerFixture supplies the watched folders and the Eicar sample,
 * and it runs serially because test parallelization is disabled for the assembly. The constructor
 * turns protection on with automatic action off, records ApThreatFound reports and engine logs,
 * and starts scanning through OaScanner; Dispose undoes each of these steps. SavapiSettings, the
 * quarantine and AlwaysAllowed are static, so tests that change them set them back at the end.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using ApiSup.Models;
using Newtonsoft.Json;
using SavapiHelper;
using SavapiNET;
using Util;
using Xunit;

namespace Tests
{
    [Collection("scanner")]
    public class ProtectionTests : IDisposable
    {
        private readonly ConcurrentQueue<FoundIssuesFileStatusData> threats = new ConcurrentQueue<FoundIssuesFileStatusData>();
        private readonly ConcurrentQueue<string> engineLog = new ConcurrentQueue<string>();

        public ProtectionTests()
        {
            // The settings are changed before OaScanner runs, since the first test shows that
            // OaScanner follows ApEnabled.
            SavapiScanner.SavapiSettings.ApEnabled = true;
            SavapiScanner.SavapiSettings.AutomaticAction = false;
            // Subscribing the method group lets Dispose remove it later, because delegates with
            // the same target and method compare equal.
            SavapiScanner.ApThreatFound += threats.Enqueue;
            Savapi.LogLevel = LoggingLevel.Info;
            Savapi.OnLoggerMessage += OnLog;
            Assert.True(SavapiScanner.OaScanner());
        }

        public void Dispose()
        {
            SavapiScanner.ApThreatFound -= threats.Enqueue;
            Savapi.OnLoggerMessage -= OnLog;
            SavapiScanner.StopOaScan();
        }

        [Fact]
        public void OaScanner_follows_ApEnabled_and_StopOaScan_stops_it()
        {
            SavapiScanner.SavapiSettings.ApEnabled = false;
            // With ApEnabled off, OaScanner returns false and leaves on-access disabled.
            Assert.False(SavapiScanner.OaScanner());
            Assert.False(Savapi.IsOaAccessEnabled);
            SavapiScanner.SavapiSettings.ApEnabled = true;
            Assert.True(SavapiScanner.OaScanner());
            Assert.True(Savapi.IsOaAccessEnabled);
            SavapiScanner.StopOaScan();
            Assert.False(Savapi.IsOaAccessEnabled);
        }

        [Fact]
        public void An_infected_file_written_is_quarantined_reported_and_denied()
        {
            var path = Engine.WriteFile(ScannerFixture.Watched, "threat.com", ScannerFixture.Eicar);
            // By the time the denied line is logged, the test expects a single threat report and a
            // quarantine entry for the file.
            WaitFor("on-access: denied " + path);
            var threat = Assert.Single(threats);
            Assert.Equal(path, threat.FileDetails.Name);
            Assert.Equal("Eicar-Test-Signature", threat.MalwareInfo.Name);
            Assert.Contains(SavapiScanner.Quarantine.Items, item => item.OriginalPath == path);
        }

        [Fact]
        public void Allowed_white_listed_and_ignored_files_are_let_through_unquarantined()
        {
            var allowed = Path.Combine(ScannerFixture.Watched, "allowed");
            // The allowed item's path is the file itself, so matching must accept an exact path.
            File.WriteAllText(AlwaysAllowed.FilePath, JsonConvert.SerializeObject(new[] { new AlwaysAllowedItem { Path = allowed } }));
            AlwaysAllowed.Load();
            // With no excepted files, neither file can be skipped by the exception list, yet both
            // must still be logged as allowed.
            Savapi.onAccess.ExceptedFiles = "";
            var files = new[] { Engine.WriteFile(ScannerFixture.Watched, "allowed", ScannerFixture.Eicar), Engine.WriteFile(ScannerFixture.WatchedOwnFolder, "own.com", ScannerFixture.Eicar) };
            foreach (var file in files) WaitFor("on-access: allowed " + file);

            // With automatic action on and the Ignore clean action, an infected file is let
            // through and no threat is reported.
            SavapiScanner.SavapiSettings.AutomaticAction = true;
            SavapiScanner.SavapiSettings.CleanAction = SavapiScanner.CleanAction.Ignore;
            var ignored = Engine.WriteFile(ScannerFixture.Watched, "ignored.com", ScannerFixture.Eicar);
            WaitFor("on-access: allowed " + ignored);

            Assert.Empty(threats);
            Assert.DoesNotContain(SavapiScanner.Quarantine.Items, item => files.Contains(item.OriginalPath) || item.OriginalPath == ignored);
            // Restores the default action and empties the allowed list for later tests.
            SavapiScanner.SavapiSettings.CleanAction = SavapiScanner.CleanAction.Quarantine;
            File.Delete(AlwaysAllowed.FilePath);
            AlwaysAllowed.Load();
        }

        [Fact]
        public void SetOnAccessScannerExtensions_sets_the_list_unless_all_files_are_scanned()
        {
            SavapiScanner.SavapiSettings.ScanAllFiles = false;
            SavapiScanner.SetOnAccessScannerExtensions();
            // Without ScanAllFiles, the list comes from the configured extensions; with
            // ScanAllFiles, the list is set to empty.
            Assert.Equal(SavapiScanner.SavapiSettings.Extensions.ToAllowedExtensionsString(), Savapi.onAccess.ExtensionsList);
            Assert.StartsWith("exe;dll;", Savapi.onAccess.ExtensionsList);
            SavapiScanner.SavapiSettings.ScanAllFiles = true;
            SavapiScanner.SetOnAccessScannerExtensions();
            Assert.Equal("", Savapi.onAccess.ExtensionsList);
        }

        [Theory]
        [InlineData(SavapiScanner.CleanAction.Quarantine, false)]
        [InlineData(SavapiScanner.CleanAction.Recommended, false)]
        [InlineData(SavapiScanner.CleanAction.Delete, false)]
        [InlineData(SavapiScanner.CleanAction.Ignore, true)]
        public void CleanFile_applies_the_action_and_records_it(SavapiScanner.CleanAction action, bool remains)
        {
            var data = Found(Engine.WriteFile(Engine.NewFolder(), "found.com", ScannerFixture.Eicar), action);
            SavapiScanner.Quarantine.Add(data);

            SavapiScanner.CleanFile(data);

            Assert.Equal(remains, File.Exists(data.FileDetails.Name));
            Assert.Equal(action == SavapiScanner.CleanAction.Recommended ? SavapiScanner.CleanAction.Quarantine : action, data.CleanResult);
            Assert.Equal(action != SavapiScanner.CleanAction.Delete, SavapiScanner.Quarantine.Items.Any(item => item.OriginalPath == data.FileDetails.Name));
            var entry = new History(SavapiScanner.HistoryFolder).Items.Last();
            Assert.Equal(data.FileDetails.Name, Assert.Single(entry.IssueFiles).FileDetails.Name);
            Assert.Equal(remains ? 0 : 1, entry.CleanedCount);
        }

        [Fact]
        public void A_file_that_cannot_be_removed_is_deleted_on_reboot()
        {
            // Files in procfs cannot be unlinked, so cleaning fails with Error and the path is
            // added to the delete-on-reboot list.
            var data = Found("/proc/version", SavapiScanner.CleanAction.Quarantine);
            SavapiScanner.CleanFile(data);
            Assert.Equal(SavapiScanner.CleanAction.Error, data.CleanResult);
            Assert.Contains("/proc/version", File.ReadAllLines(DeleteOnReboot.ListFile));
        }

        [Fact]
        public void Quarantine_history_and_allowed_list_are_kept_across_a_new_load()
        {
            var folder = Engine.NewFolder();
            var quarantine = new Quarantine();
            // An empty folder has no metadata, so TryLoadFromMetadata fails and Load is used
            // instead.
            Assert.False(quarantine.TryLoadFromMetadata(folder));
            quarantine.Load(folder);
            var data = Found(Engine.WriteFile(Engine.NewFolder(), "kept.com", ScannerFixture.Eicar), SavapiScanner.CleanAction.Quarantine);
            quarantine.Add(data);
            var stored = Directory.GetFiles(folder, "*.qua").Single();
            // The stored copy is the original with every byte inverted; for example, 0x41 becomes
            // 0xBE.
            Assert.Equal(File.ReadAllBytes(data.FileDetails.Name).Select(b => (byte)~b), File.ReadAllBytes(stored));

            var reloaded = new Quarantine();
            Assert.True(reloaded.TryLoadFromMetadata(folder));
            Assert.Equal(data.FileDetails.Name, reloaded.Items.Single().OriginalPath);
            // Corrupt metadata makes TryLoadFromMetadata fail, yet Load still yields the one item
            // with its malware name.
            File.WriteAllText(Path.Combine(folder, "metadata.json"), "{broken");
            Assert.False(reloaded.TryLoadFromMetadata(folder));
            reloaded.Load(folder);
            Assert.Equal("Eicar-Test-Signature", reloaded.Items.Single().MalwareName);

            var history = new History(folder);
            history.Add(new HistoryFile { TotalScanned = 3 });
            history.Save();
            Assert.Equal(3, new History(folder).Items.Single().TotalScanned);

            // Round-trips one allowed item, then deletes the file and reloads so that later tests
            // see an empty list.
            File.WriteAllText(AlwaysAllowed.FilePath, JsonConvert.SerializeObject(new[] { new AlwaysAllowedItem { Path = folder } }));
            AlwaysAllowed.Load();
            Assert.Equal(folder, AlwaysAllowed.Items.Single().Path);
            File.Delete(AlwaysAllowed.FilePath);
            AlwaysAllowed.Load();
        }

        [Fact]
        public void AlwaysAllowed_matches_the_path_and_what_lies_below_it()
        {
            // Matching ignores case and the trailing separator and accepts paths below the item.
            // It refuses a sibling that shares the prefix, and it refuses the parent.
            var item = new AlwaysAllowedItem { Path = @"C:\Data\" };
            Assert.True(item.Match(@"c:\data"));
            Assert.True(item.Match(@"C:\Data\sub\file.exe"));
            Assert.False(item.Match(@"C:\Database\file.exe"));
            Assert.False(item.Match(@"C:\"));
        }

        [Fact]
        public void The_no_duplicates_queue_refuses_an_item_already_queued()
        {
            // Trace: first is refused while it is queued and is taken first in FIFO order. It is
            // then accepted again behind second, and after two takes the queue is empty.
            var first = new object();
            var second = new object();
            var queue = new NoDuplicatesConcurrentQueue<object>();
            Assert.True(queue.TryAdd(first));
            Assert.False(queue.TryAdd(first));
            Assert.True(queue.TryAdd(second));
            Assert.True(queue.TryTake(out var taken));
            Assert.Same(first, taken);
            Assert.True(queue.TryAdd(first));
            Assert.Equal(new[] { second, first }, queue.ToArray());
            queue.TryTake(out _);
            queue.TryTake(out _);
            Assert.False(queue.TryTake(out _));
        }

        /// <summary>
        /// Builds an infected report for a path with the clean action to apply, without running a
        /// scan.
        /// </summary>
        private static FoundIssuesFileStatusData Found(string path, SavapiScanner.CleanAction action)
        {
            return new FoundIssuesFileStatusData
            {
                FileDetails = new FileDetails { Name = path },
                MalwareInfo = new MalwareInfo { Name = "Eicar-Test-Signature" },
                ScanAnswer = ScanStatus.ScanFileInfected,
                Action = action
            };
        }

        private void OnLog(object sender, LoggerEventArgs e) => engineLog.Enqueue(e.LogMessage);

        /// <summary>
        /// Waits up to five seconds for an exact engine log message.
        /// </summary>
        private void WaitFor(string message)
        {
            Assert.True(SpinWait.SpinUntil(() => engineLog.Contains(message), 5000), "the engine did not log: " + message);
        }
    }
}
