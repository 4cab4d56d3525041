using System;
using System.IO;
using Util;

namespace SavapiNET.Reporter
{
    /// <summary>
    /// The wrapper's own trace log, savapi.log in the documents folder, once opened.
    /// </summary>
    internal static class LoggingHelper
    {
        private static readonly LogWriter log = new LogWriter();

        public static void OpenLogger()
        {
            if (!log.IsOpen)
            {
                log.Open(Path.Combine(Setup.Helper.DocumentsFolder, "savapi.log"));
            }
        }

        public static void TraceMessage(string message)
        {
            log.Write(message);
        }
    }

    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event when it has subscribers.
        /// </summary>
        public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
