using System;
using System.Collections.Generic;
using SavapiHelper;
using SavapiNET;

namespace ApiSup.Models
{
    /// <summary>
    /// A file found infected, what is to be done with it and what was done.
    /// </summary>
    public class FoundIssuesFileStatusData : FileStatusData
    {
        public SavapiScanner.CleanAction CleanResult { get; set; }

        public SavapiScanner.CleanAction Action { get; set; }

        public int ScannedSoFar { get; set; }
    }

    /// <summary>
    /// One scan: what ran, how, with which definitions and for how long, and what it found.
    /// </summary>
    public class HistoryFile
    {
        public SavapiScanner.ScanTypes ScanType { get; set; }

        public SavapiScanner.RunTypes RunType { get; set; }

        public string DefinitionsVersion { get; set; }

        public TimeSpan Duration { get; set; }

        public List<FoundIssuesFileStatusData> IssueFiles { get; set; } = new List<FoundIssuesFileStatusData>();

        public int TotalScanned { get; set; }

        public int CleanedCount { get; set; }
    }

    public class QuarantineItem
    {
        public string Id { get; set; }

        public string OriginalPath { get; set; }

        public string MalwareName { get; set; }

        public DateTime Date { get; set; }
    }

    public class AlwaysAllowedItem
    {
        public string Path { get; set; }

        /// <summary>
        /// The path itself, or anything below it when it is a folder; letter case aside.
        /// </summary>
        public bool Match(string path)
        {
            var folder = Path.TrimEnd('/', '\\');
            return path.Equals(folder, StringComparison.OrdinalIgnoreCase) ||
                   path.Length > folder.Length && path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) &&
                   (path[folder.Length] == '/' || path[folder.Length] == '\\');
        }
    }
}
