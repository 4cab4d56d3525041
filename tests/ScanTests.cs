/*
 * Exercises the scan manager end to end against a live engine. Each test gets a fresh folder
 * holding one clean file and one file with the fixture's test signature. A test then writes a
 * folder list, runs a scan through ScannerFixture.Scan, and checks the static results
 * SavapiScanner leaves behind: HistoryFile, Quarantine and SavapiSettings. Because those results
 * are static and shared, the tests depend on the "scanner" collection, which runs them one at a
 * time on the single engine the fixture set up.
 */
using System;
using System.IO;
using System.Linq;
using SavapiHelper;
using SavapiNET;
using Setup;
using Util;
using Xunit;
using static SavapiHelper.SavapiScanner;

namespace Tests
{
    /// <summary>
    /// Ties the class to ScannerFixture, so InitializeSavapi has run once before any test here, and
    /// the engine is uninitialized after the last one.
    /// </summary>
    [Collection("scanner")]
    public class ScanTests
    {
        /// <summary>
        /// Each test gets its own folder, because xUnit constructs the class anew for every test.
        /// </summary>
        private readonly string folder = Engine.NewFolder();
        private readonly string infected;

        public ScanTests()
        {
            Engine.WriteFile(folder, "clean.txt", "nothing");
            // The returned path is kept because history entries and quarantine items are matched
            // against it exactly.
            infected = Engine.WriteFile(folder, "sub/eicar.com", ScannerFixture.Eicar);
        }

        [Fact]
        public void InitializeSavapi_starts_the_engine_and_loads_what_the_scans_need()
        {
            Assert.True(IsSavapiInitialized);
            Assert.True(Savapi.IsOnAccessInitialized);
            Assert.Equal(Savapi.VdfVersion, SavapiScanner.SavapiSettings.VdfVersion);
            Assert.NotNull(AlwaysAllowedList);
            Assert.NotNull(SavapiScanner.Quarantine);
            Assert.NotNull(SavapiScanner.History);
            Assert.StartsWith(Helper.DocumentsFolder + "\\*.*;", Savapi.onAccess.ExceptedFiles);
            Assert.Contains(LabelSetup.LabelNameNoSpace + ".exe;", Savapi.onAccess.ExceptedProcesses);
            Assert.Equal("", Savapi.onAccess.ExtensionsList);
        }

        [Theory]
        [InlineData(ScanTypes.Custom, RunTypes.Manual)]
        [InlineData(ScanTypes.RemovableDrive, RunTypes.Manual)]
        [InlineData(ScanTypes.Custom, RunTypes.Scheduler)]
        public void A_scan_of_a_listed_folder_records_what_it_found(ScanTypes type, RunTypes runType)
        {
            var schedule = Guid.NewGuid();
            // Picks the list file the scan reads. A scheduled run uses the prefix plus its
            // schedule GUID, so each schedule's list is separate. A manual run uses the custom
            // list or the removable list, depending on the scan type.
            var list = runType == RunTypes.Scheduler ? ScanFolderListFileSchedulerPrefix + schedule
                     : type == ScanTypes.Custom ? ScanFolderListFile : ScanFolderListFileRemovable;
            File.WriteAllText(list, folder);

            var states = ScannerFixture.Scan(type, runType, schedule);

            // Started comes last, and it is also the state that releases the fixture's wait.
            Assert.Equal("ScannerInitialized ScanStarted ScanFinished Started", string.Join(" ", states));
            // Two files are counted, clean.txt and sub/eicar.com, so the listed folder is scanned
            // including its subfolder.
            Assert.Equal(2, HistoryFile.TotalScanned);
            var issue = Assert.Single(HistoryFile.IssueFiles);
            Assert.Equal(infected, issue.FileDetails.Name);
            Assert.Equal("Eicar-Test-Signature", issue.MalwareInfo.Name);
            Assert.Equal(type, HistoryFile.ScanType);
            Assert.Equal(Savapi.VdfVersion.ToString(), HistoryFile.DefinitionsVersion);
            Assert.True(HistoryFile.Duration >= TimeSpan.Zero);
            Assert.True(DateTime.Now - SavapiScanner.SavapiSettings.LastScan < TimeSpan.FromMinutes(1));
            Assert.Contains(SavapiScanner.Quarantine.Items, item => item.OriginalPath == infected);
            // After cleaning, the file is gone from disk but its quarantine entry is still listed.
            CleanFile(issue);
            Assert.False(File.Exists(infected));
            Assert.Contains(SavapiScanner.Quarantine.Items, item => item.OriginalPath == infected);
        }

