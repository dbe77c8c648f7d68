// Stand-in for the ZeroconfService wrapper of the Bonjour service, written from the program's calls.
// There is no mDNS daemon here and nothing may leave this machine, so a published service is one
// file in a folder shared by the processes of this machine (MELNOBEX_ZEROCONF_DIR, by default
// "melnobex-zeroconf" in the temp folder); a browser polls that folder, a resolve reads the file and
// gives 127.0.0.1 with the service's port. A file whose publishing process has ended counts as gone.
// Events are raised through the SynchronizationContext of the thread that made the object (the UI
// thread of a form), or on the calling or timer thread when that thread has none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ZeroconfService
{
    public enum DNSServiceErrorType { NoError = 0, Unknown = -65537, NoSuchName = -65538, NoMemory = -65539, BadParam = -65540, BadReference = -65541, BadState = -65542, BadFlags = -65543, Unsupported = -65544, NotInitialized = -65545, AlreadyRegistered = -65547, NameConflict = -65548, Invalid = -65549, Firewall = -65550, Incompatible = -65551, BadInterfaceIndex = -65552, Refused = -65553, NoSuchRecord = -65554, NoAuth = -65555, NoSuchKey = -65556, NATTraversal = -65557, DoubleNAT = -65558, BadTime = -65559, Timeout = -65568 }

    public class DNSServiceException : Exception
    {
        public DNSServiceErrorType ErrorType { get; }
        public DNSServiceException(string message, DNSServiceErrorType errorType) : base(message) { ErrorType = errorType; }
    }

    /// <summary>The shared folder: one "*.service" file of key=value lines per published service.</summary>
    internal static class ServiceFolder
    {
        public static string Dir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("MELNOBEX_ZEROCONF_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "melnobex-zeroconf") : dir;
            }
        }

        /// <summary>Creates the folder if needed; a folder that cannot be had is a daemon that does not run.</summary>
        public static void Open(string dir)
        {
            try { Directory.CreateDirectory(dir); }
            catch (Exception e) { throw new DNSServiceException("Bonjour service not reachable: " + e.Message, DNSServiceErrorType.NotInitialized); }
        }

        public static string Type(string type) { return type.EndsWith(".") ? type : type + "."; }

        public static string Domain(string domain) { return string.IsNullOrEmpty(domain) ? "local." : Type(domain); }

        public static string FileFor(string dir, string name, string type, string domain)
        {
            return Path.Combine(dir, Uri.EscapeDataString(name + "." + type + domain) + ".service");
        }

        /// <summary>The file's fields; null when it is missing or its publisher has ended.</summary>
        public static Dictionary<string, string> Read(string file)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    fields[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
                Process.GetProcessById(int.Parse(fields["pid"])).Dispose();
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
            catch (ArgumentException) { return null; }
            return fields;
        }

        /// <summary>Writes a temporary file and renames it, so readers never see half a file.</summary>
        public static void Write(string file, string text)
        {
            string temp = file + "." + Process.GetCurrentProcess().Id + ".tmp";
            File.WriteAllText(temp, text);
            if (File.Exists(file))
                File.Replace(temp, file, null);
            else
                File.Move(temp, file);
        }

        public static void Raise(SynchronizationContext context, Action raise)
        {
            if (context == null)
            {
                raise();
                return;
            }
            try { context.Post(state => raise(), null); }
            catch (Exception) { } // the form that made the object is gone
        }
    }

    public sealed class NetService : IDisposable
    {
        public delegate void ServiceResolved(NetService service);
        public delegate void ServicePublished(NetService service);
        public delegate void ServiceNotPublished(NetService service, DNSServiceException exception);

        public event ServiceResolved DidResolveService;
        public event ServicePublished DidPublishService;
        public event ServiceNotPublished DidNotPublishService;

        /// <summary>Services this process publishes; withdrawn when the process exits.</summary>
        private static readonly List<NetService> published = new List<NetService>();

        private readonly SynchronizationContext context;
        private readonly string dir;
        private string file;
        private string id;
        private byte[] txtRecord = new byte[0];
        private Timer resolveTimer;

        static NetService()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                foreach (NetService service in published.ToArray())
                    service.Stop();
            };
        }

        /// <summary>A service to resolve.</summary>
        public NetService(string domain, string type, string name) : this(domain, type, name, 0) { }

        /// <summary>A service to publish; a null domain is the default one.</summary>
        public NetService(string domain, string type, string name, int port)
            : this(domain, type, name, port, SynchronizationContext.Current, ServiceFolder.Dir) { }

        internal NetService(string domain, string type, string name, int port, SynchronizationContext context, string dir)
        {
            Domain = domain;
            Type = type;
            Name = name;
            Port = port;
            this.context = context;
            this.dir = dir;
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Domain { get; private set; }
        public string HostName { get; private set; }
        public int Port { get; private set; }
        public IList Addresses { get; private set; }

        /// <summary>Setting it on a published service updates the record browsers resolve.</summary>
        public byte[] TXTRecordData
        {
            get { return txtRecord; }
            set
            {
                lock (this)
                {
                    txtRecord = value;
                    if (file != null)
                        WriteFile();
                }
            }
        }

        /// <summary>
        /// Tells whether the Bonjour service can be reached: the stand-in's folder, or
        /// DNSServiceException when it cannot be had.
        /// </summary>
        public static string DaemonVersion
        {
            get
            {
                string dir = ServiceFolder.Dir;
                ServiceFolder.Open(dir);
                return "folder " + dir;
            }
        }

        /// <summary>For each entry a length byte, then key=value in UTF-8.</summary>
        public static byte[] DataFromTXTRecordDictionary(IDictionary record)
        {
            MemoryStream data = new MemoryStream();
            foreach (DictionaryEntry entry in record)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(entry.Key + "=" + entry.Value);
                if (bytes.Length > 255)
                    throw new ArgumentException("TXT record entry longer than 255 bytes: " + entry.Key);
                data.WriteByte((byte)bytes.Length);
                data.Write(bytes, 0, bytes.Length);
            }
            return data.ToArray();
        }

        /// <summary>Key to string value; a key without "=" has a null value.</summary>
        public static IDictionary DictionaryFromTXTRecordData(byte[] data)
        {
            Hashtable record = new Hashtable();
            for (int i = 0; i < data.Length; i += 1 + data[i])
            {
                string entry = Encoding.UTF8.GetString(data, i + 1, data[i]);
                int eq = entry.IndexOf('=');
                if (eq < 0 && entry.Length > 0)
                    record[entry] = null;
                else if (eq > 0)
                    record[entry.Substring(0, eq)] = entry.Substring(eq + 1);
            }
            return record;
        }

        /// <summary>
        /// Registers the service in the folder, renamed "name (2)", "name (3)", ... when another
        /// live service holds the name, then raises DidPublishService; DidNotPublishService when
        /// the folder cannot be had.
        /// </summary>
        public void Publish()
        {
            try
            {
                ServiceFolder.Open(dir);
                lock (this)
                {
                    Type = ServiceFolder.Type(Type);
                    Domain = ServiceFolder.Domain(Domain);
                    string name = Name;
                    for (int n = 2; ServiceFolder.Read(ServiceFolder.FileFor(dir, name, Type, Domain)) != null; n++)
                        name = Name + " (" + n + ")";
                    Name = name;
                    HostName = Environment.MachineName + "." + Domain;
                    file = ServiceFolder.FileFor(dir, Name, Type, Domain);
                    id = Guid.NewGuid().ToString("N");
                    WriteFile();
                }
                lock (published)
                    published.Add(this);
            }
            catch (Exception e)
            {
                DNSServiceException error = e as DNSServiceException ?? new DNSServiceException(e.Message, DNSServiceErrorType.Unknown);
                ServiceFolder.Raise(context, () => DidNotPublishService?.Invoke(this, error));
                return;
            }
            ServiceFolder.Raise(context, () => DidPublishService?.Invoke(this));
        }

        private void WriteFile()
        {
            ServiceFolder.Write(file, "id=" + id + "\npid=" + Process.GetCurrentProcess().Id + "\nname=" + Name
                + "\ntype=" + Type + "\ndomain=" + Domain + "\nhost=" + Environment.MachineName
                + "\nport=" + Port + "\ntxt=" + Convert.ToBase64String(txtRecord) + "\n");
        }

        /// <summary>
        /// Looks for the service in the folder until it is there or the time is up; raises
        /// DidResolveService once when found.
        /// </summary>
        public void ResolveWithTimeout(int seconds)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(seconds);
            lock (this)
            {
                if (resolveTimer != null)
                    resolveTimer.Dispose();
                resolveTimer = new Timer(state => TryResolve(deadline), null, 0, Timeout.Infinite);
            }
        }

        private void TryResolve(DateTime deadline)
        {
            Dictionary<string, string> fields = ServiceFolder.Read(ServiceFolder.FileFor(dir, Name, ServiceFolder.Type(Type), ServiceFolder.Domain(Domain)));
            lock (this)
            {
                if (resolveTimer == null)
                    return;
                if (fields == null && DateTime.UtcNow < deadline)
                {
                    resolveTimer.Change(200, Timeout.Infinite);
                    return;
                }
                resolveTimer.Dispose();
                resolveTimer = null;
                if (fields == null)
                    return;
                HostName = fields["host"] + "." + ServiceFolder.Domain(Domain);
                Port = int.Parse(fields["port"]);
                Addresses = new ArrayList { new IPEndPoint(IPAddress.Loopback, Port) };
                txtRecord = Convert.FromBase64String(fields["txt"]);
            }
            ServiceFolder.Raise(context, () => DidResolveService?.Invoke(this));
        }

        /// <summary>Withdraws a published service and ends a resolve.</summary>
        public void Stop()
        {
            lock (this)
            {
                if (resolveTimer != null)
                {
                    resolveTimer.Dispose();
                    resolveTimer = null;
                }
                if (file != null)
                {
                    try { File.Delete(file); }
                    catch (IOException) { } // the folder went away with it
                    file = null;
                }
            }
            lock (published)
                published.Remove(this);
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public sealed class NetServiceBrowser
    {
        public delegate void ServiceFound(NetServiceBrowser browser, NetService service, bool moreComing);
        public delegate void ServiceRemoved(NetServiceBrowser browser, NetService service, bool moreComing);

        public event ServiceFound DidFindService;
        public event ServiceRemoved DidRemoveService;

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly string dir = ServiceFolder.Dir;
        /// <summary>Services found and not yet removed, by publish id.</summary>
        private readonly Dictionary<string, NetService> found = new Dictionary<string, NetService>();
        private string type;
        private string domain;
        private Timer timer;
        private volatile bool searching;

        /// <summary>
        /// Watches the folder for services of the type; "" is the default domain. Throws
        /// DNSServiceException when the folder cannot be had.
        /// </summary>
        public void SearchForService(string type, string domain)
        {
            ServiceFolder.Open(dir);
            lock (this)
            {
                this.type = ServiceFolder.Type(type);
                this.domain = ServiceFolder.Domain(domain);
                searching = true;
                timer = new Timer(state => Poll(), null, 0, Timeout.Infinite);
            }
        }

        /// <summary>Raises DidFindService for each new service and DidRemoveService for each one gone.</summary>
        private void Poll()
        {
            Dictionary<string, Dictionary<string, string>> now = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                foreach (string file in Directory.GetFiles(dir, "*.service"))
                {
                    Dictionary<string, string> fields = ServiceFolder.Read(file);
                    if (fields != null && fields["type"] == type && fields["domain"] == domain)
                        now[fields["id"]] = fields;
                }
            }
            catch (IOException) { } // the folder is gone: so are its services
            List<NetService> removed = new List<NetService>();
            List<NetService> added = new List<NetService>();
            lock (this)
            {
                if (!searching)
                    return;
                foreach (KeyValuePair<string, NetService> entry in found)
                    if (!now.ContainsKey(entry.Key))
                        removed.Add(entry.Value);
                foreach (KeyValuePair<string, Dictionary<string, string>> entry in now)
                    if (!found.ContainsKey(entry.Key))
                    {
                        NetService service = new NetService(domain, type, entry.Value["name"], 0, context, dir);
                        found[entry.Key] = service;
                        added.Add(service);
                    }
                foreach (string id in new List<string>(found.Keys))
                    if (!now.ContainsKey(id))
                        found.Remove(id);
                timer.Change(250, Timeout.Infinite);
            }
            for (int i = 0; i < removed.Count; i++)
            {
                NetService service = removed[i];
                bool moreComing = i < removed.Count - 1 || added.Count > 0;
                ServiceFolder.Raise(context, () => { if (searching) DidRemoveService?.Invoke(this, service, moreComing); });
            }
            for (int i = 0; i < added.Count; i++)
            {
                NetService service = added[i];
                bool moreComing = i < added.Count - 1;
                ServiceFolder.Raise(context, () => { if (searching) DidFindService?.Invoke(this, service, moreComing); });
            }
        }

        /// <summary>Ends the search; no event comes after it.</summary>
        public void Stop()
        {
            lock (this)
            {
                searching = false;
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }
    }
}
