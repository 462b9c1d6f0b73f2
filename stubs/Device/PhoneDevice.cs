// Stand-in for the phone itself: installs the device services of this folder into MAUI Essentials, which leaves them unimplemented on plain net10.0.
using System.Globalization;
using System.Reflection;

namespace Stubs.Device;

public static class PhoneDevice
{
    static readonly List<string> opened = new();
    // The start of the phone that the calling code belongs to: the work an app starts (awaits,
    // Task.Run, timers) carries it along, so the work of a closed app reaches no later start.
    static readonly AsyncLocal<Start?> flow = new();
    static Start? latest;

    /// <summary>What the launcher and the browser were asked to open, in order.</summary>
    public static IReadOnlyList<string> Opened
    {
        get
        {
            lock (opened)
                return opened.ToList();
        }
    }

    /// <summary>The phone's id, kept in the data folder (the Android id on a phone).</summary>
    public static string DeviceId { get; private set; }

    /// <summary>Whether the calling code is work of an app whose start of the phone was closed.</summary>
    public static bool Closed => Current?.Closed == true;

    internal static Start? Current => flow.Value ?? latest;

    /// <summary>
    /// Installs the phone's services. Preferences, secure storage, the device id and the app's
    /// folders live under dataFolder, so a later start with the same folder finds them. The phone
    /// is where location says, else where the PHONE_LOCATION variable says ("latitude,longitude",
    /// then the town there, which the geocoder names, if given), else it has no location. The
    /// calling code and all it starts belong to this start of the phone until it is disposed:
    /// later writes of its work to the phone's storage go nowhere.
    /// </summary>
    public static IDisposable Install(string dataFolder, Location? location = null)
    {
        Directory.CreateDirectory(dataFolder);
        string? town = location == null ? Environment.GetEnvironmentVariable("PHONE_LOCATION")?.Split(',').ElementAtOrDefault(2)?.Trim() : null;
        location ??= ParseLocation(Environment.GetEnvironmentVariable("PHONE_LOCATION"));

        string idFile = Path.Combine(dataFolder, "device-id");
        if (!File.Exists(idFile))
            File.WriteAllText(idFile, Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLowerInvariant());
        DeviceId = File.ReadAllText(idFile);
        // The app's DetallesDispositivo (stubs/Device/App) reads the id from here.
        AppContext.SetData("PhoneDevice.DeviceId", DeviceId);

        flow.Value = latest = new Start(dataFolder);
        Set(typeof(Preferences), "SetDefault", new PhonePreferences());
        Set(typeof(SecureStorage), "SetDefault", new PhoneSecureStorage());
        Set(typeof(FileSystem), "SetCurrent", new PhoneFileSystem(dataFolder));
        Set(typeof(DeviceInfo), "SetCurrent", new PhoneInfo());
        Set(typeof(DeviceDisplay), "SetCurrent", new PhoneDisplay());
        Set(typeof(Connectivity), "SetCurrent", new PhoneConnectivity());
        Set(typeof(Geolocation), "SetDefault", new PhoneGeolocation(location));
        Set(typeof(Geocoding), "SetCurrent", new PhoneGeocoding(location, town));
        Set(typeof(Launcher), "SetDefault", new PhoneLauncher());
        Set(typeof(Browser), "SetDefault", new PhoneBrowser());
        Set(typeof(FilePicker), "SetDefault", new PhoneFilePicker());
        Set(typeof(MediaPicker), "SetDefault", new PhoneMediaPicker());
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { (Func<bool>)PhoneMainThread.IsMainThread, (Action<Action>)PhoneMainThread.BeginInvoke });
        return latest;
    }

    /// <summary>Records what the phone was asked to open and prints it as "[kind] what".</summary>
    internal static void Open(string kind, string what)
    {
        if (Closed)
            return;
        lock (opened)
            opened.Add(what);
        Console.Out.WriteLine($"[{kind}] {what}");
    }

    /// <summary>The page the user sees: the top modal page, else the shell's current page, else the window's page.</summary>
    internal static Page CurrentPage()
    {
        Page page = Application.Current.Windows[0].Page;
        IReadOnlyList<Page> modals = page.Navigation.ModalStack;
        if (modals.Count > 0)
            return modals[modals.Count - 1];
        return page is Shell shell ? shell.CurrentPage : page;
    }

    /// <summary>One start of the phone: its storage, which takes no writes once the start is closed.</summary>
    internal sealed class Start(string dataFolder) : IDisposable
    {
        public readonly JsonFile<Dictionary<string, Dictionary<string, string>>> Preferences = new(Path.Combine(dataFolder, "preferences.json"));
        public readonly JsonFile<Dictionary<string, string>> SecureStorage = new(Path.Combine(dataFolder, "securestorage.json"));

        public bool Closed { get; private set; }

        public void Dispose()
        {
            Closed = true;
            Preferences.Close();
            SecureStorage.Close();
        }
    }

    // Essentials' setters are internal.
    static void Set(Type service, string setter, object implementation) =>
        service.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });

    static Location? ParseLocation(string? setting)
    {
        if (string.IsNullOrWhiteSpace(setting))
            return null;
        string[] parts = setting.Split(',');
        return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
    }
}
