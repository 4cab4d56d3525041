using System.Configuration;

namespace Setup
{
    /// <summary>
    /// Names and addresses of the label the program is shipped under. The addresses are
    /// settings of the program's configuration file.
    /// </summary>
    public static class LabelSetup
    {
        public const string LabelName = "Security Client";

        public const string LabelNameNoSpace = "SecurityClient";

        /// <summary>
        /// Where a licence renewal is requested.
        /// </summary>
        public static string BackofficeLink { get; set; } = ConfigurationManager.AppSettings["BackofficeLink"];

        /// <summary>
        /// Where a renewed licence key is downloaded from.
        /// </summary>
        public static string LicenseLink { get; set; } = ConfigurationManager.AppSettings["LicenseLink"];

        /// <summary>
        /// The label's own mark, sent with a licence renewal.
        /// </summary>
        public static string GetCustom1Key() => ConfigurationManager.AppSettings["Custom1Key"] ?? string.Empty;
    }

    public static class Global
    {
        public static bool LicenseExpired { get; set; }
    }
}
