/*
 * Checks whether the Windows Firewall is on and, if it is, adds an inbound TCP opening for
 * Settings.Default.port under the name Strings.Application. Firewall COM objects are created fresh
 * on each call and never cached. The OS major version picks the API: below 6 uses INetFwMgr open
 * ports, otherwise INetFwPolicy2 rules. Failures are logged and turned into false or null instead
 * of being thrown.
 */
using log4net;
using NetFwTypeLib;
using System;
using System.Diagnostics;
using System.Management;
using System.Linq;
using PhotoSync.Properties;

namespace PhotoSync
{
    internal class PermissionChecker
    {
        /// <summary>
        /// CLSID that GetFirewallManager turns into a COM type and casts to INetFwMgr.
        /// </summary>
        private const string CLSID_FIREWALL_MANAGER = "{304CE942-6E39-40D8-943A-B913C40C9CD4}";
        /// <summary>
        /// ProgIDs of the objects that AuthorizeApplication and the older-Windows branch of
        /// GloballyOpenPort fill in and register.
        /// </summary>
        private const string PROGID_AUTHORIZED_APPLICATION = "HNetCfg.FwAuthorizedApplication";
        private const string PROGID_OPEN_PORT = "HNetCfg.FWOpenPort";
        private static readonly ILog log = LogManager.GetLogger("PermissionChecker");

        /// <summary>
        /// Opens the port as soon as an instance exists; any exception is logged and dropped, so
        /// construction never shows whether the port was opened.
        /// </summary>
        public PermissionChecker()
        {
            try
            {
                openFirewallPorts();
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("An error occured trying to open the PhotoSync ports in the firewall: " + e.Message);
                }
            }
        }

