using System;
using System.IO;
using System.Windows.Forms;
using ApiSup.Models;
using SavapiHelper;
using SavapiNET;
using Setup;
using Util;

namespace App
{
    /// <summary>
    /// The program's main window: the engine's state and versions, on-access protection,
    /// manual scans, and the threats found, which can be cleaned.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// GuideHost writes this key too. When the key is absent the guide is shown, because both
        /// reads default to true.
        /// </summary>
        public const string ShowWizardGuideKey = "ShowWizardGuide";

        private readonly Settings settings = new Settings(Helper.SettingsFile);
        private readonly Label state = new Label { AutoSize = true };
        private readonly Label versions = new Label { AutoSize = true };
        private readonly Label expiration = new Label { AutoSize = true };
        private readonly Label summary = new Label { AutoSize = true };
        private readonly ComboBox scanType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox folder = new TextBox { Width = 300 };
        private readonly CheckBox protection = new CheckBox { Text = "On-access protection", AutoSize = true };
        private readonly ListBox found = new ListBox { Dock = DockStyle.Fill, FormattingEnabled = true };
        private SavapiScanner scanner;
        private GuideHost guideHost;

        public MainForm()
        {
            Text = LabelSetup.LabelName;
            Width = 720;
            Height = 480;
            var menu = new MenuStrip();
            menu.Items.Add("Guide", null, (s, e) => ShowGuide());
            scanType.Items.AddRange(new object[] { SavapiScanner.ScanTypes.Quick, SavapiScanner.ScanTypes.Deep, SavapiScanner.ScanTypes.Custom });
            scanType.SelectedIndex = 0;
            var scan = new Button { Text = "Scan" };
            scan.Click += (s, e) => StartScan();
            var abort = new Button { Text = "Abort" };
            // Before the engine has started, scanner is null and Abort does nothing.
            abort.Click += (s, e) => scanner?.AbortScan();
            var clean = new Button { Text = "Clean" };
            clean.Click += (s, e) => CleanSelected();
            var scanBar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            scanBar.Controls.AddRange(new Control[] { scanType, folder, scan, abort, clean });
            found.Format += (s, e) =>
            {
                // Every item in the list must be a FoundIssuesFileStatusData, or this cast throws
                // while the list draws.
                var issue = (FoundIssuesFileStatusData)e.ListItem;
                // An Ignore result adds no arrow. Any other result gives "name  malware  action ->
                // result".
                e.Value = $"{issue.FileDetails.Name}  {issue.MalwareInfo.Name}  {issue.Action}" + (issue.CleanResult == SavapiScanner.CleanAction.Ignore ? string.Empty : $" -> {issue.CleanResult}");
            };
            var engineInfo = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown };
            engineInfo.Controls.AddRange(new Control[] { state, versions, expiration, protection, summary });
            Controls.AddRange(new Control[] { found, scanBar, engineInfo, menu });
            MainMenuStrip = menu;

            // The settings must be loaded before the guide key is read below. Until Load runs, Get
            // finds no values and returns the default.
            settings.Load();
            // The engine starts on Load, when the window handle exists. The BeginInvoke calls in
            // its handlers need that handle.
            Load += (s, e) => StartEngine();
            if (settings.Get(ShowWizardGuideKey, true))
            {
                // This is decided once, at construction, from the value loaded just above.
                Shown += (s, e) => ShowGuide();
            }
        }

        private void StartEngine()
        {
            SavapiScanner.OpenLogger();
            Savapi.SavapiSdkBinPath = AppDomain.CurrentDomain.BaseDirectory;
            scanner = new SavapiScanner(this);
            // BeginInvoke runs the update on the window's thread, whichever thread raises the
            // event.
            scanner.SavapiStateChanged += (s, appState) => BeginInvoke((Action)(() => ShowState(appState)));
            // ApThreatFound is static. The issue object itself is added, so the Format handler can
            // cast it.
            SavapiScanner.ApThreatFound += issue => BeginInvoke((Action)(() => found.Items.Add(issue)));
            try
            {
                scanner.InitializeSavapi();
                ShowState(scanner.CurrentAvState);
                expiration.Text = "Key expiration: " + (Savapi.GetKeyExpiration() ?? "none");
                // The box is set before its CheckedChanged handler is attached, so this first
                // value is not written back to ApEnabled.
                protection.Checked = SavapiScanner.OaScanner();
                protection.CheckedChanged += (s, e) =>
                {
                    SavapiScanner.SavapiSettings.ApEnabled = protection.Checked;
                    SavapiScanner.OaScanner();
                };
            }
            catch (Exception ex)
            {
                // The window stays open and shows the reason. The protection handler is not
                // attached on this path, so the box then changes nothing.
                state.Text = "Engine not started: " + ex.Message;
                Logger.Write("StartEngine ", ex.Message, ex.StackTrace);
            }
        }

        private void ShowState(SavapiScanner.AppState appState)
        {
            // LastOccuredError is shown only for the Error state.
            state.Text = "State: " + appState + (appState == SavapiScanner.AppState.Error ? " " + scanner.LastOccuredError : string.Empty);
            versions.Text = Savapi.EngineVersion.Replace(Environment.NewLine, ", ");
            // Only a finished scan refreshes the summary and the list. Other states update just
            // the two labels.
            if (appState != SavapiScanner.AppState.ScanFinished) return;
            var history = SavapiScanner.HistoryFile;
            SavapiScanner.AddToHistory(history, "SCAN FINISHED");
            summary.Text = $"Last scan: {history.TotalScanned} files scanned, {history.IssueFiles.Count} found{(scanner.WasScanAborted ? ", aborted" : string.Empty)}";
            // The list is cleared first so the history's files appear once, not after the earlier
            // entries.
            found.Items.Clear();
            found.Items.AddRange(history.IssueFiles.ToArray());
        }

        private void CleanSelected()
        {
            if (!(found.SelectedItem is FoundIssuesFileStatusData issue)) return;
            SavapiScanner.CleanFile(issue);
            // The same object is written back at its own index, so the ListBox formats it again
            // and shows the new CleanResult.
            found.Items[found.SelectedIndex] = issue;
        }

        private void StartScan()
        {
            SavapiScanner.ScanType = (SavapiScanner.ScanTypes)scanType.SelectedItem;
            SavapiScanner.RunType = SavapiScanner.RunTypes.Manual;
            if (SavapiScanner.ScanType == SavapiScanner.ScanTypes.Custom)
            {
                // A custom scan takes the folder box's text as its list, overwriting the previous
                // list file before the scan starts.
                File.WriteAllText(SavapiScanner.ScanFolderListFile, folder.Text);
            }
            scanner.StartScan();
        }

        private void ShowGuide()
        {
            // Any failure to open the guide, including WPF being absent, is logged and the window
            // carries on.
            try
            {
                OpenGuide();
            }
            catch (Exception ex)
            {
                Logger.Write("ShowGuide ", ex.Message, ex.StackTrace);
            }
        }

        private void OpenGuide()
        {
            // The guide is built once and reused. If its constructor throws, guideHost stays null
            // and the next request tries again.
            guideHost = guideHost ?? new GuideHost(settings);
            guideHost.Show();
        }
    }
}
