using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Util
{
    public static class FileOperation
    {
        /// <summary>
        /// Deletes a file; false, with no exception, when it could not be deleted.
        /// </summary>
        public static bool SilentDelete(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Files to delete when the system starts again. Windows deletes them itself; elsewhere they
    /// are listed in ListFile.
    /// </summary>
    public static class DeleteOnReboot
    {
        private const int MOVEFILE_DELAY_UNTIL_REBOOT = 4;

        public static string ListFile => Path.Combine(Setup.Helper.DocumentsFolder, "DeleteOnReboot.txt");

        public static void Delete(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                MoveFileEx(path, null, MOVEFILE_DELAY_UNTIL_REBOOT);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ListFile));
            File.AppendAllText(ListFile, path + Environment.NewLine);
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool MoveFileEx(string existingFileName, string newFileName, int flags);
    }

    /// <summary>
    /// Files that are never taken away: the program's own and the system's.
    /// </summary>
    public static class SpecialFiles
    {
        public static bool IsOnWhiteList(string path)
        {
            var folders = new[]
            {
                AppDomain.CurrentDomain.BaseDirectory,
                Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                Environment.GetFolderPath(Environment.SpecialFolder.System)
            };
            return folders.Where(folder => !string.IsNullOrEmpty(folder))
                          .Select(folder => folder.TrimEnd('\\', '/') + Path.DirectorySeparatorChar)
                          .Any(folder => path.StartsWith(folder, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Shortens a path longer than max characters to its start and end, joined by "...".
        /// </summary>
        public static string SquashPath(this string path, int max)
        {
            if (path.Length <= max) return path;
            var head = (max - 3) / 2;
            return path.Substring(0, head) + "..." + path.Substring(path.Length - (max - 3 - head));
        }
    }

    /// <summary>
    /// A 32-bit process on 64-bit Windows sees a redirected system folder; this turns the
    /// redirection off for the calling thread. Elsewhere there is none to turn off.
    /// </summary>
    public static class Wow64Interop
    {
        public static bool DisableWow64FSRedirection(ref IntPtr oldValue)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || !Environment.Is64BitOperatingSystem || Environment.Is64BitProcess)
            {
                return false;
            }
            return Wow64DisableWow64FsRedirection(ref oldValue);
        }

        [DllImport("kernel32", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue);
    }

    public static class SysInfo
    {
        public static bool Is64BitOS => Environment.Is64BitOperatingSystem;

        public static bool IsWin10 => IsWindows(new Version(10, 0));

        public static bool IsEightAndAbove => IsWindows(new Version(6, 2));

        private static bool IsWindows(Version atLeast) =>
            Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= atLeast;
    }
}
