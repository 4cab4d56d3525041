using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SavapiHelper
{
    /// <summary>
    /// The folder lines a scan goes through: the lists written for custom, removable-drive and
    /// scheduled scans, and this machine's folders for quick and deep scans. A line
    /// "folder|pattern" scans only the files there whose names match the pattern.
    /// </summary>
    public class ScanType
    {
        public ScanType(SavapiScanner.ScanTypes scanType)
        {
            switch (scanType)
            {
                case SavapiScanner.ScanTypes.Custom:
                    Folders = ReadList(SavapiScanner.ScanFolderListFile);
                    break;
                case SavapiScanner.ScanTypes.RemovableDrive:
                    Folders = ReadList(SavapiScanner.ScanFolderListFileRemovable);
                    break;
                case SavapiScanner.ScanTypes.Quick:
                    // Where new programs and downloads land.
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    Folders = new[]
                        {
                            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                            Path.Combine(home, "Downloads"),
                            Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                            Path.GetTempPath()
                        }
                        .Where(folder => folder.Length > 0 && Directory.Exists(folder))
                        .ToList();
                    break;
                case SavapiScanner.ScanTypes.Deep:
                    Folders = DriveInfo.GetDrives()
                                       .Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady)
                                       .Select(drive => drive.RootDirectory.FullName)
                                       .ToList();
                    break;
                default:
                    Folders = new List<string>();
                    break;
            }
        }

        /// <summary>
        /// A scheduled scan: the list written for the schedule <paramref name="scheduleId"/>.
        /// </summary>
        public ScanType(SavapiScanner.ScanTypes scanType, Guid scheduleId)
        {
            Folders = ReadList(SavapiScanner.ScanFolderListFileSchedulerPrefix + scheduleId);
        }

        public List<string> Folders { get; }

        private static List<string> ReadList(string path)
        {
            return File.Exists(path)
                       ? File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToList()
                       : new List<string>();
        }
    }
}
