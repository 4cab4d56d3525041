using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Runtime.ExceptionServices;
using SavapiNET.Reporter;
using System.Linq;
using System.Runtime.InteropServices;

namespace SavapiNET
{
    /// <summary>
    /// SAVAPI.NET is based on ESET Scanner Api Version 3.
    /// </summary>
    /// <remarks>
    /// Using the <see cref="Savapi"/> class you can control the initialization and uninitialization of savapi.
    /// It allows to register for LogMessages. For scanning file and memory, create a Scanner with the <see cref="CreateScanner"/> method. 
    /// For further information refer to <a href="http://www.eset.com/int/products/cybersecurity/scanner-api#requirements">ESET online documentation</a>.
    /// </remarks>
    public static class Savapi
    {
        /// <summary>
        /// Backing delegate for OnLoggerMessage. While it is null no handler is attached, and the
        /// next add registers the native log callback again.
        /// </summary>
        private static EventHandler<LoggerEventArgs> onLoggerMessage;

        /// <summary>
        /// Kept in a static field so the delegate given to the native logger stays reachable and is
        /// not collected while native code may still call it.
        /// </summary>
        private static LogCallback logCallback;
        private static bool oaInitialized;
        private static bool apcInitialized;
        private static SavapiGlobalInitProperties globalInitProperties;

        /// <summary>
        /// Both on-access delegates are held in static fields for as long as native code may call
        /// them. A delegate collected by the garbage collector would leave the native side with a
        /// dangling function pointer.
        /// </summary>
        private static OnAccessInstanceCallback oaInitCallback;
        private static OnAccessInstanceCallback oaUninitCallback;
        private static LoggingLevel logLevel = LoggingLevel.Error;
        /// <summary>
        /// Directory of the savapi binaries; modify it ONLY if really need
        /// </summary>
        private static string _savapiSdkBinPath = $"{Setup.Helper.DocumentsFolder}\\MotifLib";
        /// <summary>
        /// Stays IntPtr.Zero when the library is loaded from the application directory.
        /// Uninitialize frees it only when it is non-zero.
        /// </summary>
        private static IntPtr savapiModuleHandle = IntPtr.Zero;
        /// <summary>
        /// Access the global OnAccess class.
        /// </summary>
        public static OnAccess onAccess;
        /// <summary>
        /// Access the global FalsePositiveControl class which gives the option to exclude files and folders.
        /// </summary>
        public static FalsePositiveControl falsePositiveControl;

        /// <summary>
        /// Collection of OnAccess instances.
        /// </summary>
        private static List<OnAccessPtrScanners> onAccessPtrScanners;
        /// <summary>
        /// Mutex for OnAccess instances syncronization.
        /// </summary>
        private static Mutex onAccessPtrScannersMutex;

        internal static SavapiGlobalOptions globalOptions = new SavapiGlobalOptions();

        private static object lockOnAccess = new object();

        public delegate void ReportApStateChangedDelegate(bool isEnabled);

        /// <summary>
        /// Raised when an engine reload starts and when it is done.
        /// </summary>
        public static EventHandler<ReloadEngineEventArgs> EngineReloaded;

        /// <summary>
        /// Callback executed upon creation of every OnAccess scanner instance.
        /// </summary>
        public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerInitCallback;

        /// <summary>
        /// Callback executed upon destruction of every OnAccess scanner instance.
        /// </summary>
        public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerUninitCallback;

        public static event ReportApStateChangedDelegate ApStateChanged;

        public static EngineReloadHandling EngineReloadHandling { get; private set; }
        /// <summary>
        /// You can enable the callback for logger messages. 
        /// The callback is enabled when the first event handler is registered and is disabled when the last event handler is removed.
        /// </summary>
        /// <remarks>To get proper output in the debug window of Visual Studio you have to enable mixed mode degugging on the properties of your test project.</remarks>
        public static event EventHandler<LoggerEventArgs> OnLoggerMessage
        {
            add { AddLoggerEventHandler(value); }
            remove { RemoveLoggerEventHandler(value); }
        }

