/*
 * Scan options read from and written to the engine as strings through SAVAPI_get and SAVAPI_set.
 * An Options over one Scanner talks to that Scanner's instance and records each value it sets, for
 * Reapply. An Options over member Options, as ScannerPool builds it, has no scanner: writes go to
 * every member and reads come from the first. The typed properties turn bools into "1" or "0" and
 * numbers into invariant-culture text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SavapiNET
{
    /// <summary>
    /// Scan options of one engine instance, or of every instance of a pool. The engine keeps
    /// them as strings; the values set here are also kept, so an instance renewed by an engine
    /// reload gets them again.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Option numbers sent as the int option of SAVAPI_get and SAVAPI_set; no constant here
        /// uses 14 to 19.
        /// </summary>
        public const int SAVAPI_OPTION_SCAN_ARCHIVE = 1;
        public const int SAVAPI_OPTION_SCAN_PROGRESS = 2;
        public const int SAVAPI_OPTION_ARCHIVE_MAX_COUNT = 3;
        public const int SAVAPI_OPTION_ARCHIVE_MAX_RATIO = 4;
        public const int SAVAPI_OPTION_ARCHIVE_MAX_RECURSION = 5;
        public const int SAVAPI_OPTION_ARCHIVE_MAX_SIZE = 6;
        public const int SAVAPI_OPTION_FPC = 7;
        public const int SAVAPI_OPTION_FPC_TIMEOUT = 8;
        public const int SAVAPI_OPTION_HEUR_MACRO = 9;
        public const int SAVAPI_OPTION_HEUR_LEVEL = 10;
        public const int SAVAPI_OPTION_APC_FILE_EXTENSIONS_POLICY = 11;
        public const int SAVAPI_OPTION_APC_FILE_EXTENSIONS_CHECK_ONLY = 12;
        public const int SAVAPI_OPTION_SCAN_MODE = 13;
        public const int SAVAPI_OPTION_MALWARE_NAMES_FILE = 20;
        public const int SAVAPI_OPTION_EXPIRE = 21;

        private readonly Scanner scanner;
        /// <summary>
        /// Null for an instance's own Options, and set only for a pool's, which then has no
        /// scanner.
        /// </summary>
        private readonly Options[] members;
        private readonly Dictionary<int, string> values = new Dictionary<int, string>();

        internal Options(Scanner scanner)
        {
            // Scanner builds this before its first CreateInstance, so that first Reapply runs over
            // an empty dictionary.
            this.scanner = scanner;
        }

        internal Options(IEnumerable<Options> members)
        {
            this.members = members.ToArray();
        }

        public bool ScanArchive
        {
            get => GetBool(SAVAPI_OPTION_SCAN_ARCHIVE);
            set => SetBool(SAVAPI_OPTION_SCAN_ARCHIVE, value);
        }

        public bool ScanProgress
        {
            get => GetBool(SAVAPI_OPTION_SCAN_PROGRESS);
            set => SetBool(SAVAPI_OPTION_SCAN_PROGRESS, value);
        }

        public uint ArchiveMaxCount
        {
            get => GetUInt(SAVAPI_OPTION_ARCHIVE_MAX_COUNT);
            set => SetNumber(SAVAPI_OPTION_ARCHIVE_MAX_COUNT, value);
        }

        public uint ArchiveMaxRatio
        {
            get => GetUInt(SAVAPI_OPTION_ARCHIVE_MAX_RATIO);
            set => SetNumber(SAVAPI_OPTION_ARCHIVE_MAX_RATIO, value);
        }

        public uint ArchiveMaxRecursion
        {
            get => GetUInt(SAVAPI_OPTION_ARCHIVE_MAX_RECURSION);
            set => SetNumber(SAVAPI_OPTION_ARCHIVE_MAX_RECURSION, value);
        }

        public ulong ArchiveMaxSize
        {
            // ulong.Parse is used here because GetUInt would throw OverflowException for sizes
            // above 4294967295.
            get => ulong.Parse(SavapiGetString(SAVAPI_OPTION_ARCHIVE_MAX_SIZE));
            set => SetNumber(SAVAPI_OPTION_ARCHIVE_MAX_SIZE, value);
        }

        public bool Fpc
        {
            get => GetBool(SAVAPI_OPTION_FPC);
            set => SetBool(SAVAPI_OPTION_FPC, value);
        }

        public uint FpcTimeout
        {
            get => GetUInt(SAVAPI_OPTION_FPC_TIMEOUT);
            set => SetNumber(SAVAPI_OPTION_FPC_TIMEOUT, value);
        }

        public bool HeuristicMacroDetection
        {
            get => GetBool(SAVAPI_OPTION_HEUR_MACRO);
            set => SetBool(SAVAPI_OPTION_HEUR_MACRO, value);
        }

        public uint HeuristicLevel
        {
            get => GetUInt(SAVAPI_OPTION_HEUR_LEVEL);
            set => SetNumber(SAVAPI_OPTION_HEUR_LEVEL, value);
        }

        public string ApcFileExtensionsPolicy
        {
            get => SavapiGetString(SAVAPI_OPTION_APC_FILE_EXTENSIONS_POLICY);
            set => SavapiSetString(SAVAPI_OPTION_APC_FILE_EXTENSIONS_POLICY, value);
        }

        public string ApcFileExtensionsCheckOnly
        {
            get => SavapiGetString(SAVAPI_OPTION_APC_FILE_EXTENSIONS_CHECK_ONLY);
            set => SavapiSetString(SAVAPI_OPTION_APC_FILE_EXTENSIONS_CHECK_ONLY, value);
        }

        public string ScanMode
        {
            get => SavapiGetString(SAVAPI_OPTION_SCAN_MODE);
            set => SavapiSetString(SAVAPI_OPTION_SCAN_MODE, value);
        }

        /// <summary>
        /// Reads an option from the engine; throws SavapiException where it has none.
        /// </summary>
        public string SavapiGetString(int option)
        {
            // A pool reads from its first member. Writes through the pool keep the members equal,
            // but a value set on one Scanner's own Options shows only there.
            if (members != null) return members[0].SavapiGetString(option);
            // The buffer's Capacity, 4096, is also passed as the size the engine may write.
            var value = new StringBuilder(4096);
            Savapi.CheckResult(NativeMethods.SAVAPI_get(scanner.Instance, option, value, value.Capacity));
            return value.ToString();
        }

        public void SavapiSetString(int option, string value)
        {
            if (members != null)
            {
                // Each member records the value in its own dictionary, so every pooled instance
                // gets it back when it is created again.
                foreach (var member in members) member.SavapiSetString(option, value);
                return;
            }
            Savapi.CheckResult(NativeMethods.SAVAPI_set(scanner.Instance, option, value));
            // Recorded after CheckResult, so a value whose status makes CheckResult throw is never
            // replayed by Reapply.
            values[option] = value;
        }

        /// <summary>
        /// Called by Scanner.CreateInstance right after a new instance gets its callback. On a
        /// pool's Options the dictionary stays empty, so the null scanner is never touched.
        /// </summary>
        internal void Reapply()
        {
            foreach (var value in values)
            {
                Savapi.CheckResult(NativeMethods.SAVAPI_set(scanner.Instance, value.Key, value.Value));
            }
        }

        /// <summary>
        /// Any text other than exactly "1", such as "0" or "true", reads as false.
        /// </summary>
        private bool GetBool(int option) => SavapiGetString(option) == "1";

        private void SetBool(int option, bool value) => SavapiSetString(option, value ? "1" : "0");

        /// <summary>
        /// uint.Parse uses the current culture and throws on an empty, negative or too-large value.
        /// </summary>
        private uint GetUInt(int option) => uint.Parse(SavapiGetString(option));

        /// <summary>
        /// Invariant culture with a null format gives plain digits: for example, ArchiveMaxSize =
        /// 1048576 is sent as "1048576".
        /// </summary>
        private void SetNumber(int option, IFormattable value) => SavapiSetString(option, value.ToString(null, CultureInfo.InvariantCulture));
    }
}
