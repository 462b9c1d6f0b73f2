/*
 * Drives the log-in from end to end. Each test starts a fresh host with its own backend and phone,
 * goes through the splash page's log-in form, and reads the screen text, whose first line names
 * the page path after "== ".
 */
namespace EvvoVan.Tests.Jobs;

/// <summary>
/// Log in from the splash page, its error messages, and the log-in again with the stored session.
/// </summary>
public class LoginJobsTests
{
    [Fact]
    public async Task LogInAsASeedUserShowsTheMainPageWithItsTiles()
    {
        await using var host = await JobHost.StartAsync();

        string screen = await host.LogInAsync("ana.garcia@correo.es", "Ana12345");

        Assert.StartsWith("== //MainPage", screen);
        Assert.Contains("Tienes documentos pendientes de firma", screen);
        Assert.Contains("Tu último registro es una:", screen);
    }

    [Fact]
    public async Task AWrongPasswordShowsTheBackendsMessage()
    {
        await using var host = await JobHost.StartAsync();

        await host.SubmitLogInAsync("ana.garcia@correo.es", "Otra12345");

        await host.Phone.WaitForAsync("La contraseña no es correcta.");
        // A refused log-in leaves the app on the log-in page pushed over the splash page, as the
        // page path shows.
        Assert.StartsWith("== //Views_Inicio_SplashPage/Views_Login_LoginPage", host.Phone.Read());
    }

    [Fact]
    public async Task AnEmptyUserAndPasswordShowThePagesMessages()
    {
        await using var host = await JobHost.StartAsync();

        await host.SubmitLogInAsync("", "");

        string screen = await host.Phone.WaitForAsync("El usuario es obligatorio.");
        Assert.Contains("La contraseña es obligatoria.", screen);
        // Empty fields are caught by the page itself, so the messages show beside the fields and
        // no dialog is open.
        Assert.Null(host.Phone.Dialog);
    }

    [Theory]
    [InlineData(true, "Tienes documentos pendientes de firma")]
    [InlineData(false, "Inicia sesión")]
    public async Task TheNextStartLogsInAgainOnlyWithAKeptSession(bool keepSession, string shown)
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345", keepSession);

        // Restart quits the app and starts it again on the same data folder. Only a session kept
        // at log-in brings the main page back; otherwise the splash page shows.
        host.Restart();

        await host.Phone.WaitForAsync(shown);
    }
}
