using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Setup;
using Util;

namespace SavapiHelper
{
    /// <summary>
    /// The scan manager's settings, kept in {DocumentsFolder}\{LabelNameNoSpace}.AV.settings,
    /// the file an engine reload also writes. Each value set is written at once.
    /// </summary>
    public class SavapiSettings
    {
        private readonly Settings settings = new Settings(FilePath);

        public SavapiSettings()
        {
            settings.Load();
        }

        public static string FilePath => Path.Combine(Helper.DocumentsFolder, $"{LabelSetup.LabelNameNoSpace}.AV.settings");

        public bool ScanArchive { get => Get(true); set => Set(value); }

        public bool ScanProgress { get => Get(false); set => Set(value); }

        public uint ArchiveMaxCount { get => Get(0u); set => Set(value); }

        public uint ArchiveMaxRatio { get => Get(150u); set => Set(value); }

        public uint ArchiveMaxRecursion { get => Get(20u); set => Set(value); }

        public ulong ArchiveMaxSize { get => Get(1073741824ul); set => Set(value); }

        public bool Fpc { get => Get(false); set => Set(value); }

        public bool HeuristicMacroDetection { get => Get(true); set => Set(value); }

        public uint HeuristicLevel { get => Get(2u); set => Set(value); }

        public string ScanMode { get => Get("ALL"); set => Set(value); }

        /// <summary>
        /// The extensions the on-access scanner scans unless ScanAllFiles is set.
        /// </summary>
        public ExtensionList Extensions
        {
            get => Get(new ExtensionList { "exe", "dll", "com", "scr", "bat", "cmd", "js", "vbs", "ps1", "doc", "docm", "xls", "xlsm", "pdf", "zip" });
            set => Set(value);
        }

        public bool ScanAllFiles { get => Get(true); set => Set(value); }

        /// <summary>
        /// Whether on-access protection is on.
        /// </summary>
        public bool ApEnabled { get => Get(true); set => Set(value); }

        /// <summary>
        /// Whether a threat found on access gets CleanAction without asking.
        /// </summary>
        public bool AutomaticAction { get => Get(false); set => Set(value); }

        public SavapiScanner.CleanAction CleanAction { get => Get(SavapiScanner.CleanAction.Quarantine); set => Set(value); }

        public Version VdfVersion { get => Get(new Version(0, 0, 0, 0)); set => Set(value); }

        public DateTime LastScan { get => Get(DateTime.MinValue); set => Set(value); }

        private T Get<T>(T defaultValue, [CallerMemberName] string key = null) => settings.Get(key, defaultValue);

        private void Set(object value, [CallerMemberName] string key = null) => settings.Set(key, value);
    }

    public class ExtensionList : List<string>
    {
        /// <summary>
        /// The extensions as the on-access engine takes them: "exe;dll".
        /// </summary>
        public string ToAllowedExtensionsString() => string.Join(";", this);
    }
}
