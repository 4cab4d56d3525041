using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SavapiHelper;
using SavapiNET;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The scan manager as the main window starts it, once for all its tests: InitializeSavapi
    /// subscribes static handlers, as the program does once.
    /// </summary>
    public class ScannerFixture : IDisposable
    {
        public const string Eicar = @"X5O!P%@AP[4\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";

        /// <summary>
        /// Folders the engine watches on access: one of temporary files, and one inside the
        /// program's own folder, whose files are on the special-files white list.
        /// </summary>
        public static readonly string Watched = Engine.NewFolder();
        public static readonly string WatchedOwnFolder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "watched")).FullName;

        public ScannerFixture()
        {
            Environment.SetEnvironmentVariable("SAVAPI_OA_WATCH", Watched + ":" + WatchedOwnFolder);
            Manager = new SavapiScanner(null);
            Manager.InitializeSavapi();
        }

        public SavapiScanner Manager { get; }

        /// <summary>
        /// Runs a scan on a new SavapiScanner, as the Scan button does, and returns the states it
        /// went through; whileRunning is called once the scan has found some files.
        /// </summary>
        public static List<SavapiScanner.AppState> Scan(SavapiScanner.ScanTypes type, SavapiScanner.RunTypes runType = SavapiScanner.RunTypes.Manual, Guid schedule = default, Action<SavapiScanner> whileRunning = null)
        {
            var manager = new SavapiScanner(null) { GuidScheduler = schedule };
            var states = new List<SavapiScanner.AppState>();
            var done = new ManualResetEventSlim();
            manager.SavapiStateChanged += (s, state) =>
            {
                states.Add(state);
                if (state == SavapiScanner.AppState.Started) done.Set();
            };
            SavapiScanner.ScanType = type;
            SavapiScanner.RunType = runType;
            SavapiScanner.HistoryFile = null;
            manager.StartScan();
            if (whileRunning != null)
            {
                SpinWait.SpinUntil(() => SavapiScanner.HistoryFile?.TotalScanned > 10, 30000);
                whileRunning(manager);
            }
            Assert.True(done.Wait(120000), "the scan did not end");
            return states;
        }

        public void Dispose()
        {
            SavapiScanner.StopOaScan();
            Savapi.Uninitialize();
        }
    }

    [CollectionDefinition("scanner")]
    public class ScannerCollection : ICollectionFixture<ScannerFixture>
    {
    }
}
