using System;

namespace PhotoSync
{
    static class Util
    {
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        internal static extern bool IsUserAnAdmin();

        /// <summary>
        /// Auto charset lets the marshaller choose the ANSI or Unicode entry point to match the
        /// string type.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern uint FormatMessage(
            uint dwFlags, IntPtr lpSource,
            uint dwMessageId, uint dwLanguageId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] ref string lpBuffer,
            int nSize, IntPtr[] Arguments);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        internal static extern uint GetLastError();

        internal static string GetErrorMessage(uint errorCode)
        {
            int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            // Combined flags equal 0x1300: take the text from the system message table and leave
            // placeholders such as %1 unexpanded, so no argument array is needed.
            int dwFlags = FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_ALLOCATE_BUFFER;

            uint dwMessageId = errorCode;
            // Zero lets Windows pick the message language from its own default search order.
            uint dwLanguageId = 0;
            string outputBuffer = "";
            uint size = FormatMessage(
              (uint)dwFlags,
              IntPtr.Zero,
              dwMessageId,
              dwLanguageId,
              ref outputBuffer,
              512,
              null);
            
            return outputBuffer.ToString();
        }
    }
}
