/*
 * Native-layout types shared with the engine library: the delegates it calls back through, and the
 * structs passed by reference or read from callback data pointers. Sequential layout keeps the
 * fields in declaration order, so their offsets follow the library's structs.
 * Scanner.OnEngineCallback reads the Native* structs with Marshal.PtrToStructure and turns them
 * into the public FileDetails types.
 */
using System;
using System.Runtime.InteropServices;

namespace SavapiNET
{
    /// <summary>
    /// Cdecl matches the library's calling convention; the message arrives as an ANSI pointer and
    /// is copied into a managed string for the handler.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void LogCallback(LoggingLevel loggingLevel, [MarshalAs(UnmanagedType.LPStr)] string loggingMessage, IntPtr userData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int OnAccessInstanceCallback(IntPtr savapi_fd);

    [StructLayout(LayoutKind.Sequential)]
    public struct SAVAPI_version
    {
        public uint major;
        public uint minor;
        public uint build_major;
        public uint build_minor;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GlobalInitProperties
    {
        public uint ProgramType;
        public uint ApiMajorVersion;
        public uint ApiMinorVersion;
        [MarshalAs(UnmanagedType.LPStr)] public string EngineDirectoryPath;
        [MarshalAs(UnmanagedType.LPStr)] public string VdfDirectoryPath;
        [MarshalAs(UnmanagedType.LPStr)] public string KeyFileName;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct OnAccessInitData
    {
        public uint scmPendingTime;
        public uint threadsNumber;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ApcInitData
    {
        public ApcScanMode ScanMode;
        [MarshalAs(UnmanagedType.LPStr)] public string LibraryPath;
        [MarshalAs(UnmanagedType.LPStr)] public string CertificatePath;
        public uint BlackoutRetries;
        public uint BlackoutTimeout;
    }

    /// <summary>
    /// Kinds of report an engine instance sends to its callback.
    /// </summary>
    internal enum CallbackType
    {
        /// <summary>
        /// These numbers arrive as ScanCallback's type argument. OnEngineCallback answers 0 for
        /// every type except OnAccessFileResult, which returns the chosen action.
        /// </summary>
        PreScan = 1,
        FileStatus = 2,
        Error = 3,
        OnAccessFileResult = 4
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ScanCallback(CallbackType type, IntPtr data);

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeFileDetails
    {
        /// <summary>
        /// PtrToStructure copies the ANSI name into a managed string, so the FileDetails built from
        /// it stays valid after the callback returns.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)] public string Name;
        public uint Level;
        public FileType Type;

        public FileDetails ToFileDetails() => new FileDetails { Name = Name, Level = Level, Type = Type };
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeFileStatus
    {
        /// <summary>
        /// Embedded by value, so the file fields come first in the same memory block, ahead of
        /// ScanAnswer.
        /// </summary>
        public NativeFileDetails File;
        public ScanStatus ScanAnswer;
        [MarshalAs(UnmanagedType.LPStr)] public string MalwareName;
        [MarshalAs(UnmanagedType.LPStr)] public string MalwareType;
        [MarshalAs(UnmanagedType.LPStr)] public string MalwareMessage;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeError
    {
        public NativeFileDetails File;
        public Status Code;
    }
}
