// Stand-in for the Network List Manager COM type library (NETWORKLIST): declarations only, the
// members PhotoSync.checkNetworkType calls. The COM class exists only on Windows.
// The interfaces are late-bound (IDispatch) and carry no DispIds, so each call goes by its name
// and the members left out and their order don't matter.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
    public enum NLM_ENUM_NETWORK { NLM_ENUM_NETWORK_CONNECTED = 1, NLM_ENUM_NETWORK_DISCONNECTED = 2, NLM_ENUM_NETWORK_ALL = 3 }
    public enum NLM_NETWORK_CATEGORY { NLM_NETWORK_CATEGORY_PUBLIC = 0, NLM_NETWORK_CATEGORY_PRIVATE = 1, NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED = 2 }

    [ComImport, Guid("DCB00002-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetwork
    {
        string GetName();
        NLM_NETWORK_CATEGORY GetCategory();
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetworkListManager
    {
        IEnumerable GetNetworks(NLM_ENUM_NETWORK Flags);
    }

    [ComImport, Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"), ClassInterface(ClassInterfaceType.None)]
    public class NetworkListManagerClass : INetworkListManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern IEnumerable GetNetworks(NLM_ENUM_NETWORK Flags);
    }
}