        [Fact]
        public void A_quick_scan_goes_through_the_temporary_folder()
        {
            ScannerFixture.Scan(ScanTypes.Quick);
            // The infected file is in no list here, so finding it relies on the quick scan's
            // folders covering this test's folder; another test shows that those folders include
            // the temporary path.
            Assert.Contains(HistoryFile.IssueFiles, issue => issue.FileDetails.Name == infected);
        }

        [Fact]
        public void AbortScan_ends_a_deep_scan_early()
        {
            // The fixture calls AbortScan once history shows more than ten files scanned; the
            // state sequence is the same as for a full scan.
            var states = ScannerFixture.Scan(ScanTypes.Deep, whileRunning: manager => manager.AbortScan());
            Assert.Equal("ScannerInitialized ScanStarted ScanFinished Started", string.Join(" ", states));
            Assert.Equal(ScanTypes.Deep, HistoryFile.ScanType);
            // More than ten files matches the fixture's trigger point, showing the scan did real
            // work before the abort.
            Assert.True(HistoryFile.TotalScanned > 10);
        }

        [Fact]
        public void A_folder_line_with_a_pattern_scans_only_matching_files()
        {
            Engine.WriteFile(folder, "other.exe", ScannerFixture.Eicar);
            // A list line is a folder, a bar, then a file pattern.
            File.WriteAllText(ScanFolderListFile, folder + "|*.com");
            ScannerFixture.Scan(ScanTypes.Custom);
            // Only sub/eicar.com matches *.com, so other.exe is skipped even though it is
            // infected, and clean.txt is skipped too.
            Assert.Equal(1, HistoryFile.TotalScanned);
            Assert.Equal(infected, Assert.Single(HistoryFile.IssueFiles).FileDetails.Name);
        }

        [Fact]
        public void A_setting_set_is_in_the_settings_file_and_a_reload_refreshes_the_vdf_version()
        {
            SavapiScanner.SavapiSettings.HeuristicLevel = 4;
            // A bogus version is stored so the later check proves that RestartEngine replaced it
            // with the engine's real version.
            SavapiScanner.SavapiSettings.VdfVersion = new Version(0, 0, 0, 1);
            Savapi.RestartEngine();
            // A new settings object rereads the file, so the asserts test what was persisted
            // rather than the in-memory instance.
            var reread = new SavapiHelper.SavapiSettings();
            Assert.Equal(4u, reread.HeuristicLevel);
            Assert.Equal(Savapi.VdfVersion, reread.VdfVersion);
        }

        [Fact]
        public void ScanType_reads_the_lines_of_its_list_and_this_machine_s_folders()
        {
            // A missing list file gives an empty folder list rather than an error.
            File.Delete(ScanFolderListFileRemovable);
            Assert.Empty(new ScanType(ScanTypes.RemovableDrive).Folders);
            // As the expected array shows, leading and trailing spaces are trimmed, blank lines
            // are dropped, and the pattern suffix is kept.
            File.WriteAllText(ScanFolderListFile, $" {folder} \n\n{folder}|*.exe\n");
            Assert.Equal(new[] { folder, folder + "|*.exe" }, new ScanType(ScanTypes.Custom).Folders);
            Assert.Empty(new ScanType(ScanTypes.SingleFile).Folders);
            var quick = new ScanType(ScanTypes.Quick).Folders;
            Assert.Contains(Path.GetTempPath(), quick);
            Assert.All(quick, path => Assert.True(Directory.Exists(path)));
            Assert.NotEmpty(new ScanType(ScanTypes.Deep).Folders);
        }

        [Fact]
        public void The_settings_file_gives_defaults_and_what_an_engine_reload_wrote_there()
        {
            // With the file deleted, the next constructor falls back to defaults.
            File.Delete(SavapiHelper.SavapiSettings.FilePath);
            var defaults = new SavapiHelper.SavapiSettings();
            Assert.True(defaults.ScanAllFiles);
            Assert.Equal(CleanAction.Quarantine, defaults.CleanAction);
            // Opens a file through the generic Settings class, using the path built from the
            // documents folder and label name. The final assert shows that SavapiSettings reads
            // what is written here.
            var written = new Settings($"{Helper.DocumentsFolder}\\{LabelSetup.LabelNameNoSpace}.AV.settings");
            written.Load();
            written.Set("VdfVersion", new Version(9, 8, 7, 6));
            Assert.Equal(new Version(9, 8, 7, 6), new SavapiHelper.SavapiSettings().VdfVersion);
        }
    }
}
