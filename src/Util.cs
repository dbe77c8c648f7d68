/*
 * Wraps Win32 calls that report whether the user is an administrator, read the error kept by
 * imports marked SetLastError, and turn an error code into system message text. FormatMessage is
 * itself marked SetLastError, so GetLastError must be read before GetErrorMessage runs.
 */
using System;

namespace PhotoSync
{
    static class Util
    {
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        internal static extern bool IsUserAnAdmin();

        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern uint FormatMessage(
            uint dwFlags, IntPtr lpSource,
            uint dwMessageId, uint dwLanguageId, ref IntPtr lpBuffer,
            int nSize, IntPtr[] Arguments);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>The error kept from the last import with SetLastError, which the runtime's calls leave alone.</summary>
        internal static uint GetLastError()
        {
            return (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
        }

        internal static string GetErrorMessage(uint errorCode)
        {
            int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            // Takes the text from the system message table, leaves any %1-style inserts
            // unexpanded, and lets the system allocate the buffer.
            int dwFlags = FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_ALLOCATE_BUFFER;

            uint dwMessageId = errorCode;
            // Zero lets the system pick the language through its own lookup order.
            uint dwLanguageId = 0;
            // With FORMAT_MESSAGE_ALLOCATE_BUFFER the system allocates the text with LocalAlloc
            // and returns its address, which LocalFree releases once the text is copied.
            IntPtr outputBuffer = IntPtr.Zero;
            // With ALLOCATE_BUFFER, 512 is the minimum number of characters to allocate rather
            // than a cap.
            uint size = FormatMessage(
              (uint)dwFlags,
              IntPtr.Zero,
              dwMessageId,
              dwLanguageId,
              ref outputBuffer,
              512,
              null);
            // If the code is unknown, outputBuffer stays zero, so the message comes back null.
            string message = System.Runtime.InteropServices.Marshal.PtrToStringAuto(outputBuffer);
            LocalFree(outputBuffer);
            return message;
        }
    }
}