        /// <summary>
        /// Get or set the logging level.
        /// </summary>
        /// <remarks>
        /// Logging is enabled if you set the Loglevel to anything but <see cref="LoggingLevel.None"/>. 
        /// The logging level is <see cref="LoggingLevel.Error"/> by default.
        /// </remarks>
        public static LoggingLevel LogLevel
        {
            get
            {
                return logLevel;
            }
            set
            {
                // Setting the same level again makes no native call.
                if (logLevel == value) return;
                logLevel = value;
                // Passes logCallback as it stands. Before any handler is added it is still null,
                // so changing the level alone registers no managed callback.
                RegisterLoggerCallback();
            }
        }

        /// <summary>
        /// Determines whether the savapi functionality has been initialized using the Initialize method.
        /// </summary>
        /// <returns></returns>
        public static bool IsInitialized
        {
            // Set only as the final step of Initialize, so a failure partway through leaves this
            // false. Uninitialize clears it.
            get { return globalInitProperties != null; }
        }

        /// <summary>
        /// Determines whether the on-access functionality has been initialized using the Initialize method.
        /// </summary>
        /// <returns></returns>
        public static bool IsOnAccessInitialized
        {
            get { return oaInitialized; }
        }

        /// <summary>
        /// Determines whether the ADVANCED PROTECTION functionality has been initialized using the Initialize method.
        /// </summary>
        /// <returns></returns>
        public static bool IsApcInitialized
        {
            get { return apcInitialized; }
        }

        /// <summary>
        /// Returns the properties, which are used during Savapi initialization.
        /// </summary>
        /// <remarks>
        /// Properties can be null if the Savapi is not initialized.
        /// </remarks>
        public static SavapiGlobalInitProperties GlobalInitProperties
        {
            get { return globalInitProperties; }
        }

        /// <summary>
        /// path for Savapi binaries.
        /// Can be set or get using directives like: Savapi.SavapiSdkBinPath = XXX.
        /// </summary>
        public static string SavapiSdkBinPath
        {
            get
            {
                return _savapiSdkBinPath;
            }
            set
            {
                _savapiSdkBinPath = value;
            }
        }

        /// <summary>
        /// Gets Savapi modules version.
        /// </summary>
        /// <remarks>
        /// Refresing outdated version properties can remove false positive flag from the file.
        /// If MotifLib and VDB is in different folder Savapi module version will be equal to MotifLib version.
        /// </remarks>
        /// <value>
        /// The version of motifLib or other Savapi modules.
        /// </value>
        public static Version Version
        {
            get
            {
                SAVAPI_version version = new SAVAPI_version();
                // Throws SavapiException on any failure except Busy. On Busy, CheckResult does not
                // throw and the zero-filled struct yields version 0.0.0.0.
                CheckResult(NativeMethods.SAVAPI_get_version(ref version));
                return new Version((int)version.major, (int)version.minor, (int)version.build_major, (int)version.build_minor);
            }
        }
        /// <summary>
        /// Gets versions string(s).
        /// </summary>
        /// <remarks>
        /// The VDF version is printed only if the VDB directory was set in <see cref="Initialize(SavapiGlobalInitProperties,ProtectionCloud,OnAccessScan,EngineReloadHandling)"/>.
        /// </remarks>
        /// <value>
        /// The version(s) of Engine or VDF.
        /// </value>
        public static string EngineVersion
        {
            get
            {
                SAVAPI_version engineVersion = new SAVAPI_version();
                SAVAPI_version enginePackVersion = new SAVAPI_version();
                SAVAPI_version vdfVersion = new SAVAPI_version();
                CheckResult(NativeMethods.SAVAPI_engine_versions_get(ref engineVersion, ref enginePackVersion, ref vdfVersion));

                Version engine = new Version((int)engineVersion.major, (int)engineVersion.minor, (int)engineVersion.build_major, (int)engineVersion.build_minor);
                Version enginePack = new Version((int)enginePackVersion.major, (int)enginePackVersion.minor, (int)enginePackVersion.build_major, (int)enginePackVersion.build_minor);
                Version vdf = new Version((int)vdfVersion.major, (int)vdfVersion.minor, (int)vdfVersion.build_major, (int)vdfVersion.build_minor);

                return $"Engine version: {engine}{Environment.NewLine}Engine pack: {enginePack}{Environment.NewLine}VDF version: {vdf}";
            }
        }

