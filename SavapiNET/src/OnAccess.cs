using System;
using System.Collections.Generic;
using System.Globalization;

namespace SavapiNET
{
    /// <summary>
    /// Options of the engine's on-access scanning. ExtensionsList and ExceptedFiles hold
    /// entries separated by ';' (an empty ExtensionsList scans every file); an ExceptedFiles
    /// entry is a path pattern such as "C:\Data\*.*".
    /// </summary>
    public class OnAccess
    {
        private enum Option
        {
            ScanAtFileChanges = 1,
            ScanNetworkDrives = 2,
            ScanTimeout = 3,
            ExtensionsList = 4,
            ExceptedFiles = 5,
            ExceptedProcesses = 6
        }

        private readonly Dictionary<Option, string> values = new Dictionary<Option, string>();

        public bool ScanAtFileChanges
        {
            get => Get(Option.ScanAtFileChanges) == "1";
            set => Set(Option.ScanAtFileChanges, value ? "1" : "0");
        }

        public bool ScanNetworkDrives
        {
            get => Get(Option.ScanNetworkDrives) == "1";
            set => Set(Option.ScanNetworkDrives, value ? "1" : "0");
        }

        public uint ScanTimeout
        {
            get => uint.Parse(Get(Option.ScanTimeout) ?? "0");
            set => Set(Option.ScanTimeout, value.ToString(CultureInfo.InvariantCulture));
        }

        public string ExtensionsList
        {
            get => Get(Option.ExtensionsList);
            set => Set(Option.ExtensionsList, value);
        }

        public string ExceptedFiles
        {
            get => Get(Option.ExceptedFiles);
            set => Set(Option.ExceptedFiles, value);
        }

        public string ExceptedProcesses
        {
            get => Get(Option.ExceptedProcesses);
            set => Set(Option.ExceptedProcesses, value);
        }

        private string Get(Option option) => values.TryGetValue(option, out var value) ? value : null;

        private void Set(Option option, string value)
        {
            Savapi.CheckResult(NativeMethods.SAVAPI_OA_set((int)option, value));
            values[option] = value;
        }
    }

    /// <summary>
    /// An on-access instance of the engine and the Scanner over it.
    /// </summary>
    public class OnAccessPtrScanners
    {
        public IntPtr savapi_fd;
        public Scanner scanner;
    }

    /// <summary>
    /// Options that hold for the whole engine; none is set yet.
    /// </summary>
    public class SavapiGlobalOptions
    {
    }

    /// <summary>
    /// Exclusion of files and folders the engine takes for false positives; none is set yet.
    /// </summary>
    public class FalsePositiveControl
    {
    }
}
