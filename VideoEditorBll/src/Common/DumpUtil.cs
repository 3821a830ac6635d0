/*
 * Writes a minidump of the running process into the log folder through the native
 * MiniDumpWriteDump call, and removes old dumps from that folder. RecordDump calls TryDump with a
 * fixed dump type. TryDump fills the exception-information struct from the current OS thread and
 * the exception in flight, then passes the open file handle to the native writer. The file name
 * depends only on the process name, so each dump replaces the previous one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace VideoEditor.Bll.Common
{
    public class DumpUtil
    {
        [DllImport("DbgHelp.dll")]
        private static extern bool MiniDumpWriteDump(
            IntPtr hProcess, int processId,
            IntPtr fileHandle, MiniDumpType dumpType,
            ref MinidumpExceptionInfo excepInfo,
            IntPtr userInfo, IntPtr extInfo);

        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// Sequential layout with 4-byte packing lines the fields up with the native
        /// MINIDUMP_EXCEPTION_INFORMATION that MiniDumpWriteDump reads through the ref parameter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        struct MinidumpExceptionInfo
        {
            public int ThreadId;
            public IntPtr ExceptionPointers;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers;
        }

        /// <summary>
        /// Deletes each .DMP file directly in LogPath and ignores files that cannot be deleted.
        /// Directory.GetFiles throws if LogPath does not exist, and that exception is not caught
        /// here.
        /// </summary>
        public static void DeleteDump()
        {
            var path = PathUtils.LogPath;
            var dmpAry = Directory.GetFiles(path, "*.DMP");
            if (dmpAry != null)
            {
                foreach (var dmp in dmpAry)
                {
                    if (File.Exists(dmp))
                    {
                        try
                        {
                            File.Delete(dmp);
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These values are passed unchanged to the native call as its dump type.
        /// </summary>
        public enum MiniDumpType
        {
            None = 0x00010000,
            //default Minidump setting, smaller file size
            Normal = 0x00000000,
            //only process data segment
            WithDataSegs = 0x00000001,
            //dump all memory with accessible data
            WithFullMemory = 0x00000002,
            //include all information about all the handles currently opened
            WithHandleData = 0x00000004,
            FilterMemory = 0x00000008,
            ScanMemory = 0x00000010,
            WithUnloadedModules = 0x00000020,
            WithIndirectlyReferencedMemory = 0x00000040,
            FilterModulePaths = 0x00000080,
            WithProcessThreadData = 0x00000100,
            WithPrivateReadWriteMemory = 0x00000200,
            //jump over optional data
            WithoutOptionalData = 0x00000400,
            WithFullMemoryInfo = 0x00000800,
            //包含当前线程信息，包括寄存器数据
            WithThreadInfo = 0x00001000,
            WithCodeSegs = 0x00002000
        }

        public static void RecordDump()
        {
            TryDump(MiniDumpType.ScanMemory);
        }
        public static bool TryDump(MiniDumpType dmpType)
        {
            string name = Process.GetCurrentProcess().ProcessName;
            // For a process named Editor this is LogPath\Editor.dmp. FileMode.Create truncates an
            // existing dump.
            string fileName = Path.Combine(PathUtils.LogPath, name + ".dmp");
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                Process currentProcess = Process.GetCurrentProcess();

                MinidumpExceptionInfo excepInfo = new MinidumpExceptionInfo();
                // The native call expects the OS thread id, not the managed one.
                excepInfo.ThreadId = GetCurrentThreadId();
                // Outside an exception handler this returns IntPtr.Zero, and the dump then carries
                // no exception record.
                excepInfo.ExceptionPointers = Marshal.GetExceptionPointers();
                // True because the exception pointers are addresses inside this same process.
                excepInfo.ClientPointers = true;

                bool success = MiniDumpWriteDump(currentProcess.Handle,
                          currentProcess.Id, fs.SafeFileHandle.DangerousGetHandle(),
                          dmpType, ref excepInfo, IntPtr.Zero, IntPtr.Zero);

                // Only the native result is returned, and a failed write still leaves the file in
                // place.
                fs.Flush();
                fs.Close();
                return success;
            }
        }
    }
}
