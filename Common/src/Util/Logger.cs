using System;
using System.IO;

namespace Util
{
    /// <summary>
    /// A log file: each Write appends one time-stamped line of its parts. Nothing is written
    /// while no file is open.
    /// </summary>
    public class LogWriter
    {
        private readonly object sync = new object();
        private string path;

        public bool IsOpen => path != null;

        public void Open(string logPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));
            path = logPath;
        }

        public void Write(params string[] parts)
        {
            if (!IsOpen) return;
            lock (sync)
            {
                File.AppendAllText(path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {string.Join(" ", parts)}{Environment.NewLine}");
            }
        }
    }

    /// <summary>
    /// The program's general log, debug.log in the documents folder.
    /// </summary>
    public static class Logger
    {
        private static readonly LogWriter log = new LogWriter();

        public static void Write(params string[] parts)
        {
            if (!log.IsOpen)
            {
                log.Open(Path.Combine(Setup.Helper.DocumentsFolder, "debug.log"));
            }
            log.Write(parts);
        }
    }

    /// <summary>
    /// The scan manager's log; it writes once opened.
    /// </summary>
    public static class LoggerSavapi
    {
        private static readonly LogWriter log = new LogWriter();

        public static bool IsOpen => log.IsOpen;

        public static void Open(string path) => log.Open(path);

        public static void Write(params string[] parts) => log.Write(parts);
    }
}
