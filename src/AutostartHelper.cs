/*
 * Turns launching at logon on and off by managing a named value under the Windows Run registry
 * key. That value holds the path to start and is kept either for the current user or, with global
 * set, machine-wide under HKEY_LOCAL_MACHINE. Writes and deletes log registry errors and swallow
 * them, so callers can confirm the result with IsAutoStartEnabled.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PhotoSync
{
    class AutostartHelper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("AutostartHelper");
        const string RUN_LOCATION = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// An existing value under keyName is overwritten. Writing under HKEY_LOCAL_MACHINE usually
        /// needs elevated rights; without them the exception is logged and nothing is written.
        /// </summary>
        public static void SetAutoStart(string keyName, string assemblyLocation, bool global=false)
        {
            if (global) {
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RUN_LOCATION))
                        key.SetValue(keyName, assemblyLocation);
                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(@"Cannot create/open registry subkey Software\Microsoft\Windows\CurrentVersion\Run: " + ex.Message);
                    }
                }
            }
            else
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                        key.SetValue(keyName, assemblyLocation);

                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(@"Cannot create/open registry subkey Software\Microsoft\Windows\CurrentVersion\Run: " + ex.Message);
                    }
                }
            }
        }
        

        /// <summary>
        /// True only when the value exists and equals assemblyLocation exactly; the comparison is
        /// case-sensitive, so "C:\App\a.exe" against a stored "c:\app\a.exe" gives false. A missing
        /// Run key or value also gives false.
        /// </summary>
        public static bool IsAutoStartEnabled(string keyName, string assemblyLocation, bool global=false)
        {
            RegistryKey key = null;
            if (global) { 
                // OpenSubKey opens the key read-only and returns null when it does not exist,
                // which the check below turns into false.
                key = Registry.LocalMachine.OpenSubKey(RUN_LOCATION);
            }
            else
            {
                key = Registry.CurrentUser.OpenSubKey(RUN_LOCATION);
            }
            if (key == null)
            {
                return false;
            }
            string value = (string)key.GetValue(keyName);
            key.Close();
            if (value == null)
            { 
                return false;
            }

            return (value == assemblyLocation);
        }

        public static void UnSetAutoStart(string keyName, bool global = false)
        {
            if (global)
            {
                try
                {
                    // CreateSubKey creates the Run key if absent; DeleteValue throws for a missing
                    // name, so it is only called when the value exists, and removing an absent
                    // entry does nothing.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RUN_LOCATION))
                        if (key.GetValue(keyName) != null)
                            key.DeleteValue(keyName);

                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(@"Cannot delete registry subkey Software\Microsoft\Windows\CurrentVersion\Run: " + ex.Message);
                    }
                }
            }
            else
            {
                try
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_LOCATION))
                        if (key.GetValue(keyName) != null)
                            key.DeleteValue(keyName);

                }
                catch (Exception ex)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(@"Cannot delete registry subkey Software\Microsoft\Windows\CurrentVersion\Run: " + ex.Message);
                    }
                }
            }
        }
    }
}
