// Stand-in for the Windows Firewall COM type library (NetFwTypeLib): declarations only, the members
// this program calls. The COM objects exist only on Windows, where PermissionChecker creates them
// by ProgID; elsewhere that creation fails and the program falls back as it already does.
// The interfaces are late-bound (IDispatch): each call goes by the DispId of netfw.idl, so the
// members left out and their order don't matter.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17, NET_FW_IP_PROTOCOL_ANY = 256 }
    public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL = 0, NET_FW_SCOPE_LOCAL_SUBNET = 1, NET_FW_SCOPE_CUSTOM = 2 }
    public enum NET_FW_IP_VERSION_ { NET_FW_IP_VERSION_V4 = 0, NET_FW_IP_VERSION_V6 = 1, NET_FW_IP_VERSION_ANY = 2 }
    public enum NET_FW_PROFILE_TYPE2_ { NET_FW_PROFILE2_DOMAIN = 1, NET_FW_PROFILE2_PRIVATE = 2, NET_FW_PROFILE2_PUBLIC = 4, NET_FW_PROFILE2_ALL = 2147483647 }
    public enum NET_FW_RULE_DIRECTION_ { NET_FW_RULE_DIR_IN = 1, NET_FW_RULE_DIR_OUT = 2 }
    public enum NET_FW_ACTION_ { NET_FW_ACTION_BLOCK = 0, NET_FW_ACTION_ALLOW = 1 }

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwMgr
    {
        [DispId(1)] INetFwPolicy LocalPolicy { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy
    {
        [DispId(1)] INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwProfile
    {
        [DispId(2)] bool FirewallEnabled { get; set; }
        [DispId(8)] INetFwOpenPorts GloballyOpenPorts { get; }
        [DispId(10)] INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    [ComImport, Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwOpenPorts : IEnumerable
    {
        [DispId(1)] int Count { get; }
        [DispId(2)] void Add(INetFwOpenPort port);
        [DispId(4)] INetFwOpenPort Item(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    }

    [ComImport, Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwOpenPort
    {
        [DispId(1)] string Name { get; set; }
        [DispId(2)] NET_FW_IP_VERSION_ IpVersion { get; set; }
        [DispId(3)] NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        [DispId(4)] int Port { get; set; }
        [DispId(5)] NET_FW_SCOPE_ Scope { get; set; }
    }

    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        [DispId(1)] int Count { get; }
        [DispId(2)] void Add(INetFwAuthorizedApplication app);
    }

    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplication
    {
        [DispId(1)] string Name { get; set; }
        [DispId(2)] string ProcessImageFileName { get; set; }
        [DispId(3)] NET_FW_IP_VERSION_ IpVersion { get; set; }
        [DispId(4)] NET_FW_SCOPE_ Scope { get; set; }
        [DispId(6)] bool Enabled { get; set; }
    }

    [ComImport, Guid("98325047-C671-4174-8D81-DEFCD3F03186"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy2
    {
        [DispId(1)] int CurrentProfileTypes { get; }
        [DispId(2), IndexerName("FirewallEnabled")] bool this[NET_FW_PROFILE_TYPE2_ profileType] { get; set; }
        [DispId(7)] INetFwRules Rules { get; }
    }

    [ComImport, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRules : IEnumerable
    {
        [DispId(2)] void Add(INetFwRule rule);
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwRule
    {
        [DispId(1)] string Name { get; set; }
        [DispId(5)] int Protocol { get; set; }
        [DispId(6)] string LocalPorts { get; set; }
        [DispId(11)] NET_FW_RULE_DIRECTION_ Direction { get; set; }
        [DispId(14)] bool Enabled { get; set; }
        [DispId(16)] int Profiles { get; set; }
        [DispId(18)] NET_FW_ACTION_ Action { get; set; }
    }
}
