using System;
using System.IO;
using System.Text;

namespace PhotoSync
{
    /// <summary>
    /// Reads the target path out of a Windows shortcut (.lnk) file: the LinkInfo block's local
    /// base path or network share name, followed by its common path suffix.
    /// </summary>
    public static class ShortcutParser
    {
        /// <summary>The shortcut's target path, or null when the file holds no LinkInfo block.</summary>
        public static string ResolveShortcut(string lnkPath)
        {
            byte[] lnk = File.ReadAllBytes(lnkPath);
            int linkFlags = BitConverter.ToInt32(lnk, 20);
            // The LinkInfo block follows the 76-byte header and the optional item ID list.
            int info = 0x4C;
            if ((linkFlags & 1) != 0)
            {
                info += 2 + BitConverter.ToUInt16(lnk, info);
            }
            if ((linkFlags & 2) == 0)
            {
                return null;
            }
            int infoFlags = Field(lnk, info, 8);
            // A header of 0x24 bytes or more adds Unicode copies of the path and suffix.
            bool unicode = Field(lnk, info, 4) >= 0x24;
            string suffix = unicode ? Text(lnk, info + Field(lnk, info, 32), true) : Text(lnk, info + Field(lnk, info, 24), false);
            if ((infoFlags & 1) != 0)
            {
                return (unicode ? Text(lnk, info + Field(lnk, info, 28), true) : Text(lnk, info + Field(lnk, info, 16), false)) + suffix;
            }
            int network = info + Field(lnk, info, 20);
            string share = Text(lnk, network + Field(lnk, network, 8), false);
            return suffix.Length > 0 ? share + "\\" + suffix : share;
        }

        private static int Field(byte[] lnk, int block, int offset)
        {
            return BitConverter.ToInt32(lnk, block + offset);
        }

        /// <summary>A zero-terminated string: UTF-16 or the system code page.</summary>
        private static string Text(byte[] lnk, int start, bool unicode)
        {
            int end = start;
            while (unicode ? (lnk[end] | lnk[end + 1]) != 0 : lnk[end] != 0)
            {
                end += unicode ? 2 : 1;
            }
            return (unicode ? Encoding.Unicode : Encoding.Default).GetString(lnk, start, end - start);
        }
    }
}
