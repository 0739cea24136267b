using System;
using System.Runtime.InteropServices;

namespace pelretix.Libs.WinApi
{
    /// <summary>
    /// shell32.dll, as the Windows API declares it.
    /// </summary>
    public class Shell32
    {
        public enum FOFunc : uint
        {
            FO_DELETE = 0x0003,
        }

        [Flags]
        public enum FOFlags : ushort
        {
            FOF_ALLOWUNDO = 0x0040,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FOFunc wFunc;
            // Both lists are of names, each ended by "\0", with one more "\0" at the end.
            public String pFrom;
            public String pTo;
            public FOFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public Boolean fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public String lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern Int32 SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);
    }
}
