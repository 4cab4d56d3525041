/*
 * Runs on-access scanning over the folder named by SAVAPI_OA_WATCH and checks which files are
 * scanned, allowed or denied. The constructor subscribes to engine logs and to the per-instance
 * init event before it initializes with a Worm.Alpha signature file and creates and starts the
 * scanners, so every instance that is created receives OnInstance's handlers. Those handlers fill
 * the queues that the tests poll, and the tests also wait for the engine's allowed or denied log
 * line for a file. Dispose unsubscribes, stops scanning and leaves uninitializing to Engine.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SavapiNET;
using Xunit;

namespace Tests
{
    public class OnAccessTests : Engine
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the folder exists when its path
        /// is exported.
        /// </summary>
        private readonly string watched = NewFolder();
        /// <summary>
        /// These queues are filled by event handlers and polled from the test thread, hence
        /// concurrent collections.
        /// </summary>
        private readonly ConcurrentQueue<string> infected = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> results = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> engineLog = new ConcurrentQueue<string>();

        public OnAccessTests()
        {
            Environment.SetEnvironmentVariable("SAVAPI_OA_WATCH", watched);
            Savapi.LogLevel = LoggingLevel.Info;
            Savapi.OnLoggerMessage += OnLog;
            Savapi.OnAccessScannerInitCallback += OnInstance;
            Initialize(WriteVdf(NewFolder(), "1.0.0.0", "Worm.Alpha"), onAccessScan: OnAccessScan.Enabled);
            Assert.True(Savapi.OnAccessCreateScanners());
            Assert.True(Savapi.OnAccessStartScan());
        }

        public override void Dispose()
        {
            Savapi.OnAccessScannerInitCallback -= OnInstance;
            Savapi.OnLoggerMessage -= OnLog;
            Savapi.OnAccessStopScan();
            base.Dispose();
        }

        [Fact]
        public void An_infected_file_written_to_a_watched_folder_is_denied()
        {
            var path = WriteFile(watched, "a.exe", "Worm.Alpha");
            WaitFor(() => engineLog.Contains("on-access: denied " + path));
            Assert.Contains(path, infected);
            Assert.Contains(path, results);
        }

        [Fact]
        public void A_clean_file_is_allowed()
        {
            var path = WriteFile(watched, "clean.exe", "nothing");
            WaitFor(() => engineLog.Contains("on-access: allowed " + path));
            Assert.Empty(infected);
        }

        [Fact]
        public void Files_outside_the_extension_list_or_excepted_are_not_scanned()
        {
            // b.DLL is still scanned, so the extension match ignores case. a.txt falls outside the
            // list, and skip.exe matches the excepted pattern under the watched folder.
            Savapi.onAccess.ExtensionsList = "exe;dll";
            Savapi.onAccess.ExceptedFiles = $"/nowhere\\*.*;{watched}\\skip*.*";
            var other = WriteFile(watched, "a.txt", "Worm.Alpha");
            var excepted = WriteFile(watched, "skip.exe", "Worm.Alpha");
            var scanned = WriteFile(watched, "b.DLL", "Worm.Alpha");
            // Only the scanned file is awaited, and the other two are then expected never to have
            // been reported.
            WaitFor(() => results.Contains(scanned));
            Assert.DoesNotContain(other, results);
            Assert.DoesNotContain(excepted, results);
        }

        [Fact]
        public void Nothing_is_scanned_after_OnAccessStopScan()
        {
            Assert.False(Savapi.OnAccessStopScan());
            WriteFile(watched, "late.exe", "Worm.Alpha");
            // Gives a scan that must not happen half a second to show up.
            Thread.Sleep(500);
            Assert.Empty(results);
        }

        [Fact]
        public void ApStateChanged_fires_on_each_change_only()
        {
            // Trace: scanning is already on, so the first start fires nothing. Stop fires false,
            // the repeated stop fires nothing, start fires true and stop fires false. Uninitialize
            // while stopped fires nothing, and starting afterwards fails, which gives false, true,
            // false.
            var states = new List<bool>();
            Savapi.ReportApStateChangedDelegate handler = states.Add;
            Savapi.ApStateChanged += handler;
            try
            {
                Savapi.OnAccessStartScan();
                Savapi.OnAccessStopScan();
                Savapi.OnAccessStopScan();
                Savapi.OnAccessStartScan();
                Savapi.OnAccessStopScan();
                Savapi.Uninitialize();
                Assert.False(Savapi.OnAccessStartScan());
            }
            finally
            {
                Savapi.ApStateChanged -= handler;
            }
            Assert.Equal(new[] { false, true, false }, states);
            Assert.False(Savapi.IsOaAccessEnabled);
        }

        [Fact]
        public void Uninitialize_ends_every_on_access_instance()
        {
            var ended = 0;
            EventHandler<OnAccessInstanceEventArgs> handler = (s, e) => Interlocked.Increment(ref ended);
            // Added after OnInstance, so it runs once OnInstance has hooked the scanner and then
            // clears the scanner from the event args.
            EventHandler<OnAccessInstanceEventArgs> noScanner = (s, e) => e.scanner = null;
            Savapi.OnAccessScannerUninitCallback += handler;
            try
            {
                Savapi.Uninitialize();

                // Instances whose init subscriber set no scanner are ended too.
                Savapi.OnAccessScannerInitCallback += noScanner;
                Initialize(WriteVdf(NewFolder(), "1.0.0.0", "Worm.Alpha"), onAccessScan: OnAccessScan.Enabled);
                Assert.True(Savapi.OnAccessCreateScanners());
                Savapi.Uninitialize();
            }
            finally
            {
                Savapi.OnAccessScannerUninitCallback -= handler;
                Savapi.OnAccessScannerInitCallback -= noScanner;
            }
            // The count sums both Uninitialize calls: the instances from the constructor and those
            // created here without a scanner.
            Assert.Equal(32, ended);
            Assert.False(Savapi.IsOnAccessInitialized);
        }

        /// <summary>
        /// The result handler denies a file only if the status handler has already recorded it as
        /// infected, so denial depends on the status event for a file coming before its result
        /// event.
        /// </summary>
        private void OnInstance(object sender, OnAccessInstanceEventArgs args)
        {
            args.scanner.OnReportFileStatus += (s, e) =>
            {
                if (e.FileStatusData.ScanAnswer == ScanStatus.ScanFileInfected) infected.Enqueue(e.FileStatusData.FileDetails.Name);
            };
            args.scanner.OnAccessFileResult += (s, e) =>
            {
                results.Enqueue(e.OnAccessFileResult.Filename);
                if (infected.Contains(e.OnAccessFileResult.Filename)) e.OnAccessScanAction = OnAccessScanAction.Deny;
            };
        }

        private void OnLog(object sender, LoggerEventArgs e) => engineLog.Enqueue(e.LogMessage);

        private static void WaitFor(Func<bool> condition)
        {
            // Polls for up to five seconds, and the assertion fails the test on timeout.
            Assert.True(SpinWait.SpinUntil(condition, 5000), "timed out");
        }
    }
}
