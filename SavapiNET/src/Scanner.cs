using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using SavapiNET.Reporter;

namespace SavapiNET
{
    /// <summary>
    /// What a scan manager needs of a scanner, one engine instance or a pool of them.
    /// </summary>
    public interface IScanner
    {
        Options Options { get; }

        event EventHandler<FileStatusEventArgs> OnReportFileStatus;

        event EventHandler<ErrorEventArgs> OnReportError;

        void ScanDirectory(string directory, string pattern);

        void AbortScan();
    }

    /// <summary>
    /// Free for the caller: what the handlers of one scanner found so far.
    /// </summary>
    public class ScannerUserData
    {
        public bool malwareFound;
        public string malwareName;
    }

    /// <summary>
    /// One engine instance and the reports it sends while scanning.
    /// </summary>
    public class Scanner : IScanner, IDisposable
    {
        /// <summary>
        /// Serializes engine reloads; made by Savapi.Initialize, disposed by Savapi.Uninitialize.
        /// </summary>
        internal static Mutex globalMutex;

        /// <summary>
        /// Raised by Savapi.ReloadEngine(): every Scanner lets its instance go, or renews it on
        /// the reloaded engine.
        /// </summary>
        public static EventHandler<ReloadEngineEventArgs> EngineReload;

        /// <summary>
        /// On-access instances belong to the engine, which ends them itself.
        /// </summary>
        private readonly bool onAccess;

        /// <summary>
        /// Held in a field for as long as the engine may call it.
        /// </summary>
        private readonly ScanCallback callback;

        /// <summary>
        /// Held by a scan, so a reload does not take the instance from under it.
        /// </summary>
        private readonly object instanceLock = new object();

        /// <summary>
        /// Held by an abort and by a release, so an abort never reaches a released instance.
        /// </summary>
        private readonly object releaseLock = new object();

        private IntPtr instance;

        public ScannerUserData userData = new ScannerUserData();

        public Scanner()
        {
            callback = OnEngineCallback;
            Options = new Options(this);
            CreateInstance();
            EngineReload += OnEngineReload;
        }

        /// <summary>
        /// A Scanner over the engine's on-access instance <paramref name="savapi_fd"/>.
        /// </summary>
        internal Scanner(ref IntPtr savapi_fd)
        {
            onAccess = true;
            callback = OnEngineCallback;
            Options = new Options(this);
            instance = savapi_fd;
            Savapi.CheckResult(NativeMethods.SAVAPI_register_callback(instance, callback));
        }

        public Options Options { get; }

        internal IntPtr Instance => instance;

        public event EventHandler<FileStatusEventArgs> OnReportFileStatus;

        public event EventHandler<ErrorEventArgs> OnReportError;

        public event EventHandler<PreScanEventArgs> OnPreScan;

        public event EventHandler<OnAccessFileResultEventArgs> OnAccessFileResult;

        internal static void CreateSyncStructures()
        {
            globalMutex = new Mutex();
        }

        internal static void DisposeSyncStructures()
        {
            globalMutex?.Dispose();
            globalMutex = null;
        }

        /// <summary>
        /// Scans a file, or a folder with its subfolders, reporting each file. With a pattern
        /// such as "*.exe", only the files whose names match it. A scan ended by AbortScan
        /// returns normally.
        /// </summary>
        public void ScanDirectory(string directory, string pattern)
        {
            lock (instanceLock)
            {
                var status = NativeMethods.SAVAPI_scan(instance, directory, pattern);
                if (status != Status.ScanAborted)
                {
                    Savapi.CheckResult(status);
                }
            }
        }

        /// <summary>
        /// Ends a running scan. A released instance, as after Dispose, has nothing to abort.
        /// </summary>
        public void AbortScan()
        {
            lock (releaseLock)
            {
                if (instance == IntPtr.Zero) return;
                Savapi.CheckResult(NativeMethods.SAVAPI_abort_scan(instance));
            }
        }

        public void Dispose()
        {
            EngineReload -= OnEngineReload;
            if (!onAccess)
            {
                lock (instanceLock)
                {
                    ReleaseInstance();
                }
            }
        }