        /// <summary>
        /// Gets the VDF versions.
        /// </summary>
        /// <value>
        /// The version of VDF.
        /// </value>
        public static Version VdfVersion
        {
            get
            {
                // Every failure is swallowed here, including a SavapiException from CheckResult,
                // so this getter never throws.
                try
                {
                    SAVAPI_version engineVersion = new SAVAPI_version();
                    SAVAPI_version enginePackVersion = new SAVAPI_version();
                    SAVAPI_version vdfVersion = new SAVAPI_version();
                    CheckResult(NativeMethods.SAVAPI_engine_versions_get(ref engineVersion, ref enginePackVersion, ref vdfVersion));
                    return new Version((int)vdfVersion.major, (int)vdfVersion.minor, (int)vdfVersion.build_major, (int)vdfVersion.build_minor);
                }
                catch(Exception)
                {

                }

                // Fixed version returned when the native query fails.
                return new Version(8, 20, 21, 22);
            }
        }
        /// <summary>
        /// Initiates engine reload. The operation is synchronous. In case of failure, exception SavapiException is thrown.
        /// </summary>
        public static void RestartEngine()
        {
            // Notify the GUI that an reload is about to start
            EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.ReloadStarted));

            // Whether the reload succeeds or fails, SignalReloadDone is raised before returning or
            // throwing, so listeners are never left in the started state.
            var status = NativeMethods.SAVAPI_reload_engine();
            if (status != Status.Success)
            {
                EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.SignalReloadDone));
                throw new SavapiException(status);
            }

            EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.SignalReloadDone));
        }

        /// <summary>
        /// Initialize Savapi in default mode: without on-access functionality / ADVANCED PROTECTION.
        /// </summary>
        /// <param name="productId">ProductId as defined by ESET is required for initialisation.</param>
        /// <param name="protectionCloud">Enable or disable ADVANCED PROTECTION cloud funtionality.</param>
        /// <param name="onAccessScan">Enable or disable on-access functionality.</param>
        /// <param name="engineReloadHandling">Decide which of <see cref="EngineReloadHandling.Automatic"/> or <see cref="EngineReloadHandling.Manual"/> handling will be used during engine updates.</param>
        /// <remarks>
        /// Can throw SavapiException on incorrect product id.
        /// </remarks>
        /// <example>It is recommended to use named parameters. For example to disable ADVANCED PROTECTION.
        /// <code>
        /// Savapi.Initialize(productId, protectionCloud:ProtectionCloud.Disabled);
        /// </code>
        /// </example>
        public static void Initialize(uint productId, ProtectionCloud protectionCloud = ProtectionCloud.Enabled, OnAccessScan onAccessScan = OnAccessScan.Disabled, EngineReloadHandling engineReloadHandling = SavapiNET.EngineReloadHandling.Automatic)
        {
            // Opened here only. The overload that takes properties does not open the logger.
            LoggingHelper.OpenLogger();
            var initProps = new SavapiGlobalInitProperties()
            {
                ProductId = productId
            };
            Initialize(initProps, protectionCloud: protectionCloud, onAccessScan: onAccessScan, engineReloadHandling: engineReloadHandling);
        }

        /// <summary>
        /// Initialize Savapi with custom globalInitProps. Also possible to enable or disable OA or ADVANCED PROTECTION.
        /// </summary>
        /// <param name="globalInitProps">Use modify global init properties.</param>
        /// <param name="protectionCloud"><see cref="ProtectionCloud"/> contains possible values for <see cref="Savapi.InitializeAdvancedProtection"/>.</param>
        /// <param name="engineReloadHandling"><see cref="EngineReloadHandling"/>.</param>
        public static void Initialize(SavapiGlobalInitProperties globalInitProps, ProtectionCloud protectionCloud, OnAccessScan onAccessScan, EngineReloadHandling engineReloadHandling)
        {
            // These objects and the scanner list are replaced on every call, so calling Initialize
            // again discards the existing on-access registrations.
            onAccess = new OnAccess();
            falsePositiveControl = new FalsePositiveControl();
            onAccessPtrScanners = new List<OnAccessPtrScanners>();
            EngineReloadHandling = engineReloadHandling;
            var init = new GlobalInitProperties()
            {
                ProgramType = globalInitProps.ProductId,
                ApiMajorVersion = globalInitProps.ApiMajorVersion,
                ApiMinorVersion = globalInitProps.ApiMinorVersion,
                EngineDirectoryPath = globalInitProps.EngineDirectoryPath,
                VdfDirectoryPath = globalInitProps.VdfsDirectoryPath,
                KeyFileName = globalInitProps.KeyFileName
            };
            // scmPendingTime 0 and 16 worker threads are passed unchanged to SAVAPI_OA_initialize.
            var oaInitData = new OnAccessInitData()
            {
                scmPendingTime = 0,
                threadsNumber = 16
            };
            // If the binaries are not in the application directory, load savapi.dll from the configured path
            if (_savapiSdkBinPath != AppDomain.CurrentDomain.BaseDirectory)
            {
                var pathToSavapiDll = Path.Combine(_savapiSdkBinPath, "savapi.dll");
                // The library must be loaded from this path before the first NativeMethods call.
                // If it is not, the default DLL search is left to resolve savapi.dll.
                savapiModuleHandle = NativeMethods.LoadLibrary(pathToSavapiDll);
                if (savapiModuleHandle == IntPtr.Zero)
                {
                    throw new FileNotFoundException("The SAVAPI binary could not be loaded", pathToSavapiDll);
                }
            }
            // init C++ extern APC data struct
            var advancedProtectionInitData = new ApcInitData()
            {
                ScanMode = ApcScanMode.CheckOnly,
                LibraryPath = _savapiSdkBinPath,
                CertificatePath = _savapiSdkBinPath,
                BlackoutRetries = 1,
                BlackoutTimeout = 1
            };
            // Initialize SAVAPI stuff
            CheckResult(NativeMethods.SAVAPI_initialize(ref init));

            // When initializing the Savapi create mutex
            Scanner.CreateSyncStructures();

            if (protectionCloud == ProtectionCloud.Enabled)
            {
                CheckResult(NativeMethods.SAVAPI_APC_initialize(ref advancedProtectionInitData));
                apcInitialized = true;
            }
            if (onAccessScan == OnAccessScan.Enabled)
            {
                // Uses CheckResultEx, so here Busy counts as a failure. A Busy result leaves
                // oaInitialized false.
                CheckResultEx(NativeMethods.SAVAPI_OA_initialize(ref oaInitData));
                oaInitialized = true;
            }
            // Assigned last, so IsInitialized becomes true only after every requested subsystem
            // has started.
            globalInitProperties = globalInitProps;
        }

        /// <summary>
        /// Initiate creating On-Access scanner instances. When Savapi requires a new instance, it causes a call to this callback, which in turn raises callback #OnAccessScannerInitCallback.
        /// This is a synchronous Savapi function call, which does not return until completion of the callback.
        /// Windows: set thread folding flag to zero before using this call (see SAVAPI_OA_initialize).
        /// </summary>
        /// <param name="savapi_fd">This is a descriptor that Savapi will use to handle scan instructions.</param>
        /// <returns></returns>
        private static int OnAccessInitCallback(IntPtr savapi_fd)
        {
            // Subscribers are expected to set args.scanner. Whatever value it holds afterwards,
            // null included, is stored against this descriptor.
            var args = new OnAccessInstanceEventArgs(ref savapi_fd);
            OnAccessScannerInitCallback.SafeInvoke(null, args);

            // Native code may call into this concurrently, so changes to the list are serialized.
            onAccessPtrScannersMutex.WaitOne();
            onAccessPtrScanners.Add(new OnAccessPtrScanners { savapi_fd = savapi_fd, scanner = args.scanner });
            onAccessPtrScannersMutex.ReleaseMutex();
            return 0;
        }

        /// <summary>
        /// Initiate destroying On-Access scanner instances. When Savapi requires to destroy an instance, it causes a call to this callback, which in turn raises callback #OnAccessScannerUninitCallback.
        /// This is a synchronous Savapi function call, which does not return until completion of the callback.
        /// </summary>
        /// <param name="savapi_fd">This is a descriptor that Savapi will use to handle scan instructions.</param>
        /// <returns></returns>
        private static int OnAccessUninitCallback(IntPtr savapi_fd)
        {
            onAccessPtrScannersMutex.WaitOne();
            // Find returns null when the descriptor was never registered. The record is removed,
            // so a descriptor value the engine uses again finds only its new scanner.
            var uninitScanner = onAccessPtrScanners.Find(val => val.savapi_fd == savapi_fd);
            onAccessPtrScanners.Remove(uninitScanner);
            onAccessPtrScannersMutex.ReleaseMutex();
            if (uninitScanner == null) return 0;
            // Disposes the scanner after the uninit subscribers have run, so they still see a live
            // instance. The init subscribers may have set none.
            var args = new OnAccessInstanceEventArgs(ref uninitScanner.scanner);
            OnAccessScannerUninitCallback.SafeInvoke(null, args);
            uninitScanner.scanner?.Dispose();
            return 0;
        }

        /// <summary>
        /// Allocate OA instances. This call allocates on-access scanners.
        /// </summary>
        /// <returns><see cref="IsOaScannerCreated"/></returns>
        public static bool OnAccessCreateScanners()
        {
            // The delegates are stored in static fields before the native call so they outlive it.
            oaInitCallback = OnAccessInitCallback;
            oaUninitCallback = OnAccessUninitCallback;
            // One Mutex serves every call until Uninitialize disposes it, so the callbacks of all
            // instances are serialized by the same one.
            onAccessPtrScannersMutex = onAccessPtrScannersMutex ?? new Mutex();

            var res = NativeMethods.SAVAPI_OA_create_instances(oaInitCallback, oaUninitCallback);
            // The result is recorded before CheckResult, because CheckResult exceptions are logged
            // and swallowed here. The return value is the only signal of failure.
            IsOaScannerCreated = res == Status.Success;
            try
            {
                CheckResult(res);
            }
            catch (Exception e)
            { LoggingHelper.TraceMessage($"CheckResult? {e.Message}"); }
            return IsOaScannerCreated;
        }

        /// <summary>
        /// Starts an On-Access scan.
        /// This is a synchronous Savapi function call, which does not return until completion of the scan.
        /// </summary>
        /// <returns>IsOaAccessEnabled</returns>
        public static bool OnAccessStartScan()
        {
            Status res;

            lock (lockOnAccess)
            {
                LoggingHelper.TraceMessage($"OnAccessStartScan IsOaAccessEnabled = {IsOaAccessEnabled}");
                res = NativeMethods.SAVAPI_OA_start_scan();
                // Set to true only when the native start succeeded. The state change is raised
                // through ApStateChanged.
                if (res == Status.Success) IsOaAccessEnabled = true;
                LoggingHelper.TraceMessage($"IsOaAccessEnabled? {IsOaAccessEnabled}");
                try
                {
                    CheckResult(res);
                }
                catch (Exception e)
                { LoggingHelper.TraceMessage($"CheckResult? {e.Message}"); }
                return IsOaAccessEnabled;
            }
        }

        public static bool IsOaAccessEnabled {
            get => _isOaAccessEnabled;
            set
            {
                // ApStateChanged is raised only when the value changes, so repeated start or stop
                // calls do not raise it again.
                if (value != _isOaAccessEnabled)
                {
                    _isOaAccessEnabled = value;
                    ApStateChanged?.Invoke(value);
                }
            }
        }
        private static bool _isOaAccessEnabled = false;
        public static bool IsOaScannerCreated { get; set; } = false;
        /// <summary>
        /// Stops an on-access scan.
        /// This is a synchronous Savapi call, which does not return until completion of the scan.
        /// </summary>
        public static bool OnAccessStopScan()
        {
            Status res;

            lock (lockOnAccess)
            {
                LoggingHelper.TraceMessage($"OnAccessStopScan IsOaAccessEnabled = {IsOaAccessEnabled}");
                res = NativeMethods.SAVAPI_OA_stop_scan();
                // Set to false even when the native stop fails.
                IsOaAccessEnabled = false;
                try
                {
                    CheckResult(res);
                }
                catch (Exception e)
                { LoggingHelper.TraceMessage($"CheckResult? {e.Message}"); }

                return IsOaAccessEnabled;
            }
        }

        /// <summary>
        /// Reloads the engine. With better control. In case of failure, exception SavapiException is thrown.
        /// </summary>
        public static void ReloadEngine()
        {
            // Notify the GUI that a reload is about to start
            EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.ReloadStarted));

            var status = Status.Success;
            // Create a helper class to deal with our temp instance
            using (var helper = new EngineReloadHelper(globalInitProperties.EngineDirectoryPath))
            {
                helper.MoveEngineFiles();
                // Clone is shallow, but every field is a string or a uint, so changing the paths
                // does not touch globalInitProperties.
                var props = globalInitProperties.Clone();
                props.EngineDirectoryPath = helper.MovedDirectory;
                props.VdfsDirectoryPath = helper.MovedDirectory;
                status = ReloadEngine(props);
            }

            // And acquire/release the mutex
            Scanner.globalMutex.WaitOne();
            try
            {
                if (status != Status.Success)
                {
                    // On failure the scanners are released, SignalReloadDone is raised and the failure
                    // is thrown, as in RestartEngine.
                    Scanner.EngineReload.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.ReleaseScannerForEngineReload));
                    EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.SignalReloadDone));
                    throw new SavapiException(status);
                }

                // if reload succeeded, notify the scanners to reinitialize, and the GUI to unlock
                Scanner.EngineReload.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.ReinitializeScanner));
                EngineReloaded.SafeInvoke(null, new ReloadEngineEventArgs(ReloadEvent.SignalReloadDone));
            }
            finally
            {
                Scanner.globalMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reloads the engine with the provided parameters.
        /// This method should only be called when doing your own locking or extensive engine initialization.
        /// Refer to <see cref="ReloadEngine()"/> for a default implementation.
        /// </summary>
        /// <param name="globalInitProps">New init properties.</param>
        /// <returns></returns>
        public static Status ReloadEngine(SavapiGlobalInitProperties globalInitProps)
        {
            var initData = new GlobalInitProperties()
            {
                ProgramType = globalInitProps.ProductId,
                ApiMajorVersion = 0,
                ApiMinorVersion = 0,
                EngineDirectoryPath = globalInitProps.EngineDirectoryPath,
                VdfDirectoryPath = globalInitProps.VdfsDirectoryPath,
                KeyFileName = globalInitProps.KeyFileName
            };

            return NativeMethods.SAVAPI_reload_engine_ex(ref initData);
        }

        /// <summary>
        /// Uninitializes the Savapi.
        /// The <see cref="Savapi.GlobalInitProperties"/> are discarded.
        /// </summary>
        /// <remarks>
        /// Disposes ANY remaning Scanner instances if the SavEngine is not used by any other caller.
        /// </remarks>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        public static void Uninitialize()
        {
            try
            {
                // Each subsystem is torn down in its own try block, so a failure in one is logged
                // and the rest still run. The order is the reverse of Initialize.
                if (oaInitialized)
                {
                    CheckResult(NativeMethods.SAVAPI_OA_uninitialize());
                    // Disposes the mutex of OnAccessCreateScanners; the next call makes a new one.
                    onAccessPtrScannersMutex.Dispose();
                    onAccessPtrScannersMutex = null;
                }
            }
            catch (Exception e)
            { LoggingHelper.TraceMessage($"Uninitialize OA{e.Message}"); }
            try
            {
                if (apcInitialized)
                {
                    CheckResult(NativeMethods.SAVAPI_APC_uninitialize());
                }
            }
            catch (Exception e)
            { LoggingHelper.TraceMessage($"Uninitialize APC{e.Message}"); }

            try
            {
                CheckResult(NativeMethods.SAVAPI_uninitialize());
            }
            catch (Exception e)
            { LoggingHelper.TraceMessage($"Uninitialize S{e.Message}"); }

            if (savapiModuleHandle != IntPtr.Zero)
            {
                // Freed after SAVAPI_uninitialize so the native code is unloaded last.
                NativeMethods.FreeLibrary(savapiModuleHandle);
                savapiModuleHandle = IntPtr.Zero;
            }
            Scanner.DisposeSyncStructures();
            oaInitialized = false;
            apcInitialized = false;
            // The native uninitialize has stopped on-access scanning.
            IsOaAccessEnabled = false;
            globalInitProperties = null;
        }

        /// <summary>
        /// Creates a synchronous Savapi Scanner instance.
        /// </summary>
        /// <returns>Returns <see cref="Scanner"/> if Savapi is initialized otherwise null.</returns>
        public static Scanner CreateScanner()
        {
            // Always returns a new instance. This method itself never returns null.
            return new Scanner();
        }

        /// <summary>
        /// Creates a Savapi Scanner instance for On-Access scanning. Uses file descriptor <paramref name="savapi_fd"/>.
        /// </summary>
        /// <returns>Returns Scanner if Savapi is initialized otherwise null.</returns>
        private static Scanner CreateScanner(IntPtr savapi_fd)
        {
            return new Scanner(ref savapi_fd);
        }

        /// <summary>
        /// Registers a logger callback function according to the logLevel.
        /// </summary>
        private static void RegisterLoggerCallback()
        {
            // The logging level is sent together with the callback in a single registration, so
            // the native side holds both.
            CheckResult(NativeMethods.SAVAPI_set_log_callback(logCallback, LogLevel, 0));
        }

        private static void LoggerCallback(LoggingLevel loggingLevel, string loggingMessage, IntPtr userData)
        {
            onLoggerMessage.SafeInvoke(null, new LoggerEventArgs(loggingLevel, loggingMessage));
        }

        private static void RemoveLoggerEventHandler(EventHandler<LoggerEventArgs> value)
        {
            // Removing a handler when none are attached does nothing. Removing the last handler
            // does not unregister the native callback.
            if (onLoggerMessage != null)
            {
                onLoggerMessage -= value;
            }
        }

        private static void AddLoggerEventHandler(EventHandler<LoggerEventArgs> value)
        {
            // The native callback is registered only when the first handler is added.
            if (onLoggerMessage == null)
            {
                logCallback = LoggerCallback;
                RegisterLoggerCallback();
            }
            onLoggerMessage += value;
        }

        internal static void CheckResult(Status status)
        {
            // Busy is only logged, not thrown
            if (status != Status.Success)
            {
                LoggingHelper.TraceMessage($"Master throw CheckResult: {status.ToString()}");
                // Busy is logged and then treated as success. Callers must not assume the native
                // call took effect.
                if (status != Status.Busy)
                {
                    throw new SavapiException(status);
                }
            }
        }
        internal static void CheckResultEx(Status status)
        {
            // Every status other than Success is thrown, Busy included
            if (status != Status.Success)
            {
                LoggingHelper.TraceMessage($"Master throw CheckResult: {status.ToString()}");
                // Use this where Busy must count as a failure, as in OA initialization.
                throw new SavapiException(status);
            }
        }

        /// <summary>
        /// Extracts the malware names into the given directory.
        /// </summary>
        public static void ExtractMalwareNames(string directory)
        {
            CheckResult(NativeMethods.SAVAPI_extract_malware_names(directory));
        }

        /// <summary>
        /// Gets the malware names file.
        /// </summary>
        public static string GetMalwareNamesFile()
        {
            using (var scanner = Savapi.CreateScanner())
            {
                if (scanner != null)
                {
                    // The using block disposes the scanner after the option string has been read.
                    return scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_MALWARE_NAMES_FILE);
                }
            }
            return null;
        }

        /// <summary>
        /// You can get detailed license expiration information:
        /// -For NOD : Expiration date
        /// -For ESET : Expiration date and time
        /// -For TEST module : Remaining days and hours
        /// </summary>
        /// <returns></returns>
        public static string GetKeyExpiration()
        {
            try
            {
                using (var scanner = Savapi.CreateScanner())
                {
                    if (scanner != null)
                    {
                        return scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_EXPIRE);
                    }
                }
            }
            catch (Exception)
            {
                // Returns null both when the read fails and when no scanner is created.
                return null;
            }
            return null;
        }
    }
}
