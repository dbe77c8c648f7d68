using System;
using Microsoft.Win32;

namespace PhotoSync
{
    /// <summary>
    /// Removes the context-menu entries ContextMenuAdder writes; missing entries are no error.
    /// Failures are only logged.
    /// </summary>
    public class ContextMenuRemover
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("ContextMenuRemover");

        public ContextMenuRemover()
        {
            foreach (string name in ContextMenuAdder.Keys)
            {
                try
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(name, false);
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                        log.Error("Cannot remove context menu entry " + name + ": " + ex.Message);
                }
            }
        }
    }
}
