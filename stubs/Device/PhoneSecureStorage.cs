// Stand-in for the phone's secure storage (Essentials' ISecureStorage): kept in a JSON file, not encrypted.
namespace Stubs.Device;

sealed class PhoneSecureStorage : ISecureStorage
{
    // That of the start of the phone that the calling code belongs to.
    static JsonFile<Dictionary<string, string>> file => PhoneDevice.Current!.SecureStorage;

    public Task<string?> GetAsync(string key) => Task.FromResult(file.Read(d => d.TryGetValue(key, out var value) ? value : null));

    public Task SetAsync(string key, string value)
    {
        file.Change(d => d[key] = value);
        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        bool removed = false;
        file.Change(d => removed = d.Remove(key));
        return removed;
    }

    public void RemoveAll() => file.Change(d => d.Clear());
}
