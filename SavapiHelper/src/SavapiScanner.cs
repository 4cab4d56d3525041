/*
 * Wraps the SAVAPI scanning library for two paths: manual or scheduled scans, and an on-access
 * scanner that blocks or allows files as they are opened. InitializeSavapi must run first, because
 * it loads the shared static settings, quarantine and history that both paths read. A manual scan
 * runs on its own thread through InitializeScanner and then ScanFolder, with per-file reports
 * counted into a HistoryFile. An on-access detection crosses three library callbacks on one
 * Scanner instance: pre-scan clears a flag, the file status report sets it and queues an entry in
 * infectedFiles, and the file result takes that entry back in OnThreatFound and returns Deny or
 * Allow. Cleanup, history saving, licence key replacement and driver file helpers follow as static
 * methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ApiSup.Models;
using Newtonsoft.Json;
using SavapiNET;
using Setup;
using Util;
using ErrorEventArgs = SavapiNET.ErrorEventArgs;

namespace SavapiHelper
{
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;

    public class SavapiScanner
    {
        #region Fields

        /// <summary>
        /// Paths longer than this many characters are squashed before being stored, and
        /// OnThreatFound squashes the on-access path the same way so the two can be compared.
        /// </summary>
        public const int MaxPath = 250;

        /// <summary>
        /// Record of the manual scan in progress; ScanFolder replaces it before scanning, and
        /// OnReportFileStatus writes counts and issues into it.
        /// </summary>
        public static HistoryFile HistoryFile;
        public static Quarantine Quarantine;
        public static AlwaysAllowed AlwaysAllowedList;
        public static History History;

        public IScanner scanner;
        public CancellationToken TokenScanner;
        public CancellationTokenSource ScannerToken;
        public System.Timers.Timer ScanElapsedTimer;

        /// <summary>
        /// Holds the value filled in by DisableWow64FSRedirection, passed by ref from both
        /// ScanFolder and DeleteFile.
        /// </summary>
        public static IntPtr Wow64Value = IntPtr.Zero;

        /// <summary>
        /// Backing field for CurrentAvState; write through the property so SavapiStateChanged
        /// fires.
        /// </summary>
        private AppState currentState;
        private int filesScanned;
        private int tick;
        private bool shouldCreateNewScanner;
        /// <summary>
        /// With the value 1, IsScannerPool is false, so CreateNewScanner builds one Savapi scanner
        /// instead of a ScannerPool.
        /// </summary>
        private int scannerInstanceCount = 1;

        /// <summary>
        /// Hand-off queue between the on-access callbacks: ScannerOnReportFileStatus adds entries
        /// and OnThreatFound takes out the one matching the file being decided.
        /// OnScannerInitCallback assigns it.
        /// </summary>
        private static BlockingCollection<FoundIssuesFileStatusData> infectedFiles;
        private static uint productId = 12870u;
        /// <summary>
        /// Serializes OnThreatFound so that only one on-access decision at a time searches and
        /// re-queues infectedFiles.
        /// </summary>
        private static object lockReport = new object();

        #endregion Fields

        #region Enums

        /// <summary>
        /// Lifecycle reported through SavapiStateChanged. Manual scans move Started,
        /// ScannerInitialized, ScanStarted, ScanFinished and back to Started, with Error set when a
        /// scan throws. Engine reloads move through ReloadingEngine and ReloadEngineEnded.
        /// </summary>
        public enum AppState
        {
            Started,
            SavapiInitializing,
            SavapiInitialized,
            ScannerInitialized,
            ScanStarted,
            ScanFinished,
            Error,
            Updating,
            ReloadingEngine,
            ReloadEngineEnded,
            UpdateError,
            UpdateFinished
        };

        /// <summary>
        /// Because Recommended is -1, the rest count from 0: Quarantine 0, Disinfect 1, Delete 2,
        /// Ignore 3, Error 4. Error has no Description and is only set as a CleanResult when a
        /// clean action fails.
        /// </summary>
        public enum CleanAction
        {
            [Description("Recommended action")]
            Recommended = -1,
            [Description("Quarantine")]
            Quarantine,
            [Description("Disinfect")]
            Disinfect,
            [Description("Delete")]
            Delete,
            [Description("Ignore")]
            Ignore,

            Error
        }

        /// <summary>
        /// Explicit values fix how each scan type is numbered; SingleFile and ActiveProtection are
        /// the types written into history by CleanFile.
        /// </summary>
        public enum ScanTypes
        {
            Unknown = -1,
            Quick = 0,
            Deep = 1,
            Custom = 2,
            SingleFile = 3,
            ActiveProtection = 4,
            RemovableDrive = 5,
        }
        
        /// <summary>
        /// Tells where a scan came from; Scheduler makes ScanFolder pick the folder list through
        /// GuidScheduler.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public enum RunTypes
        {
            ActiveProtection,
            Manual,
            Scheduler,
        }

        #endregion Enums

        #region Delegates

        /// <summary>
        /// Receives the finding built by OnThreatFound just before the file is denied.
        /// </summary>
        public delegate void ApThreatFoundHandler(FoundIssuesFileStatusData data);

        public delegate void SavapiStateChangedEventHandler(object sender, AppState state);

        #endregion Delegates

        #region Properties

        [Description("Gets or sets the current scan type.")]
        public static ScanTypes ScanType { get; set; }

        [Description("Gets or sets the current run type.")]
        public static RunTypes RunType { get; set; }

        /// <summary>
        /// The setter returns early when the value is unchanged, so listeners get one event per
        /// actual transition. Assigning the same state twice fires once.
        /// </summary>
        [Description("Gets or sets current state of the scanner.")]
        public AppState CurrentAvState
        {
            get { return currentState; }
            set
            {
                if (value == currentState) return;
                currentState = value;
                SavapiStatePropertyChanged(this, currentState);
            }
        }

        [Description("Gets or sets if there was a request to abort the scan.")]
        public bool ScanAbortRequestReceived { get; set; }

        [Description("Gets or sets value that indicates whether the scan was aborted.")]
        public bool WasScanAborted { get; set; }

        [Description("Gets or sets value that indicates whether the scanner is initialized.")]
        public static bool IsSavapiInitialized { get; set; }

        [Description("Gets or sets value that indicates the last error occurred during a scan.")]
        public string LastOccuredError { get; set; }

        [Description("Gets or sets value that indicates scanner settings.")]
        public static SavapiSettings SavapiSettings { get; set; }

        [Description("Gets or sets value that indicates when a scan started.")]
        public DateTime ScanStartTime { get; set; }

        [Description("Gets or sets value that indicates when a scan stopped.")]
        public DateTime ScanStopTime { get; set; }

        #endregion Properties

        #region Events

        [Description("Occurs when a status for the savapi Scanner is changed.")]
        public event SavapiStateChangedEventHandler SavapiStateChanged;

        /// <summary>
        /// Static, so handlers hear threats from every on-access instance. They are invoked while
        /// lockReport is held, and a slow handler delays every other on-access decision.
        /// </summary>
        public static event ApThreatFoundHandler ApThreatFound;

        #endregion Events

        #region Functions

        private void SavapiStatePropertyChanged(SavapiScanner savapiScanner, AppState appState)
        {
            SavapiStateChanged?.Invoke(savapiScanner, appState);
        }

        /// <summary>
        /// Each read builds the path under the documents folder and creates the folder if it is
        /// absent, so callers can write into it directly.
        /// </summary>
        public static string QuarantineFolder
        {
            get
            {
                var path = Path.Combine(Helper.DocumentsFolder, "Quarantine");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static string HistoryFolder
        {
            get
            {
                var path = Path.Combine(Helper.DocumentsFolder, "History");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static string MotifLibFolder
        {
            get
            {
                var path = Path.Combine(Helper.DocumentsFolder, "MotifLib");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Unlike the folders above, this one is not created; an empty string comes back when the
        /// driver folder is absent, and CopyAvgio then stops at its Directory.Exists check.
        /// </summary>
        public static string DriverFolder
        {
            get
            {
                var path = Path.Combine(MotifLibFolder, "on_access");
                if (!Directory.Exists(path)) return string.Empty;

                return path;
            }
        }

        [Description("Gets the path of the list of folders to scan.")]
        public static string ScanFolderListFile => Path.Combine(Helper.DocumentsFolder, "FoldersToScan");

        /// <summary>
        /// A prefix rather than a full file name; the scheduled list is picked per GuidScheduler by
        /// ScanType.
        /// </summary>
        [Description("Gets the path prefix of the scheduled folder lists.")]
        public static string ScanFolderListFileSchedulerPrefix => Path.Combine(Helper.DocumentsFolder, "FoldersToSchedule");

        [Description("Gets the path of the list of removable drive folders to scan.")]
        public static string ScanFolderListFileRemovable => Path.Combine(Helper.DocumentsFolder, "FoldersToScanRemovable");

        [Description("Gets or sets the identifier of the scheduled scan.")]
        public Guid GuidScheduler { get; set; }

        #endregion Functions

        #region Constructors

        /// <summary>
        /// The window argument is not kept; construction only sets the state to Started, which
        /// raises SavapiStateChanged before any handler can be attached.
        /// </summary>
        [Description("Creates a new instance of the SavapiScanner class.")]
        public SavapiScanner(Form mainWindow)
        {
            CurrentAvState = AppState.Started;
        }

        #endregion Constructors

        #region Public Methods and Operators

        /// <summary>
        /// Must complete before any scan or on-access call, since it fills the static
        /// SavapiSettings, AlwaysAllowedList, Quarantine and History those paths dereference.
        /// </summary>
        [Description("Initializes SAVAPI using parameters and settings set beforehand.")]
        public void InitializeSavapi()
        {
            // Initialize SAVAPI with product id and read-only memory.
            try
            {
                // A failure is logged with its stack trace and rethrown, so nothing after this
                // call runs and IsSavapiInitialized stays unset.
                Savapi.Initialize(productId,
                                  ProtectionCloud.Enabled,
                                  OnAccessScan.Enabled,
                                  EngineReloadHandling.Automatic);
            }
            catch (Exception ex)
            {
                Util.LoggerSavapi.Write("SavapiInitialize ", ex.Message + " --- " + ex.StackTrace);
                throw ex;
            }

            // True only when both the core library and its on-access part report initialized.
            IsSavapiInitialized = Savapi.IsInitialized && Savapi.IsOnAccessInitialized;
            Util.LoggerSavapi.Write($"IsSavapiInitialized {IsSavapiInitialized.ToString()}");
            Savapi.OnLoggerMessage += Savapi_OnLoggerMessage;
            Savapi.EngineReloaded += OnEngineReloadedEvent;
            // Initialize scanner and read relevant settings.
            SavapiSettings = new SavapiSettings();
            if(SavapiSettings != null)
            {
                SavapiSettings.VdfVersion = Savapi.VdfVersion;
            }

            Util.LoggerSavapi.Write($"SavapiSettings {SavapiSettings.ToString()}");

            // Quarantine first tries its metadata and falls back to loading the whole folder when
            // that returns false.
            AlwaysAllowedList = AlwaysAllowed.Load();
            Quarantine = new Quarantine();
            if(!Quarantine.TryLoadFromMetadata(QuarantineFolder))
            {
                Quarantine.Load(QuarantineFolder);
            }

            Util.LoggerSavapi.Write($"Quarantine {Quarantine.ToString()}");

            History = new History(HistoryFolder);
            Util.LoggerSavapi.Write($"History {History.ToString()}");
            // The callback is attached before OnAccessCreateScanners so that it sees every
            // instance that call creates, hooking their events and filling infectedFiles.
            Savapi.OnAccessScannerInitCallback += OnScannerInitCallback;
            Savapi.OnAccessCreateScanners();

            // The directory of this assembly, used both to except the program's own files and to
            // list its own executables.
            string workingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;

            Savapi.onAccess.ScanAtFileChanges = true;
            Savapi.onAccess.ScanNetworkDrives = true;
            Savapi.onAccess.ScanTimeout = 0;

            // Placed after scanner creation and settings load because it returns early when either
            // is missing.
            SetOnAccessScannerExtensions();

            // Semicolon-separated wildcard patterns covering the documents folder, the label's
            // folders under common and per-user application data, and the program folder, so the
            // on-access scanner skips the program's own data.
            var exceptedFiles = $"{Helper.DocumentsFolder}\\*.*;{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LabelSetup.LabelName)}\\*.*;{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LabelSetup.LabelName)}\\*.*;{workingDir}\\*.*;";
            // Full paths of the program's own executables, each ending in a semicolon like the
            // file list above.
            var exceptedProcesses = $"{Path.Combine(workingDir, LabelSetup.LabelNameNoSpace + ".exe")};" +
                                    $"{Path.Combine(workingDir, "InstCtrl.exe")};" +
                                    $"{Path.Combine(workingDir, "Push.exe")};" +
                                    $"{Path.Combine(workingDir, "SecDel.exe")};" +
                                    $"{Path.Combine(workingDir, "TaskTool.exe")};" +
                                    $"{Path.Combine(workingDir, "schedc10.exe")};" +
                                    $"{Path.Combine(workingDir, "DeviceManagerControl.exe")};" +
                                    $"{Path.Combine(workingDir, "cntxmarg.exe")};" +
                                    $"{Path.Combine(workingDir, "trialnotification.exe")};" +
                                    $"{Path.Combine(workingDir, "vpnctrl.exe")};" +
                                    $"{Path.Combine(workingDir, "openvpn\\x86\\openvpn.exe")};" +
                                    $"{Path.Combine(workingDir, "x86\\DecryptTool.exe")};" +
                                    $"{Path.Combine(workingDir, "x64\\DecryptTool.exe")};";

            Savapi.onAccess.ExceptedFiles = exceptedFiles;
            Savapi.onAccess.ExceptedProcesses = exceptedProcesses;

            Util.LoggerSavapi.Write("SAVAPI SCANNER FINISHED ");
        }

        /// <summary>
        /// Logs and returns without change when the settings have no extensions, the on-access
        /// object is null or no on-access scanners exist. In the log line a, b and c are those
        /// three checks in that order. When ScanAllFiles is set, the list is an empty string rather
        /// than the allowed extensions string; any exception is only logged.
        /// </summary>
        [Description("Sets the file extensions checked by the on-access scanner.")]
        public static void SetOnAccessScannerExtensions()
        {
            try
            {
                bool noOnAccess = Savapi.onAccess == null;
                bool noExtensions = SavapiSettings?.Extensions == null;
                bool noOnAccessScanners = !Savapi.IsOaScannerCreated;

                if(noExtensions || noOnAccess || noOnAccessScanners)
                {
                    Util.LoggerSavapi.Write($"SetOnAccessScannerExtensions reason: a: {noExtensions.ToString()} b: {noOnAccess.ToString()} c: {noOnAccessScanners.ToString()}");
                    return;
                }

                var extensions = SavapiSettings.ScanAllFiles ? string.Empty : SavapiSettings.Extensions.ToAllowedExtensionsString();
                Savapi.onAccess.ExtensionsList = extensions;
            }
            catch(Exception ex)
            {
                Util.LoggerSavapi.Write("SetOnAccessScannerExtensions ", ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns immediately, and the scan runs on a new thread that receives this instance as
        /// its argument.
        /// </summary>
        [Description("Starts a manual scan in a background thread.")]
        public void StartScan()
        {
            var loadingScanner = new Thread(obj =>
            {
                try
                {
                    InitializeScanner(obj);
                    ScanFolder(obj);
                }
                catch(Exception ex)
                {
                    // The two assignments raise ScanFinished and then Started, so listeners see
                    // the scan end even when it failed before or during ScanFolder.
                    Util.LoggerSavapi.Write("SavapiScanner ", ex.StackTrace);
                    CurrentAvState = AppState.ScanFinished;
                    CurrentAvState = AppState.Started;
                }
            });
            loadingScanner.Start(this);

        }

        /// <summary>
        /// Prepares this instance for one scan; the argument must be a SavapiScanner or nothing
        /// happens.
        /// </summary>
        public void InitializeScanner(object data)
        {
            if(!(data is SavapiScanner scanningManager)) return;
            scanningManager.ScanAbortRequestReceived = false;


            // The order matters: SetScannerOptions writes into the scanner that CreateNewScanner
            // has just made, and reads the SavapiSettings loaded by InitializeSavapi.
            scanningManager.InitializeTimer();
            scanningManager.CreateNewScanner();
            scanningManager.SetScannerOptions();

            scanningManager.WasScanAborted = false;

            // A fresh token source per scan; ScanFolder and AbortScan both cancel it.
            scanningManager.ScannerToken = new CancellationTokenSource();
            scanningManager.TokenScanner = ScannerToken.Token;


            scanningManager.CurrentAvState = AppState.ScannerInitialized;

            // Allow list, quarantine and history are reloaded from disk, so each scan starts from
            // their saved state rather than from what InitializeSavapi loaded.
            AlwaysAllowedList = AlwaysAllowed.Load();
            Quarantine = new Quarantine();
            if(!Quarantine.TryLoadFromMetadata(QuarantineFolder))
            {
                Quarantine.Load(QuarantineFolder);
            }

            History = new History(HistoryFolder);
        }

        /// <summary>
        /// One-second interval; ToggleTimer starts and stops it around the folder loop.
        /// </summary>
        private void InitializeTimer()
        {
            ScanElapsedTimer = new System.Timers.Timer {Interval = 1000};
        }

        /// <summary>
        /// Returns without any state change when no scanner was created. Otherwise it always ends
        /// by destroying the scanner, so the next InitializeScanner builds a new one.
        /// </summary>
        private void ScanFolder(object data)
        {
            if(!(data is SavapiScanner scanningManager)) return;
            var activeScanner = scanningManager.scanner;
            if(activeScanner == null) return;

            scanningManager.CurrentAvState = AppState.ScanStarted;
            scanningManager.filesScanned = 0;

            // Scheduled runs choose their folder list with GuidScheduler; other runs use the list
            // for the current ScanType.
            var scanFolderList = RunType == RunTypes.Scheduler
                                     ? new ScanType(ScanType, GuidScheduler).Folders
                                     : new ScanType(ScanType).Folders;

            // Created before any ScanDirectory call, because OnReportFileStatus writes into
            // HistoryFile from the first file on.
            HistoryFile = new HistoryFile
            {
                ScanType = ScanType,
                RunType = RunType,
                DefinitionsVersion = SavapiSettings.VdfVersion.ToString()
            };

            // Turns off WOW64 file system redirection for this thread before scanning, so system
            // folders are not redirected.
            Wow64Interop.DisableWow64FSRedirection(ref Wow64Value);
            ToggleTimer(scanningManager, true);
            // Only SavapiException and IOException are caught here, setting Error with the
            // message. Any other exception leaves through StartScan's handler and skips the timer
            // stop, timing and scanner disposal below.
            try
            {
                foreach(var folder in scanFolderList)
                {
                    // An abort is checked only between folders; AbortScan also stops the folder
                    // being scanned.
                    if(scanningManager.ScanAbortRequestReceived) break;

                    // An entry splits at its first pipe. For "C:\Data|*.exe", the first argument
                    // is "C:\Data" and the second "*.exe"; entries with no pipe pass null.
                    if(folder.Contains('|'))
                    {
                        activeScanner.ScanDirectory(folder.Remove(folder.IndexOf('|')), folder.Substring(folder.IndexOf('|') + 1));
                    }
                    else
                    {
                        activeScanner.ScanDirectory(folder, null);
                    }
                }
            }
            catch(SavapiException ex)
            {
                scanningManager.LastOccuredError = ex.Message;
                scanningManager.CurrentAvState = AppState.Error;
            }
            catch(IOException ex)
            {
                scanningManager.LastOccuredError = ex.Message;
                scanningManager.CurrentAvState = AppState.Error;
            }

            // Cancels the scan token whether the loop finished, broke on abort or failed.
            scanningManager.ScannerToken?.Cancel();

            ToggleTimer(scanningManager, false);

            // Duration comes from the two timestamps ToggleTimer set. A scan started at 10:00:00
            // and stopped at 10:02:30 records 2 min 30 s.
            SavapiSettings.LastScan = ScanStopTime;
            HistoryFile.Duration = ScanStopTime - ScanStartTime;
            scanningManager.CurrentAvState = AppState.ScanFinished;
            DestroyScanner();

            CurrentAvState = AppState.Started;
        }

        /// <summary>
        /// Enabling records ScanStartTime and disabling records ScanStopTime; the timer itself is
        /// switched only when an instance is given.
        /// </summary>
        private void ToggleTimer(SavapiScanner savapiScanner, bool enable)
        {
            if(enable)
            {
                ScanStartTime = DateTime.Now;
            }
            else
            {
                ScanStopTime = DateTime.Now;
            }

            if(savapiScanner != null)
            {
                savapiScanner.ScanElapsedTimer.Enabled = enable;
            }
        }

        /// <summary>
        /// Reuses the current scanner unless it is null or shouldCreateNewScanner is set. Otherwise
        /// it disposes the old one, creates a new one and attaches handlers to it.
        /// </summary>
        private void CreateNewScanner()
        {
            if(!NeedNewScanner()) return;
            shouldCreateNewScanner = false;

            DestroyScanner();
            // A pool is created only when scannerInstanceCount is above 1.
            scanner = IsScannerPool ? (IScanner)new ScannerPool(scannerInstanceCount) : Savapi.CreateScanner();
            SetEventHandlers();
        }

        private bool IsScannerPool => scannerInstanceCount > 1;

        private bool NeedNewScanner()
        {
            return scanner == null || shouldCreateNewScanner;
        }

        /// <summary>
        /// The field is cleared only when the scanner implements IDisposable and was disposed.
        /// </summary>
        private void DestroyScanner()
        {
            if(scanner is IDisposable disposable)
            {
                disposable.Dispose();
                scanner = null;
            }
        }


        /// <summary>
        /// Disposes the given Scanner if it is not null.
        /// </summary>
        public static void DestroyScanner(Scanner savapiScanner)
        {
            if(savapiScanner != null)
            {
                savapiScanner.Dispose();
                savapiScanner = null;
            }
        }

        /// <summary>
        /// Copies the user's scan settings onto the scanner, except for three values fixed here:
        /// FpcTimeout 1, extension policy "CUSTOM" and an empty check-only list. It needs a created
        /// scanner and loaded SavapiSettings.
        /// </summary>
        private void SetScannerOptions()
        {
            scanner.Options.ScanArchive = SavapiSettings.ScanArchive;
            scanner.Options.ScanProgress = SavapiSettings.ScanProgress;
            scanner.Options.ArchiveMaxCount = SavapiSettings.ArchiveMaxCount;
            scanner.Options.ArchiveMaxRatio = SavapiSettings.ArchiveMaxRatio;
            scanner.Options.ArchiveMaxRecursion = SavapiSettings.ArchiveMaxRecursion;
            scanner.Options.ArchiveMaxSize = SavapiSettings.ArchiveMaxSize;
            scanner.Options.Fpc = SavapiSettings.Fpc;
            scanner.Options.FpcTimeout = 1u;
            scanner.Options.HeuristicMacroDetection = SavapiSettings.HeuristicMacroDetection;
            scanner.Options.HeuristicLevel = SavapiSettings.HeuristicLevel;
            scanner.Options.ApcFileExtensionsPolicy = "CUSTOM";
            scanner.Options.ApcFileExtensionsCheckOnly = "";
            scanner.Options.ScanMode = SavapiSettings.ScanMode;
        }

        /// <summary>
        /// Attached once per new scanner by CreateNewScanner.
        /// </summary>
        private void SetEventHandlers()
        {
            scanner.OnReportFileStatus += OnReportFileStatus;
            scanner.OnReportError += OnReportError;
        }

        /// <summary>
        /// Sets the abort flag even when no scanner exists, so the folder loop stops at its next
        /// check. WasScanAborted is set only when a scanner was there to abort.
        /// </summary>
        public void AbortScan()
        {
            ScanAbortRequestReceived = true;
            var activeScanner = scanner;
            if(activeScanner == null) return;
            ScannerToken?.Cancel();
            activeScanner.AbortScan();
            WasScanAborted = true;
        }

        public void DisposeScanner()
        {
            if(scanner is IDisposable disposable)
            {
                disposable.Dispose();
                scanner = null;
            }
        }

        [Description("Event that occurs in a background thread when savapi had a problem during a scan.")]
        private void OnReportError(object sender, ErrorEventArgs e)
        {

        }

        /// <summary>
        /// Every report increments the running count into HistoryFile.TotalScanned. Only infected
        /// files are added to the issue list and quarantine.
        /// </summary>
        [Description("Event that occurs in a background thread upon each file detection during a scan.")]
        private void OnReportFileStatus(object sender, FileStatusEventArgs e)
        {
            var status = e.FileStatusData;
            HistoryFile.TotalScanned = ++filesScanned;
            if(status.ScanAnswer == ScanStatus.ScanFileInfected)
            {
                var foundIssue = CreateFileStatusDataSer(status.ScanAnswer, status.FileDetails.Name, status.MalwareInfo.Name, status.MalwareInfo.Type, status.MalwareInfo.Message);
                HistoryFile.IssueFiles.Add(foundIssue);
                try
                {
                    // A failed quarantine add is swallowed so that one bad file does not stop the
                    // scan's callback.
                    Quarantine?.Add(foundIssue);
                }
                catch(Exception)
                {

                }
            }
        }

        /// <summary>
        /// Tracks signature reloads. ReloadStarted sets ReloadingEngine, and done sets
        /// ReloadEngineEnded and records the new VdfVersion.
        /// </summary>
        [Description("Event that occurs in savapi when signature database is either updating or updated.")]
        private void OnEngineReloadedEvent(object sender, ReloadEngineEventArgs e)
        {
            switch(e.ReloadEvent)
            {
                case ReloadEvent.SignalReloadDone:
                    CurrentAvState = AppState.ReloadEngineEnded;
                    // With settings loaded, the version is updated in memory and the method
                    // returns. Only when they are null is it written to the settings file in the
                    // documents folder, and a failure there is ignored.
                    if(SavapiSettings != null)
                    {
                        SavapiSettings.VdfVersion = Savapi.VdfVersion;
                        return;
                    }
                    try
                    {
                        Settings s = new Settings($"{Helper.DocumentsFolder}\\{LabelSetup.LabelNameNoSpace}.AV.settings");
                        s.Load();
                        s.Set("VdfVersion", Savapi.VdfVersion);
                    }
                    catch(Exception)
                    {
                    }
                    break;
                case ReloadEvent.ReloadStarted:
                    CurrentAvState = AppState.ReloadingEngine;
                    break;
            }
        }

        /// <summary>
        /// Forwards library log messages into this program's log.
        /// </summary>
        private void Savapi_OnLoggerMessage(object sender, LoggerEventArgs e)
        {
            Util.LoggerSavapi.Write($"OnLoggerMessage {e.LogMessage} sender {sender?.ToString()}");
        }

        /// <summary>
        /// Called for each on-access instance. It hooks the three callbacks that hand a detection
        /// from status report to file result and turns on archive scanning.
        /// </summary>
        [Description("Event that occurs in savapi when the OnAccess Scanner Init Callback is triggered.")]
        private static void OnScannerInitCallback(object sender, OnAccessInstanceEventArgs args)
        {
            // Each call assigns a new empty collection to the shared field, backed by a
            // NoDuplicatesConcurrentQueue, before the handlers that use it are attached.
            infectedFiles = new BlockingCollection<FoundIssuesFileStatusData>(new NoDuplicatesConcurrentQueue<FoundIssuesFileStatusData>());
            args.scanner.OnPreScan += ScannerOnPreScan;
            args.scanner.OnReportFileStatus += ScannerOnReportFileStatus;
            args.scanner.OnAccessFileResult += ScannerOnAccessFileResult;
            args.scanner.Options.ScanArchive = true;
        }

        /// <summary>
        /// Brings the on-access state in line with ApEnabled and returns a result. Enabled and
        /// stopped starts it and returns whether start succeeded; enabled and running returns true;
        /// disabled and running stops it and returns the stop result; disabled and stopped returns
        /// false.
        /// </summary>
        public static bool OaScanner()
        {
            bool isStarted = false;
            Util.LoggerSavapi.Write($"OaScanner IsOaAccessEnabled: {Savapi.IsOaAccessEnabled.ToString()} SavapiSettings.ApEnabled: {SavapiSettings.ApEnabled.ToString()}");
            if(SavapiSettings.ApEnabled && !Savapi.IsOaAccessEnabled)
            {
                isStarted = Savapi.OnAccessStartScan();
                Util.LoggerSavapi.Write($"OnAccess scanner started.{isStarted.ToString()}");
            }
            else if(SavapiSettings.ApEnabled && Savapi.IsOaAccessEnabled)
            {
                isStarted = true;
            }
            else if(!SavapiSettings.ApEnabled && Savapi.IsOaAccessEnabled)
            {
                isStarted = Savapi.OnAccessStopScan();
                Util.LoggerSavapi.Write($"OnAccess scanner stopped.{isStarted.ToString()}");
            }

            return isStarted;
        }

        /// <summary>
        /// Stops on-access scanning regardless of settings and ignores the result.
        /// </summary>
        public static void StopOaScan()
        {
            Savapi.OnAccessStopScan();
            Util.LoggerSavapi.Write("OnAccess scanner stopped.");
        }


        /// <summary>
        /// Decides one on-access file. It acts only when ScannerOnReportFileStatus flagged malware
        /// on this instance, and otherwise leaves OnAccessScanAction untouched.
        /// </summary>
        [Description("Event that occurs in a background thread when the on-access scanner reports a file result.")]
        private static void ScannerOnAccessFileResult(object sender, OnAccessFileResultEventArgs args)
        {
            var scanner = (Scanner)sender;
            if(scanner.userData.malwareFound)
            {
                Util.LoggerSavapi.Write($"ALERT! File <{args.OnAccessFileResult.Filename}> is infected with the malware <{scanner.userData.malwareName}>");
                // OnThreatFound only returns completed tasks, so Result does not block. True means
                // Deny and false means Allow.
                var scanResult = OnThreatFound(args, scanner.userData).Result;
                if(scanResult)
                {
                    Util.LoggerSavapi.Write($"Deny");
                    args.OnAccessScanAction = OnAccessScanAction.Deny;
                    return;
                }

                Util.LoggerSavapi.Write($"Allow");
                args.OnAccessScanAction = OnAccessScanAction.Allow;
            }
        }


        /// <summary>
        /// Clears the instance's malware flag when FileDetails.Level is 0, so a flag set by an
        /// earlier file does not carry into the next one.
        /// </summary>
        private static void ScannerOnPreScan(object sender, PreScanEventArgs args)
        {
            var scanner = (Scanner)sender;
            if(scanner == null) return;
            if(args.PreScanData.FileDetails.Level == 0)
            {
                scanner.userData.malwareFound = false;
            }
        }


        /// <summary>
        /// For infected files it flags the reporting instance and stores the malware name for
        /// ScannerOnAccessFileResult. It also queues an entry with action Quarantine that
        /// OnThreatFound will look up by path.
        /// </summary>
        [Description("Event that occurs in a background thread upon each file detection during a scan.")]
        private static void ScannerOnReportFileStatus(object sender, FileStatusEventArgs fileStatusEventArgs)
        {
            Scanner scanner = (Scanner)sender;
            if(scanner == null) return;

            string filePath = fileStatusEventArgs.FileStatusData.FileDetails.Name;
            var scanStatus = fileStatusEventArgs.FileStatusData.ScanAnswer;
            if(scanStatus == ScanStatus.ScanFileInfected)
            {
                Util.LoggerSavapi.Write($"ScannerOnReportFileStatus: {filePath} Status: {scanStatus}");
                scanner.userData.malwareFound = true;
                string malwareName = fileStatusEventArgs.FileStatusData.MalwareInfo.Name;
                scanner.userData.malwareName = malwareName;

                var data = CreateFileStatusDataSer(fileStatusEventArgs.FileStatusData.ScanAnswer, filePath, malwareName,
                                                fileStatusEventArgs.FileStatusData.MalwareInfo.Type,
                                                fileStatusEventArgs.FileStatusData.MalwareInfo.Message, action: CleanAction.Quarantine);
                // AddItem returns false instead of throwing, and the result is not checked, so an
                // entry that could not be added simply will not be found later.
                AddItem(infectedFiles, data);

            }
        }


        /// <summary>
        /// Logs the path only for entries whose type is an archive format.
        /// </summary>
        private static void ScannerOnArchiveOpen(object sender, OpenArchiveEventArgs e)
        {
            var filePath = e.OpenArchiveData.FileDetails.Name;
            if(e.OpenArchiveData.FileDetails.Type != FileType.ArchiveFormat) return;
            Util.LoggerSavapi.Write("ScannerOnArchiveOpen: " + filePath);
        }




        /// <summary>
        /// Builds the finding for an on-access detection and decides the outcome. False (Allow)
        /// comes back when automatic action is Ignore, the path matches an always-allowed item or
        /// the path is on the special-files white list. Otherwise it quarantines the finding,
        /// raises ApThreatFound and returns true (Deny).
        /// </summary>
        private static Task<bool> OnThreatFound(OnAccessFileResultEventArgs fileResultEventArgs, ScannerUserData scannerUserData)
        {
            Util.LoggerSavapi.Write("OnThreatFound: FILE" + fileResultEventArgs.OnAccessFileResult.Filename + " MALWARE NAME: " + scannerUserData.malwareName);

            var filePath = fileResultEventArgs.OnAccessFileResult.Filename;
            lock(lockReport)
            {
                // Takes this file's entry; the entries of files other instances reported go back.
                FoundIssuesFileStatusData data = null;
                // The loop runs at most as many times as there were entries at the start, so every
                // entry present then is looked at no more than once. It stops early on a match or
                // when nothing can be taken.
                for(var left = infectedFiles.Count; data == null && left > 0 && RemoveItem(infectedFiles, out FoundIssuesFileStatusData taken); left--)
                {
                    // The stored name was squashed when longer than MaxPath, so the live path is
                    // squashed the same way before comparing. Non-matching entries go back to the
                    // tail of the queue.
                    if(taken.FileDetails.Name == StringExtensions.SquashPath(filePath, MaxPath)) data = taken;
                    else AddItem(infectedFiles, taken);
                }

                string malwareName = data != null ? data.MalwareInfo.Name : string.Empty;

                // With no matching entry, the finding still counts as infected but has empty
                // malware name, type and message.
                ScanStatus scanResult = data != null ? data.ScanAnswer : ScanStatus.ScanFileInfected;
                string detType = data != null ? data.MalwareInfo.Type : string.Empty;
                string detMessage = data != null ? data.MalwareInfo.Message : string.Empty;
                CleanAction action = CleanAction.Quarantine;
                // Without automatic action, or without settings, the action stays Quarantine.
                if(SavapiSettings != null && SavapiSettings.AutomaticAction)
                {
                    action = SavapiSettings.CleanAction;
                    if(action == CleanAction.Ignore)
                    {
                        return Task.FromResult(false);
                    }
                }

                //Always Allowed
                if(AlwaysAllowed.Items != null)
                {
                    // Any single match among the always-allowed items allows the file.
                    foreach(var item in AlwaysAllowed.Items)
                    {
                        if(item.Match(filePath))
                        {
                            return Task.FromResult(false);
                        }
                    }
                }

                if(SpecialFiles.IsOnWhiteList(filePath))
                {
                    return Task.FromResult(false);
                }


                // The finding uses the full path; CreateFileStatusDataSer squashes it when it is
                // longer than MaxPath.
                FoundIssuesFileStatusData foundIssue = CreateFileStatusDataSer(scanResult, filePath, malwareName, detType, detMessage, action);
                foundIssue.ScannedSoFar = 1;

                try
                {
                    Quarantine?.Add(foundIssue);
                }
                catch(Exception)
                {

                }

                // Handlers run inside the lock, after the quarantine add.
                ApThreatFound?.Invoke(foundIssue);
            }
            return Task.FromResult(true);
        }

        private static FoundIssuesFileStatusData CreateFileStatusDataSer(
            ScanStatus result,
            string fileName,
            string virusName,
            string type,
            string message,
            CleanAction action = CleanAction.Quarantine)
        {
            if(fileName.Length > MaxPath)
            {
                fileName = StringExtensions.SquashPath(fileName, MaxPath);
            }

            // New findings start with CleanResult Ignore, and CleanFile overwrites it when it
            // acts.
            return new FoundIssuesFileStatusData
            {
                FileDetails = new FileDetails { Name = fileName },
                MalwareInfo = new MalwareInfo { Name = virusName, Type = type, Message = message },
                ScanAnswer = result,
                CleanResult = CleanAction.Ignore,
                Action = action
            };
        }

        /// <summary>
        /// Turns the collection's InvalidOperationException into a false return, so callers never
        /// handle that exception.
        /// </summary>
        private static bool AddItem<T>(BlockingCollection<T> blockingCollection, T item)
        {
            try
            {
                return blockingCollection.TryAdd(item);
            }
            catch(InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Same as AddItem for taking; on that exception the out value is the type's default and
        /// the result is false.
        /// </summary>
        private static bool RemoveItem<T>(BlockingCollection<T> blockingCollection, out T data)
        {
            try
            {
                return blockingCollection.TryTake(out data);
            }
            catch(InvalidOperationException)
            {
                data = default;
                return false;
            }
        }

        /// <summary>
        /// Applies data.Action and sets data.CleanResult. It then records a single-file history
        /// entry and reloads the quarantine in parallel, waiting up to 33 seconds for both.
        /// </summary>
        [Description("Cleans the file in accordance to the action specified.")]
        public static void CleanFile(FoundIssuesFileStatusData data)
        {
            var filePath = data.FileDetails.Name;

            switch(data.Action)
            {
                // Recommended is handled exactly like Quarantine. Actions with no case, such as
                // Disinfect, leave CleanResult as it already was.
                case CleanAction.Recommended:
                case CleanAction.Quarantine:
                    data.CleanResult = QuarantineFile(data) ? CleanAction.Quarantine : CleanAction.Error;
                    break;
                case CleanAction.Delete:
                    data.CleanResult = DeleteFile(data) ? CleanAction.Delete : CleanAction.Error;
                    break;
                case CleanAction.Ignore:
                    data.CleanResult = CleanAction.Ignore;
                    break;
            }


            Util.LoggerSavapi.Write($"FILE: {filePath} CLEANING RESULT: {data.CleanResult.ToString()}");

            // Each task catches and logs its own exceptions, so WaitAll below does not fail
            // because of them.
            Task historyTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    var historyFile = new HistoryFile
                    {
                        ScanType = ScanTypes.SingleFile,
                        RunType = RunTypes.ActiveProtection,
                        DefinitionsVersion = SavapiSettings.VdfVersion.ToString()
                    };
                    historyFile.IssueFiles.Add(data);
                    historyFile.TotalScanned = 1;

                    // Only a Quarantine or Delete result counts as cleaned; Error and Ignore leave
                    // CleanedCount at its default.
                    if(data.CleanResult != CleanAction.Error && data.CleanResult != CleanAction.Ignore)
                    {
                        historyFile.CleanedCount = 1;
                    }

                    AddToHistory(historyFile, "CLEAN FILE()");
                }
                catch(Exception ex)
                {
                    Util.LoggerSavapi.Write("CleanFile: history ", ex.StackTrace, ex.Message);
                }
            });
            Task quarantineTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    Quarantine?.Load(QuarantineFolder);
                }
                catch(Exception ex)
                {
                    Util.LoggerSavapi.Write("CleanFile: quarantine ", ex.StackTrace, ex.Message);
                }
            });

            var taskList = new List<Task> { historyTask, quarantineTask };
            try
            {
                // The wait stops after 33 000 ms whether or not both tasks are done, and the loop
                // below logs each task's IsCompleted so an overrun is visible.
                Task.WaitAll(taskList.ToArray(), 33000);
                if(taskList.Count > 0)
                {
                    for(int i = 0; i < taskList.Count; i++)
                    {
                        bool completed = taskList[i].IsCompleted;
                        Util.LoggerSavapi.Write(string.Format("CleanFile Task status result: {0} is completed: {1}", i, completed));
                    }
                }
            }
            catch(Exception ex)
            {
                Util.LoggerSavapi.Write("CleanFile TASKS: ", ex.StackTrace, ex.Message);
            }

            Util.LoggerSavapi.Write($"FILE: {filePath} FINISHED ");
        }

        /// <summary>
        /// Does nothing when History has not been loaded. The record is added before saving, so it
        /// stays in memory even when the save fails.
        /// </summary>
        [Description("Adds a scan's record to the history and saves it; a failed save is logged.")]
        public static void AddToHistory(HistoryFile historyFile, string caller)
        {
            if(History != null)
            {
                History.Add(historyFile);
                try
                {
                    History.Save();
                }
                catch(Exception ex)
                {
                    Util.LoggerSavapi.Write($"{caller}: FAILED TO SAVE HISTORY FILE: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns true when SilentDelete removes the file at the finding's path. Otherwise it
        /// schedules removal at the next reboot and returns false, which CleanFile records as
        /// Error.
        /// </summary>
        public static bool QuarantineFile(FoundIssuesFileStatusData data)
        {
            string path = data.FileDetails.Name;
            if(!FileOperation.SilentDelete(path))
            {
                Util.LoggerSavapi.Write($"File \"{path}\" is locked and cannot be deleted. Removal scheduled on next system reboot.");
                DeleteOnReboot.Delete(path);
                return false;
            }

            return true;
        }

        /// <summary>
        /// First removes every quarantine item whose original path equals the finding's path. It
        /// then tries deleting the file and reports success only when the file is gone.
        /// </summary>
        public static bool DeleteFile(FoundIssuesFileStatusData data)
        {

            if(Quarantine?.Items != null)
            {
                // ToList takes a copy first, so Quarantine.Delete does not change the sequence
                // being looped over.
                foreach(var u in Quarantine.Items.ToList().Where(item => item.OriginalPath.Equals(data.FileDetails.Name)))
                {
                    Util.LoggerSavapi.Write($"File \"{data.FileDetails.Name}\" deletet from quarantine.");
                    Quarantine.Delete(u);
                }
            }

            string path = data.FileDetails.Name;

            // Up to 20 delete attempts with a 100 ms pause between failures: 19 pauses, about 1.9
            // s at most. A success ends the loop at once.
            int numberOfTries = 20;
            while(!FileOperation.SilentDelete(path) && --numberOfTries > 0)
            {
                Thread.Sleep(100);
            }

            // Redirection is turned off before the existence check, so the check looks at the same
            // path that was deleted rather than a redirected one.
            Wow64Interop.DisableWow64FSRedirection(ref Wow64Value);
            if(File.Exists(path))
            {
                Util.LoggerSavapi.Write($"File \"{path}\" is locked and cannot be deleted. Removal scheduled on next system reboot.");
                DeleteOnReboot.Delete(path);
                return false;
            }

            Util.LoggerSavapi.Write($"Deleted file: {path}");
            return true;
        }

        /// <summary>
        /// Stores the expired flag globally and clears it again only when a new key was downloaded
        /// and installed.
        /// </summary>
        public static void LicenseErrorExpired(bool expired)
        {
            Global.LicenseExpired = expired;
            Logger.Write("Updater ErrorExpired: " + expired.ToString());

            if(DownloadAndInstallNewLicense(false))
            {
                Global.LicenseExpired = false;
            }
        }

        /// <summary>
        /// Asks the backoffice by POST whether a new licence exists and, if the answer is exactly
        /// "1", downloads the key file. It then backs up the installed key and moves the new one
        /// into the SDK folder. The result is true only when that last move succeeds.
        /// </summary>
        public static bool DownloadAndInstallNewLicense(bool secondTime)
        {
            bool installed;
            string mac = Helper.ComputerId;
            string key = string.Empty;
            // The registered key is sent only when it has non-blank text; otherwise an empty key
            // goes in the form.
            if(Helper.RegisteredKey != null && !string.IsNullOrWhiteSpace(Helper.RegisteredKey.ToString()))
            {
                key = Helper.RegisteredKey.ToString();
            }


            System.Net.WebRequest req = System.Net.WebRequest.Create(LabelSetup.BackofficeLink);
            string filedata = string.Format("avr=1&newlicense=1&labelid={0}&mac={1}&key={2}&mark={3}&appver={4}", 10006, mac, key, LabelSetup.GetCustom1Key(), Helper.VersionString);
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(filedata);

            req.Method = "POST";
            // Five-second timeout for the request.
            req.Timeout = 5000;
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = postData.Length;

            try
            {
                Stream stream = req.GetRequestStream();
                stream.Write(postData, 0, postData.Length);

                using(System.Net.WebResponse istream = req.GetResponse())
                {
                    using(stream = istream.GetResponseStream())
                    {
                        using(StreamReader reader = new StreamReader(stream))
                        {
                            // Any reply other than exactly "1" ends with false and downloads
                            // nothing.
                            if(reader.ReadToEnd() != "1")
                            {
                                return false;
                            }

                            // The download goes to the quarantine folder; a leftover file there is
                            // removed first, and failure to remove it returns false.
                            string dlLocation = Path.Combine(QuarantineFolder, "HBEDV.KEY");
                            if(File.Exists(dlLocation))
                            {
                                try
                                {
                                    File.Delete(dlLocation);
                                }
                                catch(Exception)
                                {
                                    return false;
                                }
                            }

                            System.Net.WebClient myWebClient = new System.Net.WebClient();

                            myWebClient.DownloadFile(LabelSetup.LicenseLink, dlLocation);

                            if(!File.Exists(dlLocation))
                            {
                                return false;
                            }

                            // The backup is tried twice, and without a backup the new key is not
                            // installed.
                            bool backup = BackupOldKey();
                            if(!backup)
                            {
                                backup = BackupOldKey();
                            }

                            if(!backup)
                            {
                                return false;
                            }

                            installed = WriteNewKey(dlLocation);
                        }
                    }
                }
            }
            catch(Exception)
            {
                // Any exception in the exchange triggers one nested attempt with secondTime true,
                // which will not retry again.
                if(!secondTime)
                {
                    DownloadAndInstallNewLicense(true);
                }

                return false;
            }

            return installed;
        }

        /// <summary>
        /// Succeeds at once when a backup already exists in the user's application data folder, so
        /// an existing backup is never overwritten. Otherwise it copies the SDK key there and
        /// checks that the copy exists.
        /// </summary>
        private static bool BackupOldKey()
        {
            if(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HBEDV.KEY")))
            {
                return true;
            }

            try
            {
                File.Copy(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HBEDV.KEY"));
                if(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HBEDV.KEY")))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the SDK folder's key with the downloaded file by delete then move; either step
        /// failing returns false, and the downloaded file stays where it was.
        /// </summary>
        private static bool WriteNewKey(string dlLocation)
        {

            if(File.Exists(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY")))
            {
                try
                {
                    File.Delete(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"));
                }
                catch
                {
                    return false;
                }
            }

            try
            {
                File.Move(dlLocation, Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts the backed-up key back into the SDK folder. Failure to delete the current key stops
        /// the restore, and a failed copy is ignored.
        /// </summary>
        public void RestoreOldKey()
        {
            if(File.Exists(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY")))
            {
                try
                {
                    File.Delete(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"));
                }
                catch
                {
                    return;
                }
            }

            try
            {
                File.Copy(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HBEDV.KEY"), Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts the given program with the "runas" verb and no visible window. Errors are only
        /// logged.
        /// </summary>
        public static void InstallDriver(string filePath, string args)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo
                {
                    Verb = "runas",
                    Arguments = args,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    FileName = filePath
                });
                if(process == null) return;
                // Waits at most 9999 ms and does not check the exit code.
                process.WaitForExit(9999);
            }
            catch(Exception ex)
            {
                Util.LoggerSavapi.Write("SavapiScanner.InstallDriver():", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens debugAv.log once, in the documents folder or in the temp folder when customAction
        /// is true. Calls while it is open, and any failure, have no effect.
        /// </summary>
        public static void OpenLogger(bool customAction = false)
        {
            try
            {
                var logFileLocation = Path.Combine(!customAction ? Helper.DocumentsFolder : Path.GetTempPath(), "debugAv.log");
                if(!LoggerSavapi.IsOpen)
                {
                    LoggerSavapi.Open(logFileLocation);
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// True when at least one process has this name. GetProcessesByName expects the name
        /// without ".exe", and a failure to enumerate returns false.
        /// </summary>
        public static bool IfRunningAtAll(string process)
        {
            Process[] p = null;
            try
            {
                p = Process.GetProcessesByName(process);
            }
            catch(Exception ex)
            {
                Util.Logger.Write($"IfRunningAtAll", ex.StackTrace);
                return false;
            }

            if(p.Length == 0) return false;

            return true;
        }

        #endregion Public Methods and Operators


        #region Test Functions

        /// <summary>
        /// Plain holder for a file's path, status, malware name and type next to its library status
        /// data.
        /// </summary>
        public struct FileStatus
        {
            [Description("Gets or sets the file details in this status.")]
            public string Path { get; set; }

            [Description("Gets or sets the Status details in this status.")]
            public string Status { get; set; }

            [Description("Gets or sets the malware type of this status.")]
            public string MalwareType { get; set; }

            [Description("Gets or sets the malware name in this status.")]
            public string Malware { get; set; }

            [Description("Gets or sets the savapi file status.")]
            public FileStatusData FileStatusData { get; set; }
        }

        /// <summary>
        /// Incremented by StartOa so each test finding gets distinct names, for example "TEST1" and
        /// "VIRUS1" on the first call.
        /// </summary>
        int _count = 0;

        /// <summary>
        /// Raises ApThreatFound with a made-up finding, without scanning anything.
        /// </summary>
        public void StartOa()
        {
            _count++;
            var filePath = "D:\\VIRUS\\pe_lab_bds.exe";
            FoundIssuesFileStatusData foundIssue = CreateFileStatusDataSer(ScanStatus.ScanFileInfected, filePath, "TEST" + _count.ToString(), "VIRUS" + _count.ToString(), "OVO JE SAMO TEST");
            foundIssue.ScannedSoFar = 1;

            ApThreatFound?.Invoke(foundIssue);
        }

        /// <summary>
        /// Copies avgio.dll from the driver folder's OS-bitness and Windows-version subfolder into
        /// the program folder. It returns quietly at the first missing folder and logs only a
        /// missing source file.
        /// </summary>
        public static void CopyAvgio(bool checkVersion = false)
        {
            string avgioFile = "avgio.dll";
            string driverFolder = DriverFolder;

            if(!Directory.Exists(driverFolder)) return;
            string setupDir = Path.Combine(driverFolder, SysInfo.Is64BitOS ? "win64" : "win32");
            if(!Directory.Exists(setupDir)) return;

            string winver;
            // Windows 8 and later use the win8 folder; everything else uses win7.
            if(SysInfo.IsWin10 || SysInfo.IsEightAndAbove)
            {
                winver = Path.Combine(setupDir, "win8");
            }
            else
            {
                winver = Path.Combine(setupDir, "win7");
            }

            if(!Directory.Exists(winver)) return;

            string workingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if(!Directory.Exists(workingDir)) return;


            var sourceFilePath = Path.Combine(winver, avgioFile);
            var destFilePath = Path.Combine(workingDir, avgioFile);

            if(!File.Exists(sourceFilePath))
            {
                Logger.Write($"CopyAvgio: file is missing");
                return;
            }

            // Starts true, so when versions cannot be read or the destination is absent, a
            // version-checked copy still happens.
            bool sourceIsNewer = true;
            try
            {
                if(File.Exists(sourceFilePath) && File.Exists(destFilePath))
                {
                    var sourceVersion = FileVersionInfo.GetVersionInfo(sourceFilePath);
                    var destVersion = FileVersionInfo.GetVersionInfo(destFilePath);

                    sourceIsNewer = CompareVersions(sourceVersion.FileVersion, destVersion.FileVersion);
                }
            }
            catch(Exception ex)
            {
                Logger.Write($"CopyAvgio: {ex.StackTrace}");
            }
            // Without checkVersion the file is always overwritten; with it, only a strictly newer
            // source is copied.
            if(!checkVersion)
            {
                File.Copy(sourceFilePath, destFilePath, true);
            }
            else
            {
                if(sourceIsNewer)
                {
                    File.Copy(sourceFilePath, destFilePath, true);
                }
            }
        }

        public static bool CompareVersions(string strA, string strB)
        {
            Logger.Write($"File Version downloaded: {strA} local: {strB}");
            Version sourceV = new Version(strA.Replace(",", "."));
            Version destV = new Version(strB.Replace(",", "."));

            if(sourceV.CompareTo(destV) > 0)
            {
                Logger.Write("File Version downloaded is newer than local file version");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects the device-driver services whose display name contains any of the three given
        /// names.
        /// </summary>
        public static HashSet<ServiceController> EnumAllDriverServices()
        {
            HashSet<ServiceController> driversServices = new HashSet<ServiceController>();

            foreach(ServiceController service in ServiceController.GetDevices())
            {
                if(service.DisplayName.Contains("avkmg") ||
                   service.DisplayName.Contains("avipbb") ||
                   service.DisplayName.Contains("avgntfl"))
                {
                    driversServices.Add(service);
                }
            }

            return driversServices;
        }

        /// <summary>
        /// Turns kernel-style driver paths into Windows paths by the first matching prefix.
        /// "\SystemRoot\system32\drivers\a.sys" becomes "C:\Windows\system32\drivers\a.sys", and
        /// "\??\C:\a.sys" becomes "C:\a.sys". Paths with no listed prefix are returned unchanged.
        /// </summary>
        private static string FixPath(string oldPath)
        {
            string path = oldPath;

            if(oldPath.StartsWith("\\SystemRoot\\"))
            {
                path = oldPath.Replace("\\SystemRoot\\", @"C:\Windows\");
            }
            else if(oldPath.StartsWith("system32\\"))
            {
                path = oldPath.Replace("system32\\", @"C:\Windows\System32\");
            }
            else if(oldPath.StartsWith("System32\\"))
            {
                path = oldPath.Replace("System32\\", @"C:\Windows\System32\");
            }
            else if(oldPath.StartsWith("\\??\\"))
            {
                path = oldPath.Replace("\\??\\", "");
            }

            return path;
        }

        #endregion Test Functions
    }
}
