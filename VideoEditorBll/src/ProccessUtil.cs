/*
 * Starts and stops external processes through Win32 calls instead of System.Diagnostics.Process.
 * OpenProcess launches a file through the shell, either fire-and-forget with ShellExecute or with
 * ShellExecuteEx, which fills a Shellexecuteinfo and returns a process handle used to look up the
 * id. OpenProcessOfHandle hands both the raw handle and the id back, and KillProccess terminates a
 * process from such a handle. The struct and enums mirror the native SHELLEXECUTEINFO layout, mask
 * flags and SW_* values.
 */
using System;
using System.Runtime.InteropServices;




namespace VideoEditor.Bll
{
    public static class ProccessUtil
    {
        /// <summary>
        /// Field order and types must match the native SHELLEXECUTEINFO layout, because
        /// ShellExecuteEx reads the struct by position; CharSet.Auto here and on the ShellExecuteEx
        /// import keeps the string width the same on both sides.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct Shellexecuteinfo
        {
            /// <summary>
            /// Must hold the marshaled size of the struct, set from Marshal.SizeOf before each
            /// call.
            /// </summary>
            public int cbSize;

            // 启动进程的正确方式是应该在结构中设定标志（flag）为SEE_MASK_NOCLOSEPROCESS
            public uint fMask;

            //窗口句柄
            public System.IntPtr hwnd;

            //进程的动词 一般常用 "open"
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpVerb;

            //路径
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpFile;

            //参数
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpParameters;

            //目录
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDirectory;

            // 显示状态  -- 表示的是 SW_*
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;

            //类
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            /// <summary>
            /// Filled by ShellExecuteEx only when fMask includes SEE_MASK_NOCLOSEPROCESS and a
            /// process was started.
            /// </summary>
            public IntPtr hProcess;
        }

        //是启动进程的组合标志  
        [Flags]
        public enum ShellExecuteMaskFlags : uint
        {
            SEE_MASK_DEFAULT = 0x00000000,
            SEE_MASK_CLASSNAME = 0x00000001,
            /// <summary>
            /// Composite values: 0x3 includes the CLASSNAME bit 0x1, and INVOKEIDLIST 0xc includes
            /// the IDLIST bit 0x4.
            /// </summary>
            SEE_MASK_CLASSKEY = 0x00000003,
            SEE_MASK_IDLIST = 0x00000004,
            SEE_MASK_INVOKEIDLIST = 0x0000000c,
            SEE_MASK_HOTKEY = 0x00000020,
            SEE_MASK_NOCLOSEPROCESS = 0x00000040,
            SEE_MASK_CONNECTNETDRV = 0x00000080,
            /// <summary>
            /// NOASYNC and FLAG_DDEWAIT share 0x100, so either name sets the same bit.
            /// </summary>
            SEE_MASK_NOASYNC = 0x00000100,
            SEE_MASK_FLAG_DDEWAIT = 0x00000100,
            SEE_MASK_DOENVSUBST = 0x00000200,
            SEE_MASK_FLAG_NO_UI = 0x00000400,
            SEE_MASK_UNICODE = 0x00004000,
            SEE_MASK_NO_CONSOLE = 0x00008000,
            SEE_MASK_ASYNCOK = 0x00100000,
            SEE_MASK_HMONITOR = 0x00200000,
            SEE_MASK_NOZONECHECKS = 0x00800000,
            SEE_MASK_NOQUERYCLASSSTORE = 0x01000000,
            SEE_MASK_WAITFORINPUTIDLE = 0x02000000,
            SEE_MASK_FLAG_LOG_USAGE = 0x04000000,
        }


        //指定进程以可视的方式启动  
        public enum ShowCommands : int
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            /// <summary>
            /// Several names are aliases: SW_NORMAL equals SW_SHOWNORMAL, SW_MAXIMIZE equals
            /// SW_SHOWMAXIMIZED, and SW_MAX equals SW_FORCEMINIMIZE.
            /// </summary>
            SW_NORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_MAXIMIZE = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9,
            SW_SHOWDEFAULT = 10,
            SW_FORCEMINIMIZE = 11,
            SW_MAX = 11
        }


        /// <summary>
        /// Takes the handle as an int, matching the ToInt32 values from OpenProcessOfHandle and
        /// from Process.Handle in KillAll.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "TerminateProcess")]
        static extern long TerminateProcess(int handle, int exitCode);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ShellExecute(
   IntPtr hwnd,
   string lpOperation,
   string lpFile,
    string lpParameters,
   string lpDirectory,
   ShowCommands nShowCmd);

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShellExecuteEx(ref Shellexecuteinfo lpExecInfo);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetProcessId(IntPtr hProcess);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        public static void OpenProcess(string exePath, string argument)
        {
            // Starts the file hidden and returns nothing, so the caller gets no handle, id or
            // error status.
            ProccessUtil.ShellExecute(System.IntPtr.Zero, string.Empty, exePath, argument, string.Empty, ProccessUtil.ShowCommands.SW_HIDE);
        }

        public static int OpenProcess(string exePath, string argument, bool isShow)
        {
            Shellexecuteinfo ExecInfo = new Shellexecuteinfo();

            ExecInfo.cbSize = Marshal.SizeOf(ExecInfo);
            ExecInfo.lpVerb = "open";
            ExecInfo.lpFile = exePath;
            ExecInfo.lpParameters = argument;
            ExecInfo.nShow = isShow ? (int)ShowCommands.SW_SHOWNORMAL : (int)ShowCommands.SW_HIDE;
            // Without this flag hProcess is not returned and GetProcessId has no handle to query.
            ExecInfo.fMask = (uint)ShellExecuteMaskFlags.SEE_MASK_NOCLOSEPROCESS;
            int iProcessId = 0;
            bool bResult = ShellExecuteEx(ref ExecInfo);
            if (bResult)
            {
                try
                {
                    // The handle from SEE_MASK_NOCLOSEPROCESS is closed once the id is read.
                    iProcessId = GetProcessId(ExecInfo.hProcess);
                    CloseHandle(ExecInfo.hProcess);
                }
                catch (Exception)
                {
                }
            }

            // 0 means the launch failed or the id could not be read.
            return iProcessId;
        }

        public static void OpenProcessOfHandle(string exePath, string argument, ref int processHandle, ref int processId)
        {
            Shellexecuteinfo ExecInfo = new Shellexecuteinfo();

            ExecInfo.cbSize = Marshal.SizeOf(ExecInfo);
            ExecInfo.lpVerb = "open";
            ExecInfo.lpFile = exePath;
            ExecInfo.lpParameters = argument;
            ExecInfo.nShow = (int)ShowCommands.SW_HIDE;
            ExecInfo.fMask = (uint)ShellExecuteMaskFlags.SEE_MASK_NOCLOSEPROCESS;
            bool bResult = ShellExecuteEx(ref ExecInfo);

            // Copied out before the success check; on success the handle stays open for the
            // caller, for example to pass to KillProccess.
            processHandle = ExecInfo.hProcess.ToInt32();

            if (bResult)
            {
                try
                {
                    processId = GetProcessId(ExecInfo.hProcess);
                }
                catch (Exception)
                {

                }
            }


        }

        public static void KillProccess(int handle)
        {
            // Ends the process at once with exit code 0, without letting it shut down on its own.
            ProccessUtil.TerminateProcess(handle, 0);
        }
    }
}
