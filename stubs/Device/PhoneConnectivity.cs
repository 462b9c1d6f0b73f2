// Stand-in for the phone's network state (Essentials' IConnectivity): on line through Wi-Fi.
namespace Stubs.Device;

sealed class PhoneConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles { get; } = new[] { ConnectionProfile.WiFi };

    public NetworkAccess NetworkAccess => NetworkAccess.Internet;

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
    {
        add { }
        remove { }
    }
}
