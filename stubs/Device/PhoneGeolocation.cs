// Stand-in for the phone's GPS and geocoder (Essentials' IGeolocation, IGeocoding): the location given at install, and the name of its town when given.
namespace Stubs.Device;

sealed class PhoneGeolocation : IGeolocation
{
    readonly Location? location;

    public PhoneGeolocation(Location? location) => this.location = location;

    /// <summary>Location is on when the phone was given one.</summary>
    public bool IsEnabled => location != null;

    public bool IsListeningForeground => false;

    public Task<Location?> GetLastKnownLocationAsync() => GetLocationAsync(null, default);

    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) =>
        Task.FromResult(location == null ? null : new Location(location.Latitude, location.Longitude, DateTimeOffset.Now));

    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => throw new FeatureNotSupportedException();

    public void StopListeningForeground()
    {
    }

    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged
    {
        add { }
        remove { }
    }

    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed
    {
        add { }
        remove { }
    }
}

/// <summary>
/// No geocoding service can be had here: only the phone's own location has a place, the town the
/// phone was given (its area unknown, the town stands for it too); no address is found for others.
/// </summary>
sealed class PhoneGeocoding(Location? location, string? town) : IGeocoding
{
    public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => Task.FromResult(
        town != null && location?.Latitude == latitude && location.Longitude == longitude
            ? new[] { new Placemark { Location = location, Locality = town, SubAdminArea = town } } : Enumerable.Empty<Placemark>());

    public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Enumerable.Empty<Location>());
}
