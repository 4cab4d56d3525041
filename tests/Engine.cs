using System;
using System.IO;
using System.Linq;
using System.Text;
using SavapiNET;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Folders, signature files and samples for tests that run the engine stand-in. Savapi's
    /// state is static, so every test class ends the engine after each test.
    /// </summary>
    public abstract class Engine : IDisposable
    {
        static Engine()
        {
            Setup.Helper.DocumentsFolder = NewFolder();
            Savapi.SavapiSdkBinPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "client-tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// A signature file with the given version; each malware name's signature is the name's
        /// own bytes, so a sample is a file holding the name.
        /// </summary>
        public static string WriteVdf(string folder, string version, params string[] malwareNames)
        {
            var lines = malwareNames.Select(name => $"{name} virus {BitConverter.ToString(Encoding.ASCII.GetBytes(name)).Replace("-", "")}");
            File.WriteAllLines(Path.Combine(folder, "savapi.vdf"), new[] { "VDF " + version }.Concat(lines));
            return folder;
        }

        public static string WriteFile(string folder, string name, string content)
        {
            var path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public static void Initialize(string vdfFolder, ProtectionCloud protectionCloud = ProtectionCloud.Disabled, OnAccessScan onAccessScan = OnAccessScan.Disabled)
        {
            var properties = new SavapiGlobalInitProperties { ProductId = 1, EngineDirectoryPath = vdfFolder, VdfsDirectoryPath = vdfFolder };
            Savapi.Initialize(properties, protectionCloud, onAccessScan, EngineReloadHandling.Automatic);
        }

        public virtual void Dispose()
        {
            if (Savapi.IsInitialized) Savapi.Uninitialize();
        }
    }
}