        /// <summary>
        /// True for major versions below 6, e.g. 5.1 gives true and 6.1 gives false; this one check
        /// chooses the INetFwMgr path over the INetFwPolicy2 path throughout the class.
        /// </summary>
        public static bool isWinXP()
        {
            if (System.Environment.OSVersion.Version.Major < 6)
            {
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// If the ProgID is not registered, GetTypeFromProgID yields null and CreateInstance
        /// throws, which ends here as a logged null; callers use the result inside their own try
        /// blocks, where a null surfaces as an exception.
        /// </summary>
        private static INetFwPolicy2 getCurrPolicy()
        {
            Type netFwPolicyType = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
            try
            {
                return (INetFwPolicy2)(Activator.CreateInstance(netFwPolicyType));
            }
            catch (Exception e)
            {
                if (log.IsErrorEnabled)
                {
                    log.Error("Cannot get current policy: " + e.Message);
                }
            }

            return null;


        }

        /// <summary>
        /// Gives null both when creation throws and when the object does not implement INetFwMgr,
        /// because of the as-cast.
        /// </summary>
        public static INetFwMgr GetFirewallManager()
        {
            Type objectType = Type.GetTypeFromCLSID(new Guid(CLSID_FIREWALL_MANAGER));
            try
            {
                return Activator.CreateInstance(objectType) as INetFwMgr;
            } catch(Exception e) {
                if (log.IsErrorEnabled)
                {
                    log.Error("Cannot get Firewall Manager: " + e.Message);
                }
            }

            return null;
        }

        public static bool IsWindowsFirewallOn
        {
            get
            {
                bool result;
                try
                {
                    result = false;
                    var isOlderWindows = isWinXP();
                    if (isOlderWindows)
                    {
                        Type netFwMgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                        result = ((INetFwMgr)(Activator.CreateInstance(netFwMgrType))).LocalPolicy.CurrentProfile.FirewallEnabled;
                    }
                    else
                    {
                        INetFwPolicy2 currPolicy = getCurrPolicy();
                        // The firewall counts as on when any of the three profiles is enabled,
                        // e.g. domain off, private off, public on gives true.
                        result = currPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN] | currPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC] | currPolicy[NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE];                        
                    }
                    
                } catch (Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("Cannot check if the firewall is enabled. Assuming that the firewall service is not running at all: " + e.Message);
                    }
                    // Reporting off here makes openFirewallPorts skip opening the port when the
                    // state cannot be read.
                    result = false;
                }

                return result;
            }
            set
            {

                try
                {
                    var isOlderWindows = isWinXP();
                    if (isOlderWindows)
                    {
                        Type netFwMgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                        ((INetFwMgr)(Activator.CreateInstance(netFwMgrType))).LocalPolicy.CurrentProfile.FirewallEnabled = value;
                    }
                    else
                    {
                        INetFwPolicy2 currPolicy = getCurrPolicy();
                        // The current profile types are cast to the profile enum and used as the
                        // index, so only that value is written, not each of the three profiles the
                        // getter reads.
                        NET_FW_PROFILE_TYPE2_ currentProfil = (NET_FW_PROFILE_TYPE2_)currPolicy.CurrentProfileTypes;
                        currPolicy[currentProfil] = value;
                    }
                } catch (Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("Cannot check if the firewall is enabled. Assuming that the firewall service is not running at all: " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The firewall state is read twice, once for the debug line and once for the decision, and
        /// each read creates new COM objects; with the firewall off nothing is added.
        /// </summary>
        public void openFirewallPorts()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(String.Format("Windows firewall is {0}", IsWindowsFirewallOn ? "on": "off"));
            }
            if (IsWindowsFirewallOn)
            {
                INetFwOpenPort port = null;
                try
                {
                    // The Count check keeps Item from running on an empty collection; a failed
                    // lookup or a null manager ends in the catch and leaves port null, which the
                    // next step treats as not yet opened.
                    if (GetFirewallManager().LocalPolicy.CurrentProfile.GloballyOpenPorts.Count > 0)
                    {
                        port = GetFirewallManager().LocalPolicy.CurrentProfile.GloballyOpenPorts.Item(Settings.Default.port, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
                    }
                }
                catch (Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("Error opening communication port for TCP: " + e.Message);
                    }
                }

                // An opening is added unless one exists on this port with exactly the
                // application's name; the same port under another name still gets a new entry.
                if (port == null || port.Name != Strings.Application)
                {
                    // TCP
                    GloballyOpenPort(
                            Strings.Application,
                            Settings.Default.port,
                            NET_FW_SCOPE_.NET_FW_SCOPE_ALL,
                            NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                            NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY
                    );
                }

            }
        }


        /// <summary>
        /// Returns true only when Add completed; a missing manager or any exception gives false.
        /// </summary>
        public bool AuthorizeApplication(string title, string applicationPath, NET_FW_SCOPE_ scope, NET_FW_IP_VERSION_ ipVersion)
        {
            INetFwMgr manager = GetFirewallManager();
            if (manager != null)
            {
                try
                {
                    INetFwAuthorizedApplication app = Activator.CreateInstance(Type.GetTypeFromProgID(PROGID_AUTHORIZED_APPLICATION)) as INetFwAuthorizedApplication;
                    app.Name = title;
                    app.ProcessImageFileName = applicationPath;
                    app.Scope = scope;
                    app.IpVersion = ipVersion;
                    app.Enabled = true;
                    manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(app);
                }
                catch(Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error(e.Message);
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null manager returns false before the version check, so the newer-Windows path also
        /// needs the INetFwMgr object.
        /// </summary>
        public bool GloballyOpenPort(string title, int portNo, NET_FW_SCOPE_ scope, NET_FW_IP_PROTOCOL_ protocol, NET_FW_IP_VERSION_ ipVersion)
        {
            INetFwMgr manager = GetFirewallManager();
            if (manager != null)
            {
                try
                {
                    if (isWinXP())
                    {
                        INetFwOpenPort openPort = Activator.CreateInstance(Type.GetTypeFromProgID(PROGID_OPEN_PORT)) as INetFwOpenPort;
                        openPort.Name = title;
                        openPort.Port = portNo;
                        openPort.Scope = scope;
                        openPort.Protocol = protocol;
                        openPort.IpVersion = ipVersion;
                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Before Number of open ports = " + manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Count + ":" + manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.ToString());
                        }

                        // This catch returns false for a failed Add alone; errors while building
                        // the object reach the outer catch.
                        try
                        {
                            manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(openPort);
                        }
                        catch (Exception e)
                        {
                            if (log.IsErrorEnabled)
                            {
                                log.Error(e.Message);
                            }
                            return false;
                        }

                        if (log.IsInfoEnabled)
                        {
                            log.Info("Elevation process: Number of open ports = " + manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Count);
                        }
                        return true;
                    }

                    // Newer Windows: one inbound allow rule for the domain, private and public
                    // profiles at once, whichever is current.
                    try
                    {
                        INetFwPolicy2 currPolicy = getCurrPolicy();
                        INetFwRule newRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwRule"));
                        newRule.Name = title;
                        // The protocol enum's numeric value is the IP protocol number the rule
                        // takes, e.g. TCP is 6; the port goes in as decimal text, so 8080 becomes
                        // "8080".
                        newRule.Protocol = (int)protocol;
                        newRule.LocalPorts = portNo.ToString();
                        newRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                        newRule.Enabled = true;
                        newRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        newRule.Profiles = (int)(NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN | NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE | NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC);
                        currPolicy.Rules.Add(newRule);
                    } catch (Exception e)
                    {
                        if (log.IsErrorEnabled)
                        {
                            log.Error(e.Message);
                        }
                        return false;
                    }

                    return true;
                }
                catch(Exception e)
                {
                    if (log.IsErrorEnabled)
                    {
                        log.Error("Error opening ports: " + e.Message);
                    }
                    return false;
                }
            }
            return false;
        }


    }
}
