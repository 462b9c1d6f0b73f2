extern alias Backend;
using System.Net;
using System.Net.Sockets;
using PhoneHost;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// A job from the start: the backend stand-in on a free loopback port and the app started on it
/// through the host, on a phone of its own. The steps every job shares: log in, tap and type by
/// the text on the screen, close the app and start it again.
/// </summary>
public sealed class JobHost : IAsyncDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "evvovan-job-" + Guid.NewGuid().ToString("N"));
    Microsoft.AspNetCore.Builder.WebApplication? backend;
    IReadOnlyDictionary<string, string>? settings;
    Location? location;

    public Phone Phone { get; private set; } = null!;

    /// <summary>The backend stand-in's data: the records a job leaves and its outbox (PINs, mails).</summary>
    public Backend::EvvoVan.Backend.Store Store => (Backend::EvvoVan.Backend.Store)backend!.Services.GetService(typeof(Backend::EvvoVan.Backend.Store))!;
    public string Url { get; } = "http://127.0.0.1:" + FreePort();

    /// <summary>settings: values of the app's Settings section (a client's Particularidades); location: where the phone is.</summary>
    public static async Task<JobHost> StartAsync(bool backendUp = true, IReadOnlyDictionary<string, string>? settings = null, Location? location = null)
    {
        var host = new JobHost { settings = settings, location = location };
        if (backendUp)
            await host.StartBackendAsync();
        host.Phone = Phone.Start(host.Url, host.data, location, settings);
        return host;
    }

    /// <summary>Logs in from the splash page and returns the main page once loaded.</summary>
    public async Task<string> LogInAsync(string user, string password, bool keepSession = false)
    {
        await SubmitLogInAsync(user, password, keepSession);
        await Phone.WaitForAsync("== //MainPage");
        return Phone.Settle();
    }

    /// <summary>From the splash page: opens the log-in page, fills it in and taps Acceder.</summary>
    public async Task SubmitLogInAsync(string user, string password, bool keepSession = false)
    {
        await TapAsync("Inicia sesión");
        await Phone.WaitForAsync("Acceder");
        Type("Usuario:", user);
        Type("Contraseña:", password);
        if (keepSession)
            await TapAsync("Mantener la sesión abierta");
        await TapAsync("Acceder");
    }

    /// <summary>Taps the first element whose line holds text, once it shows.</summary>
    public async Task TapAsync(string text)
    {
        await Phone.WaitForAsync(text);
        Phone.Tap(Phone.Find(text));
    }

    /// <summary>Waits until the screen holds text and no longer holds gone; returns the screen (throws after 20 s).</summary>
    public async Task<string> WaitForAsync(string text, string gone)
    {
        for (var start = DateTime.UtcNow; DateTime.UtcNow - start < TimeSpan.FromSeconds(20); await Task.Delay(100))
        {
            string now = Phone.Read();
            if (now.Contains(text) && !now.Contains(gone))
                return now;
        }
        throw new TimeoutException($"\"{text}\" not shown or \"{gone}\" still shown; the screen is:{Environment.NewLine}{Phone.Read()}");
    }

    /// <summary>Types value into the first editor whose line holds field.</summary>
    public void Type(string field, string value)
    {
        Phone.Read();
        Phone.Type(Phone.Find(field), value);
    }

    /// <summary>Closes the app and starts it again on the same phone, stored session included; launch: what opens it (Phone.Start).</summary>
    public void Restart(Action? launch = null)
    {
        Phone.Quit();
        Phone = Phone.Start(Url, data, location, settings, launch);
    }

    public async Task StartBackendAsync()
    {
        backend = Backend::Program.Create(Url);
        await backend.StartAsync();
    }

    public async Task StopBackendAsync()
    {
        await backend!.StopAsync();
        await backend.DisposeAsync();
        backend = null;
    }

    public async ValueTask DisposeAsync()
    {
        Phone?.Quit();
        if (backend != null)
            await StopBackendAsync();
        try
        {
            Directory.Delete(data, true);
        }
        catch (IOException)
        {
        }
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
