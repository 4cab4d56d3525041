/*
 * Enum values passed to and from the engine library as plain integers, in call results, struct
 * fields and callback returns, so each explicit number has to match the library's own.
 */
namespace SavapiNET
{
    /// <summary>
    /// Result of every engine call.
    /// </summary>
    public enum Status
    {
        Success = 0,
        Busy = 1,
        InvalidParameter = 2,
        NotInitialized = 3,
        AlreadyInitialized = 4,
        VdfNotFound = 5,
        FileOpenFailed = 6,
        /// <summary>
        /// Scanner.ScanDirectory does not pass this status to CheckResult, so a scan stopped by
        /// AbortScan returns normally.
        /// </summary>
        ScanAborted = 7,
        OptionNotSupported = 8,
        KeyFileNotValid = 9,
        NotFound = 10
    }

    /// <summary>
    /// Level of the engine's log messages; a level lets through itself and every level above it.
    /// </summary>
    public enum LoggingLevel
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Debug = 4
    }

    public enum ProtectionCloud
    {
        Disabled,
        Enabled
    }

    public enum OnAccessScan
    {
        Disabled,
        Enabled
    }

    public enum EngineReloadHandling
    {
        Automatic,
        Manual
    }

    /// <summary>
    /// Scanner.OnEngineReload acts only on ReleaseScannerForEngineReload, by releasing its
    /// instance, and on ReinitializeScanner, by releasing and creating it again.
    /// </summary>
    public enum ReloadEvent
    {
        ReloadStarted,
        SignalReloadDone,
        ReleaseScannerForEngineReload,
        ReinitializeScanner
    }

    public enum ApcScanMode
    {
        CheckOnly
    }

    public enum ScanStatus
    {
        ScanFileClean = 0,
        ScanFileInfected = 1
    }

    public enum FileType
    {
        Regular = 0,
        ArchiveFormat = 1
    }

    public enum OnAccessScanAction
    {
        /// <summary>
        /// Scanner.OnEngineCallback returns this value as an int to the engine, so 0 lets the file
        /// be used.
        /// </summary>
        Allow = 0,
        Deny = 1
    }
}
