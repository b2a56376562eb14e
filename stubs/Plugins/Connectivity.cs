// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): IsConnected is this machine's state.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Conectividad Current { get; } = new Conectividad();
    }

    public sealed class Conectividad
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
