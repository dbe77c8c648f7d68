/*
 * Shows the application version and a live summary of the machine's network addresses in an about
 * dialog. The constructor fills the labels from the localized strings and the assembly version and
 * renders the summary once as RTF. It then subscribes to system address-change notifications, so
 * AddressChangedCallback re-renders the summary through InterfaceSummary. That subscription is
 * removed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PhotoSync
{
    public partial class AboutForm : Form
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("AboutForm");

        public AboutForm()
        {
            InitializeComponent();

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            labelVersion.Text = "v" + assembly.GetName().Version.ToString();

            labelNetworkInfo.Text = global::PhotoSync.Strings.labelNetworkInfo;
            this.Text = global::PhotoSync.Strings.aboutPhotoSync;
            label1.Text = global::PhotoSync.Strings.Application;

            networkInterfaces.Rtf = InterfaceSummary();
            networkInterfaces.Select(0, 0); // move cursor to start of the textbox

            // NetworkAddressChanged is a static event; without the FormClosed unsubscribe below,
            // the handler would keep this form reachable and keep firing into a closed form's
            // controls.
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(AddressChangedCallback);
            this.FormClosed += (sender, e) => System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged -= AddressChangedCallback;
        }

        public void AddressChangedCallback(object sender, EventArgs e)
        {
            // The address-change event can arrive off the UI thread, so the update is posted to
            // the control's thread with BeginInvoke; on the UI thread it is applied directly.
            if (networkInterfaces.InvokeRequired)
            {
                networkInterfaces.BeginInvoke(new MethodInvoker(()=> {
                    networkInterfaces.Rtf = InterfaceSummary();
                    networkInterfaces.Select(0, 0); // move cursor to start of the textbox
                }));
            }
            else
            {
                networkInterfaces.Rtf = InterfaceSummary();
                networkInterfaces.Select(0, 0); // move cursor to start of the textbox
            }
        }

        public string InterfaceSummary()
        {
            try
            {
                System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                List<string> outputBuffer = new List<string>();
                // The RTF header opens a group that the final "}" closes; between them each listed
                // adapter adds a bold name line, a line with its addresses and the configured
                // port, and a blank paragraph.
                outputBuffer.Add("{\\rtf1\\ansi");
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
                {
                    if ((adapter.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up) &&
                        (adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback))
                    {
                        System.Net.NetworkInformation.IPInterfaceProperties properties = adapter.GetIPProperties();
                        List<string> ips = new List<string>();
                        foreach (System.Net.NetworkInformation.IPAddressInformation ip in properties.UnicastAddresses)
                        {
                          // Keeps every non-loopback address that is not IPv6, so an adapter with
                          // only IPv6 addresses yields an empty list and is left out below.
                          if (!System.Net.IPAddress.IsLoopback(ip.Address) && ip.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
                          {
                              ips.Add(ip.Address.ToString());
                          }
                        }
                        string ip_string = string.Join(",", ips.ToArray()).Trim();
                        if (ip_string.Length > 0)
                        {
                            outputBuffer.Add("\\b " + adapter.Name + "\\b0\\par");
                            outputBuffer.Add("\\b " + "IP" + "\\b0: " + ip_string + "  \\b " + "Port" + "\\b0: " + global::PhotoSync.Properties.Settings.Default.port + "\\par");
                            outputBuffer.Add("\\par");
                        }
                    }
                }
                outputBuffer.Add("}");
                return string.Join("", outputBuffer.ToArray());
            }
            catch (Exception ex)
            {
                // A failure while querying adapters is logged and yields an empty string instead
                // of RTF.
                if (log.IsErrorEnabled)
                {
                    log.Error("Error determining network interfaces: " + ex.Message);
                }
                return "";
            }
        }
    }
}
