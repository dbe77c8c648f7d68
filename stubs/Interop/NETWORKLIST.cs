// Stand-in for the Network List Manager COM type library (NETWORKLIST): declarations only, the
// members PhotoSync.checkNetworkType calls. The COM class exists only on Windows.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
    public enum NLM_ENUM_NETWORK { NLM_ENUM_NETWORK_CONNECTED = 1, NLM_ENUM_NETWORK_DISCONNECTED = 2, NLM_ENUM_NETWORK_ALL = 3 }
    public enum NLM_NETWORK_CATEGORY { NLM_NETWORK_CATEGORY_PUBLIC = 0, NLM_NETWORK_CATEGORY_PRIVATE = 1, NLM_NETWORK_CATEGORY_DOMAIN_AUTHENTICATED = 2 }

    [ComImport, Guid("DCB00002-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetwork
    {
        [DispId(1)] string GetName();
        [DispId(9)] NLM_NETWORK_CATEGORY GetCategory();
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INetworkListManager
    {
        [DispId(1)] IEnumerable GetNetworks(NLM_ENUM_NETWORK Flags);
    }

    [ComImport, Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"), ClassInterface(ClassInterfaceType.None)]
    public class NetworkListManagerClass
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern IEnumerable GetNetworks(NLM_ENUM_NETWORK Flags);
    }
}
