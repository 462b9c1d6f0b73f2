// Stand-in for the phone's preferences (Essentials' IPreferences): values kept as text in a JSON file, by shared name.
using System.Globalization;

namespace Stubs.Device;

/// <summary>
/// Values of each shared name, with no name counting as the empty one, are kept as invariant text
/// in the current start's JSON file. Unlike MAUI's Preferences, which throws NotSupportedException
/// for a type it does not support, Set here takes any value that Convert.ToString can turn into
/// text.
/// </summary>
sealed class PhonePreferences : IPreferences
{
    // Those of the start of the phone that the calling code belongs to.
    static JsonFile<Dictionary<string, Dictionary<string, string>>> file => PhoneDevice.Current!.Preferences;

    public bool ContainsKey(string key, string? sharedName = null) =>
        file.Read(d => d.TryGetValue(sharedName ?? "", out var values) && values.ContainsKey(key));

    public void Remove(string key, string? sharedName = null) =>
        file.Change(d => { if (d.TryGetValue(sharedName ?? "", out var values)) values.Remove(key); });

    public void Clear(string? sharedName = null) => file.Change(d => d.Remove(sharedName ?? ""));

    /// <summary>Setting null removes the key, as on the phone.</summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        if (value is null)
        {
            Remove(key, sharedName);
            return;
        }
        string text = value switch
        {
            DateTime date => date.ToBinary().ToString(CultureInfo.InvariantCulture),
            DateTimeOffset date => date.ToString("O", CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture)!,
        };
        file.Change(d =>
        {
            if (!d.TryGetValue(sharedName ?? "", out var values))
                d[sharedName ?? ""] = values = new();
            values[key] = text;
        });
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? text = file.Read(d => d.TryGetValue(sharedName ?? "", out var values) && values.TryGetValue(key, out var v) ? v : null);
        if (text == null)
            return defaultValue;
        if (typeof(T) == typeof(DateTime))
            return (T)(object)DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
        if (typeof(T) == typeof(DateTimeOffset))
            return (T)(object)DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
