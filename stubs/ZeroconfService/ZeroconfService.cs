// PENDING: minimal declarations, replaced by the working stand-in.
using System;
using System.Collections;
namespace ZeroconfService
{
    public enum DNSServiceErrorType { NoError = 0, Unknown = -65537, NoSuchName = -65538, NoMemory = -65539, BadParam = -65540, BadReference = -65541, BadState = -65542, BadFlags = -65543, Unsupported = -65544, NotInitialized = -65545, AlreadyRegistered = -65547, NameConflict = -65548, Invalid = -65549, Firewall = -65550, Incompatible = -65551, BadInterfaceIndex = -65552, Refused = -65553, NoSuchRecord = -65554, NoAuth = -65555, NoSuchKey = -65556, NATTraversal = -65557, DoubleNAT = -65558, BadTime = -65559, Timeout = -65568 }
    public class DNSServiceException : Exception { public DNSServiceErrorType ErrorType { get; } public DNSServiceException(string m, DNSServiceErrorType t) : base(m) { ErrorType = t; } }
    public sealed class NetService : IDisposable
    {
        public delegate void ServiceResolved(NetService service);
        public delegate void ServicePublished(NetService service);
        public delegate void ServiceNotPublished(NetService service, DNSServiceException exception);
        public NetService(string domain, string type, string name) { }
        public NetService(string domain, string type, string name, int port) { }
        public event ServiceResolved DidResolveService;
        public event ServicePublished DidPublishService;
        public event ServiceNotPublished DidNotPublishService;
        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Domain { get; private set; }
        public string HostName { get; private set; }
        public int Port { get; private set; }
        public IList Addresses { get; private set; }
        public byte[] TXTRecordData { get; set; }
        public static byte[] DataFromTXTRecordDictionary(IDictionary d) { return null; }
        public static IDictionary DictionaryFromTXTRecordData(byte[] d) { return null; }
        public void ResolveWithTimeout(int seconds) { }
        public void Publish() { }
        public void Stop() { }
        public void Dispose() { }
    }
    public sealed class NetServiceBrowser
    {
        public delegate void ServiceFound(NetServiceBrowser browser, NetService service, bool moreComing);
        public delegate void ServiceRemoved(NetServiceBrowser browser, NetService service, bool moreComing);
        public event ServiceFound DidFindService;
        public event ServiceRemoved DidRemoveService;
        public void SearchForService(string type, string domain) { }
        public void Stop() { }
    }
}
