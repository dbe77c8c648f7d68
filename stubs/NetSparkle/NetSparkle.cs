// Stand-in for the NetSparkle update service, written from the calls in PhotoSync.cs. It reads an
// RSS-like appcast whose items carry a version (an enclosure's "version" attribute, in any
// namespace), takes the newest item and compares it with the version of the program that
// created the Sparkle. MELNOBEX_APPCAST, when set, names the appcast instead of the given
// address: a file path or any URL WebRequest can read.
//   <rss><channel><item><title>1.1</title><enclosure url="..." sparkle:version="1.1.0.0" /></item></channel></rss>
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AppLimit.NetSparkle
{
    /// <summary>The installed program's version.</summary>
    public class NetSparkleConfiguration
    {
        public Version InstalledVersion { get; set; }
    }

    /// <summary>An appcast item's version.</summary>
    public class NetSparkleAppCastItem
    {
        public string Version { get; set; }
    }

    public class Sparkle
    {
        public const string AppcastVariable = "MELNOBEX_APPCAST";
        private static readonly TimeSpan LoopInterval = TimeSpan.FromHours(24);

        private readonly string appcastUrl;
        private readonly AssemblyName program;
        private readonly SynchronizationContext uiContext;
        private readonly object noticeLock = new object();
        private string noticeShown; // version whose notice is open now

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Sparkle(string appcastUrl)
        {
            string appcastOverride = Environment.GetEnvironmentVariable(AppcastVariable);
            this.appcastUrl = string.IsNullOrEmpty(appcastOverride) ? appcastUrl : appcastOverride;
            program = Assembly.GetCallingAssembly().GetName();
            uiContext = SynchronizationContext.Current;
        }

        public bool ShowDiagnosticWindow { get; set; }
        public Icon ApplicationWindowIcon { get; set; }
        public Image ApplicationIcon { get; set; }

        /// <summary>
        /// Checks on a background thread, first at once only when forceInitialCheck is set (an
        /// initial check that is not forced is left to the program's own start-up option), then
        /// every 24 hours; a newer version is told of on the thread that created the Sparkle.
        /// Failures are written to stderr and the loop goes on.
        /// </summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck)
        {
            Thread loop = new Thread(() =>
            {
                bool check = forceInitialCheck;
                while (true)
                {
                    if (check)
                    {
                        try
                        {
                            NetSparkleAppCastItem latest;
                            if (IsUpdateRequired(GetApplicationConfig(), out latest))
                            {
                                if (uiContext != null)
                                    uiContext.Post(state => ShowUpdateNeededUI(latest), null);
                                else
                                    ShowUpdateNeededUI(latest);
                            }
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("Update check: " + e.Message);
                        }
                    }
                    check = true;
                    Thread.Sleep(LoopInterval);
                }
            });
            loop.IsBackground = true;
            loop.Start();
        }

        public NetSparkleConfiguration GetApplicationConfig()
        {
            return new NetSparkleConfiguration { InstalledVersion = program.Version };
        }

        /// <summary>
        /// Reads the appcast (throws when it cannot be read); true when its newest item is newer
        /// than the installed version. latestVersion is the newest item, or null without items.
        /// </summary>
        public bool IsUpdateRequired(NetSparkleConfiguration config, out NetSparkleAppCastItem latestVersion)
        {
            latestVersion = ReadAppcast()
                .Where(item => item.Version != null)
                .OrderByDescending(item => new Version(item.Version))
                .FirstOrDefault();
            return latestVersion != null && new Version(latestVersion.Version) > config.InstalledVersion;
        }

        /// <summary>
        /// Tells of the newer version in a message box; while that notice is open, a second one
        /// for the same version is not shown.
        /// </summary>
        public void ShowUpdateNeededUI(NetSparkleAppCastItem item)
        {
            lock (noticeLock)
            {
                if (noticeShown == item.Version)
                    return;
                noticeShown = item.Version;
            }
            try
            {
                string text = String.Format("Version {0} of {1} is available (installed: {2}).", item.Version, program.Name, program.Version);
                MessageBox.Show(text, program.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                lock (noticeLock)
                    noticeShown = null;
            }
        }

        private NetSparkleAppCastItem[] ReadAppcast()
        {
            Uri uri;
            if (!Uri.TryCreate(appcastUrl, UriKind.Absolute, out uri))
                uri = new Uri(Path.GetFullPath(appcastUrl));

            WebRequest request = WebRequest.Create(uri);
            request.Timeout = 10000;
            XDocument doc;
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
                doc = XDocument.Load(stream);

            return doc.Descendants("item").Select(item =>
            {
                XElement enclosure = item.Element("enclosure");
                XAttribute version = enclosure == null ? null : enclosure.Attributes().FirstOrDefault(a => a.Name.LocalName == "version");
                return new NetSparkleAppCastItem { Version = version == null ? null : version.Value };
            }).ToArray();
        }
    }
}
