using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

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

        /// <summary>
        /// The program's settings file.
        /// </summary>
        public static string SettingsFile => Path.Combine(DocumentsFolder, LabelSetup.LabelNameNoSpace + ".settings");

        /// <summary>
        /// The hardware address of the first working network interface of this machine.
        /// </summary>
        public static string ComputerId =>
            NetworkInterface.GetAllNetworkInterfaces()
                            .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                            .Select(nic => nic.GetPhysicalAddress().ToString())
                            .FirstOrDefault(address => address.Length > 0) ?? string.Empty;

        /// <summary>
        /// The licence key the user registered, kept in the program's settings; null when none is.
        /// </summary>
        public static object RegisteredKey
        {
            get
            {
                var settings = new Util.Settings(SettingsFile);
                settings.Load();
                return settings.Get<string>("RegisteredKey", null);
            }
        }

        public static string VersionString => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
    }
}