        private void CreateInstance()
        {
            Savapi.CheckResult(NativeMethods.SAVAPI_create_instance(out instance));
            Savapi.CheckResult(NativeMethods.SAVAPI_register_callback(instance, callback));
            Options.Reapply();
        }

        private void ReleaseInstance()
        {
            lock (releaseLock)
            {
                if (instance == IntPtr.Zero) return;
                NativeMethods.SAVAPI_release_instance(instance);
                instance = IntPtr.Zero;
            }
        }

        private void OnEngineReload(object sender, ReloadEngineEventArgs e)
        {
            lock (instanceLock)
            {
                switch (e.ReloadEvent)
                {
                    case ReloadEvent.ReleaseScannerForEngineReload:
                        ReleaseInstance();
                        break;
                    case ReloadEvent.ReinitializeScanner:
                        ReleaseInstance();
                        CreateInstance();
                        break;
                }
            }
        }

        /// <summary>
        /// The engine's reports, from the thread that scans. An on-access file result answers
        /// with the action the handlers chose.
        /// </summary>
        private int OnEngineCallback(CallbackType type, IntPtr data)
        {
            switch (type)
            {
                case CallbackType.PreScan:
                    OnPreScan.SafeInvoke(this, new PreScanEventArgs(Marshal.PtrToStructure<NativeFileDetails>(data).ToFileDetails()));
                    break;
                case CallbackType.FileStatus:
                    var status = Marshal.PtrToStructure<NativeFileStatus>(data);
                    OnReportFileStatus.SafeInvoke(this, new FileStatusEventArgs(new FileStatusData
                    {
                        FileDetails = status.File.ToFileDetails(),
                        ScanAnswer = status.ScanAnswer,
                        MalwareInfo = new MalwareInfo { Name = status.MalwareName, Type = status.MalwareType, Message = status.MalwareMessage }
                    }));
                    break;
                case CallbackType.Error:
                    var error = Marshal.PtrToStructure<NativeError>(data);
                    OnReportError.SafeInvoke(this, new ErrorEventArgs(error.File.ToFileDetails(), error.Code));
                    break;
                case CallbackType.OnAccessFileResult:
                    var args = new OnAccessFileResultEventArgs(Marshal.PtrToStructure<NativeFileDetails>(data).Name);
                    OnAccessFileResult.SafeInvoke(this, args);
                    return (int)args.OnAccessScanAction;
            }
            return 0;
        }
    }

    /// <summary>
    /// An IScanner over several Scanners: the entries of a folder are shared out among them.
    /// </summary>
    public class ScannerPool : IScanner, IDisposable
    {
        private readonly Scanner[] scanners;
        private volatile bool aborted;

        public ScannerPool(int count)
        {
            scanners = Enumerable.Range(0, count).Select(i => Savapi.CreateScanner()).ToArray();
            Options = new Options(scanners.Select(scanner => scanner.Options));
        }

        public Options Options { get; }

        public event EventHandler<FileStatusEventArgs> OnReportFileStatus
        {
            add { foreach (var scanner in scanners) scanner.OnReportFileStatus += value; }
            remove { foreach (var scanner in scanners) scanner.OnReportFileStatus -= value; }
        }

        public event EventHandler<ErrorEventArgs> OnReportError
        {
            add { foreach (var scanner in scanners) scanner.OnReportError += value; }
            remove { foreach (var scanner in scanners) scanner.OnReportError -= value; }
        }

        public void ScanDirectory(string directory, string pattern)
        {
            aborted = false;
            var entries = new ConcurrentQueue<string>(Directory.GetFileSystemEntries(directory));
            Parallel.ForEach(scanners, scanner =>
            {
                while (!aborted && entries.TryDequeue(out var entry))
                {
                    scanner.ScanDirectory(entry, pattern);
                }
            });
        }

        public void AbortScan()
        {
            aborted = true;
            foreach (var scanner in scanners) scanner.AbortScan();
        }

        public void Dispose()
        {
            foreach (var scanner in scanners) scanner.Dispose();
        }
    }
}
