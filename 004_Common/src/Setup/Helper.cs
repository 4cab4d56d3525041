using System;
using System.IO;

namespace Setup
{
    /// <summary>
    /// Machine and installation facts shared by the scan engine wrapper and the scan manager.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The program's own folder under the user's documents. It holds settings, logs,
        /// quarantine, history and the scan lists.
        /// </summary>
        public static string DocumentsFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), LabelSetup.LabelName);
    }
}
