/*
 * Checks SavapiScanner's licence renewal, key restore, driver library copy, process lookup, driver
 * install and logger against real files, child processes and loopback sockets. The constructor
 * points XDG_CONFIG_HOME at a fresh temporary folder, which on Unix .NET makes ApplicationData
 * resolve there. Dispose deletes the key and the copied avgio.dll beside the binaries so that no
 * test sees another's files. Engine is used only for its static helpers, and the first call to one
 * also sets the SDK path and the documents folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SavapiHelper;
using SavapiNET;
using Setup;
using Util;
using Xunit;

namespace Tests
{
    public class LicenceAndDriverTests : IDisposable
    {
        private readonly string key;
        private readonly string working = AppDomain.CurrentDomain.BaseDirectory;

        public LicenceAndDriverTests()
        {
            // Calling Engine.NewFolder runs Engine's static constructor if it has not run yet, so
            // Savapi.SavapiSdkBinPath is set before the next line reads it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Engine.NewFolder());
            key = Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY");
        }

        public void Dispose()
        {
            File.Delete(key);
            File.Delete(Path.Combine(working, "avgio.dll"));
        }

        [Fact]
        public void LicenseErrorExpired_asks_the_back_office_which_refuses()
        {
            // Known content lets the test prove that a refused renewal leaves the key as it was.
            File.WriteAllText(key, "own bytes");
            // FreePort releases the port before returning, so the Python script can bind it.
            var port = FreePort();
            var requests = Path.Combine(Engine.NewFolder(), "requests.log");
            // The script gets the port and a log path, and the final assertion reads that log as
            // the record of the requests it received.
            var server = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(working, "licence-server.py")}\" {port} \"{requests}\"") { UseShellExecute = false });
            try
            {
                // Polls for up to 10 seconds until a TCP connect succeeds, because the child
                // process starts listening some time after Process.Start returns.
                Assert.True(SpinWait.SpinUntil(() => Listening(port), 10000), "the licence stand-in did not start");
                LabelSetup.BackofficeLink = $"http://127.0.0.1:{port}/renew";
                SavapiScanner.LicenseErrorExpired(true);
            }
            finally
            {
                // Killing in finally keeps the child process from outliving a failed assertion.
                server.Kill();
            }
            Assert.True(Global.LicenseExpired);
            Assert.Equal("own bytes", File.ReadAllText(key));
            // The trimmed log must be exactly this one line, so the renewal made a single POST to
            // /renew carrying these form fields, the machine id and the version string.
            Assert.Equal($"POST /renew avr=1&newlicense=1&labelid=10006&mac={Helper.ComputerId}&key=&mark=&appver={Helper.VersionString}", File.ReadAllText(requests).Trim());
        }

        [Fact]
        public void A_renewal_without_an_answer_is_tried_twice_and_fails()
        {
            // Port 0 lets the OS choose the port, and the accept loop closes each connection at
            // once, so every renewal request gets no answer.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var attempts = 0;
            Task.Run(() =>
            {
                while (true)
                {
                    // The count is raised on a pool thread, so it is incremented with Interlocked
                    // and read at the end with Volatile.Read.
                    using (listener.AcceptTcpClient()) Interlocked.Increment(ref attempts);
                }
            });
            LabelSetup.BackofficeLink = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/renew";
            // The test expects a false result after exactly two connection attempts.
            Assert.False(SavapiScanner.DownloadAndInstallNewLicense(false));
            listener.Stop();
            Assert.Equal(2, Volatile.Read(ref attempts));
        }

        [Fact]
        public void RestoreOldKey_puts_the_backed_up_key_back()
        {
            File.WriteAllText(key, "current");
            // ApplicationData resolves under the XDG folder set in the constructor, so this backup
            // belongs to this test alone.
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HBEDV.KEY"), "backed up");
            new SavapiScanner(null).RestoreOldKey();
            Assert.Equal("backed up", File.ReadAllText(key));
        }

        [Fact]
        public void CopyAvgio_copies_the_driver_library_always_or_when_it_is_newer()
        {
            var onAccess = Path.Combine(SavapiScanner.MotifLibFolder, "on_access");
            // Builds the path from the OS bitness and Windows generation flags, and the asserts
            // compare the copied bytes with whatever is placed here.
            var source = Path.Combine(onAccess, SysInfo.Is64BitOS ? "win64" : "win32", SysInfo.IsWin10 || SysInfo.IsEightAndAbove ? "win8" : "win7", "avgio.dll");
            var destination = Path.Combine(working, "avgio.dll");
            // Two assembly files serve as driver copies, and the test relies on the second one
            // carrying the newer file version.
            var older = typeof(Savapi).Assembly.Location;
            var newer = typeof(Newtonsoft.Json.JsonConvert).Assembly.Location;
            // With no on_access folder, and then with an empty platform folder, CopyAvgio must
            // return without throwing and without creating the destination.
            if (Directory.Exists(onAccess)) Directory.Delete(onAccess, true);
            SavapiScanner.CopyAvgio();
            Directory.CreateDirectory(Path.GetDirectoryName(source));
            SavapiScanner.CopyAvgio();
            Assert.False(File.Exists(destination));

            // Trace: with an older source and a newer destination, the checked copy keeps the
            // destination. The unchecked copy always overwrites it with the older file. After
            // that, a newer source replaces the older destination even when the version is
            // checked.
            File.Copy(older, source);
            File.Copy(newer, destination);
            SavapiScanner.CopyAvgio(checkVersion: true);
            Assert.Equal(File.ReadAllBytes(newer), File.ReadAllBytes(destination));
            SavapiScanner.CopyAvgio();
            Assert.Equal(File.ReadAllBytes(older), File.ReadAllBytes(destination));
            File.Copy(newer, source, true);
            SavapiScanner.CopyAvgio(checkVersion: true);
            Assert.Equal(File.ReadAllBytes(newer), File.ReadAllBytes(destination));
        }

        [Fact]
        public void IfRunningAtAll_tells_whether_a_process_of_that_name_runs()
        {
            using (var sleeper = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
            {
                Assert.True(SavapiScanner.IfRunningAtAll("sleep"));
                sleeper.Kill();
            }
            Assert.False(SavapiScanner.IfRunningAtAll("no-such-program"));
        }

        [Fact]
        public void InstallDriver_runs_the_program_and_waits_for_it()
        {
            var installed = Path.Combine(Engine.NewFolder(), "installed");
            // The shell writes the marker only after a 0.3 second sleep, so finding it right after
            // the call shows that InstallDriver waited for the program to exit.
            SavapiScanner.InstallDriver("/bin/sh", $"-c \"sleep 0.3; echo done > '{installed}'\"");
            Assert.True(File.Exists(installed));
        }

        [Fact]
        public void OpenLogger_opens_debugAv_log_in_the_documents_folder()
        {
            SavapiScanner.OpenLogger();
            LoggerSavapi.Write("logger opened");
            // Helper.DocumentsFolder was set to a fresh temporary folder by Engine's static
            // constructor.
            Assert.Contains("logger opened", File.ReadAllText(Path.Combine(Helper.DocumentsFolder, "debugAv.log")));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves as a SpinUntil condition, where a SocketException means nothing is listening yet.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
