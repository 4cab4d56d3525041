using System;

namespace SavapiNET
{
    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs(LoggingLevel loggingLevel, string logMessage)
        {
            LoggingLevel = loggingLevel;
            LogMessage = logMessage;
        }

        public LoggingLevel LoggingLevel { get; }

        public string LogMessage { get; }
    }

    public class ReloadEngineEventArgs : EventArgs
    {
        public ReloadEngineEventArgs(ReloadEvent reloadEvent)
        {
            ReloadEvent = reloadEvent;
        }

        public ReloadEvent ReloadEvent { get; }
    }

    /// <summary>
    /// Raised for each on-access instance of the engine. At creation it carries the Scanner
    /// already made for the instance's descriptor; at destruction, the Scanner being ended.
    /// </summary>
    public class OnAccessInstanceEventArgs : EventArgs
    {
        public Scanner scanner;

        public OnAccessInstanceEventArgs(ref IntPtr savapi_fd)
        {
            scanner = new Scanner(ref savapi_fd);
        }

        public OnAccessInstanceEventArgs(ref Scanner scanner)
        {
            this.scanner = scanner;
        }
    }

    public class FileDetails
    {
        public string Name { get; set; }

        /// <summary>
        /// Nesting depth: 0 for a file on disk, more for a file inside an archive.
        /// </summary>
        public uint Level { get; set; }

        public FileType Type { get; set; }
    }

    public class MalwareInfo
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Message { get; set; }
    }

    public class FileStatusData
    {
        public FileDetails FileDetails { get; set; }

        public ScanStatus ScanAnswer { get; set; }

        public MalwareInfo MalwareInfo { get; set; }
    }

    public class FileStatusEventArgs : EventArgs
    {
        public FileStatusEventArgs(FileStatusData fileStatusData)
        {
            FileStatusData = fileStatusData;
        }

        public FileStatusData FileStatusData { get; }
    }

    /// <summary>
    /// A file the engine could not scan, and why.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(FileDetails fileDetails, Status code)
        {
            FileDetails = fileDetails;
            Code = code;
        }

        public FileDetails FileDetails { get; }

        public Status Code { get; }
    }

    public class FileData
    {
        public FileDetails FileDetails { get; set; }
    }

    public class PreScanEventArgs : EventArgs
    {
        public PreScanEventArgs(FileDetails fileDetails)
        {
            PreScanData = new FileData { FileDetails = fileDetails };
        }

        public FileData PreScanData { get; }
    }

    public class OpenArchiveEventArgs : EventArgs
    {
        public OpenArchiveEventArgs(FileDetails fileDetails)
        {
            OpenArchiveData = new FileData { FileDetails = fileDetails };
        }

        public FileData OpenArchiveData { get; }
    }

    public class OnAccessFileResult
    {
        public string Filename { get; set; }
    }

    /// <summary>
    /// Asks whether the on-access engine lets the file be used; the action set here goes back
    /// to the engine. Allow unless a handler says otherwise.
    /// </summary>
    public class OnAccessFileResultEventArgs : EventArgs
    {
        public OnAccessFileResultEventArgs(string filename)
        {
            OnAccessFileResult = new OnAccessFileResult { Filename = filename };
        }

        public OnAccessFileResult OnAccessFileResult { get; }

        public OnAccessScanAction OnAccessScanAction { get; set; } = OnAccessScanAction.Allow;
    }
}
