/*
 * Platform-invoke declarations for the engine library and two kernel32 functions. Each engine
 * entry point is Cdecl and returns a Status. The per-instance calls take the handle from
 * SAVAPI_create_instance or an on-access descriptor. Strings without MarshalAs go as ANSI, the
 * default CharSet.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SavapiNET
{
    /// <summary>
    /// The engine library's entry points. LoadLibrary and FreeLibrary are Windows only; they are
    /// called only when the engine is loaded from another folder than the application's.
    /// </summary>
    internal static class NativeMethods
    {
        private const string Savapi = "savapi";

        /// <summary>
        /// CharSet.Unicode makes the runtime bind LoadLibraryW; SetLastError keeps the Win32 error
        /// for Marshal.GetLastWin32Error when IntPtr.Zero comes back.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr module);

        /// <summary>
        /// The marshaller copies the LPStr fields into native ANSI strings for the length of the
        /// call.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_initialize(ref GlobalInitProperties init);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_uninitialize();

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_get_version(ref SAVAPI_version version);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_engine_versions_get(ref SAVAPI_version engine, ref SAVAPI_version enginePack, ref SAVAPI_version vdf);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_reload_engine();

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_reload_engine_ex(ref GlobalInitProperties init);

        /// <summary>
        /// The engine calls the delegate from native code, so the caller must keep it referenced
        /// for as long as logging is on.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_set_log_callback(LogCallback callback, LoggingLevel level, int userData);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_extract_malware_names(string directory);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_APC_initialize(ref ApcInitData init);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_APC_uninitialize();

        /// <summary>
        /// Scanner.CreateInstance registers its callback on the new handle and reapplies the stored
        /// options right after.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_create_instance(out IntPtr instance);

        /// <summary>
        /// Scanner.ReleaseInstance ignores this status and zeroes its handle, which AbortScan
        /// checks.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_release_instance(IntPtr instance);

        /// <summary>
        /// Scanner holds the delegate in a readonly field, so the collector does not free it while
        /// the engine can still call it.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_register_callback(IntPtr instance, ScanCallback callback);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_set(IntPtr instance, int option, string value);

        /// <summary>
        /// size bounds what the engine may write into value; Options passes a StringBuilder's
        /// Capacity, 4096.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_get(IntPtr instance, int option, StringBuilder value, int size);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_scan(IntPtr instance, string path, string pattern);

        /// <summary>
        /// Scanner guards this with releaseLock rather than instanceLock, because a running
        /// SAVAPI_scan holds instanceLock until it returns.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_abort_scan(IntPtr instance);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_initialize(ref OnAccessInitData init);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_uninitialize();

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_create_instances(OnAccessInstanceCallback initCallback, OnAccessInstanceCallback uninitCallback);

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_start_scan();

        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_stop_scan();

        /// <summary>
        /// Takes no instance handle; OnAccess records a value only after passing this status to
        /// Savapi.CheckResult.
        /// </summary>
        [DllImport(Savapi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Status SAVAPI_OA_set(int option, string value);
    }
}
