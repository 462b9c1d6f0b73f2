namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The start: the anonymous entry without a session, the no-connection text and its retry when the
/// backend can't be reached.
/// </summary>
public class StartJobsTests
{
    [Fact]
    public async Task WithNoSessionTheSplashPageShows()
    {
        await using var host = await JobHost.StartAsync();

        string screen = await host.Phone.WaitForAsync("Inicia sesión");

        Assert.StartsWith("== //Views_Inicio_SplashPage", screen);
        Assert.Contains("Accede como invitado", screen);
    }

    [Fact]
    public async Task WithTheBackendDownTheNoConnectionTextShowsAndItsRetryLogsIn()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345", keepSession: true);
        await host.StopBackendAsync();

        host.Restart();
        await host.Phone.WaitForAsync("¡Sin conexión con el servidor!");
        await host.StartBackendAsync();
        await host.TapAsync("¡Sin conexión con el servidor!");

        string screen = await host.Phone.WaitForAsync("Tienes documentos pendientes de firma");
        Assert.DoesNotContain("¡Sin conexión con el servidor!", screen);
    }
}
