using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PhotoSync
{
    /// <summary>
    /// Adds the Explorer context-menu entry "send to" for files and folders. Its command starts
    /// this program with -useOldInstance and the chosen path, so the running instance sends it.
    /// Writing under HKEY_CLASSES_ROOT needs administrator rights; failures are only logged.
    /// </summary>
    public class ContextMenuAdder
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("ContextMenuAdder");

        /// <summary>The entry's keys under HKEY_CLASSES_ROOT: all files, then folders.</summary>
        internal static readonly string[] Keys = { @"*\shell\melnobex", @"Directory\shell\melnobex" };

        public ContextMenuAdder()
        {
            foreach (string name in Keys)
            {
                try
                {
                    using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(name))
                    {
                        key.SetValue("", Strings.sendToPhotoSync);
                        using (RegistryKey command = key.CreateSubKey("command"))
                            command.SetValue("", "\"" + Application.ExecutablePath + "\" -useOldInstance \"%1\"");
                    }
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                        log.Error("Cannot add context menu entry " + name + ": " + ex.Message);
                }
            }
        }
    }
}
