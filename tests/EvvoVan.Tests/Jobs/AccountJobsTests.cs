namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The account jobs from the splash page: recover the password, change it, register as a
/// candidate, the mandatory steps, switching company, preferences and logging out.
/// </summary>
public class AccountJobsTests
{
    [Fact]
    public async Task RecoverAForgottenPassword()
    {
        await using var host = await JobHost.StartAsync();
        await host.TapAsync("Inicia sesión");

        await host.TapAsync("He olvidado mi contraseña");
        await host.Phone.WaitForAsync("Es necesario que introduzcas tu Usuario para poder enviar el correo de recuperación.");
        host.Phone.Answer("OK");

        host.Type("Usuario:", "carmen.lopez@correo.es");
        await host.TapAsync("He olvidado mi contraseña");
        await host.Phone.WaitForAsync("¡Correo de recuperación enviado con éxito!");
    }

    [Fact]
    public async Task ChangeThePasswordWhenForcedAfterLogIn()
    {
        await using var host = await JobHost.StartAsync();
        await host.SubmitLogInAsync("pedro.sanchez@correo.es", "Pedro12345");
        await host.Phone.WaitForAsync("Cambio de contraseña");

        host.Type("Nueva contraseña:", "Nueva1234");
        host.Type("Confirmación nueva contraseña:", "Nueva1235");
        await host.TapAsync("Guardar");
        await host.TapAsync("Pulse el icono para ver más detalles.");
        await host.Phone.WaitForAsync("La contraseña y su confirmación no coinciden");
        await host.TapAsync("Aceptar");

        host.Type("Confirmación nueva contraseña:", "Nueva1234");
        await host.TapAsync("Guardar");
        await host.Phone.WaitForAsync("== //MainPage | ");

        host.Restart();
        await host.LogInAsync("pedro.sanchez@correo.es", "Nueva1234");
        Assert.DoesNotContain("Cambio de contraseña", host.Phone.Read());
    }

    [Fact]
    public async Task RegisterAsACandidateInThreeStepsAndLogIn()
    {
        await using var host = await JobHost.StartAsync();
        await host.TapAsync("¡Regístrate en dos minutos!");
        await host.Phone.WaitForAsync("Registro");

        host.Type("Email:", "nuria.gil@correo.es");
        host.Type("Contraseña:", "nuria1234");
        host.Type("Confirmación Contraseña:", "nuria1234");
        await host.TapAsync("Acepto la");
        await host.TapAsync("Continuar");
        await host.Phone.WaitForAsync("La contraseña debe incluir mayúsculas, minúsculas y números.");

        host.Type("Contraseña:", "Nuria1234");
        host.Type("Confirmación Contraseña:", "Nuria1234");
        await host.TapAsync("Continuar");
        await host.Phone.WaitForAsync("Datos Personales");
        host.Type("Nombre*:", "Nuria");
        host.Type("Apellido 1*:", "Gil");
        host.Type("Apellido 2*:", "Soler");
        host.Phone.Pick(host.Phone.Find("Tipo Ident.*:"), 0);
        host.Type("NIF*:", "87654321A");
        host.Type("Tlf. Móvil*:", "34600111222");
        await host.TapAsync("¡Registrarme!");
        await host.Phone.WaitForAsync("NIF incorrecto.");

        host.Type("NIF*:", "87654321X");
        await host.TapAsync("¡Registrarme!");
        await host.Phone.WaitForAsync("Registro finalizado con éxito.");
        await host.TapAsync("Volver A Inicio");

        await host.LogInAsync("nuria.gil@correo.es", "Nuria1234");
    }

    [Fact]
    public async Task ChooseDatabaseAndCompanyBeforeLogIn()
    {
        await using var host = await JobHost.StartAsync(settings: new Dictionary<string, string> { ["Particularidades"] = "VELTARENINTERNOS" });
        await host.TapAsync("Aceptar");
        await host.Phone.WaitForAsync("¡Selecciona una base de datos!");

        host.Phone.Pick(host.Phone.Find("Base de Datos:"), 0);
        host.Phone.Pick(host.Phone.Find("Empresa:"), 1);
        await host.TapAsync("Aceptar");

        host.Restart();
        Assert.DoesNotContain("Me voy a conectar a...", await host.Phone.WaitForAsync("Inicia sesión"));
        string screen = await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        Assert.DoesNotContain("Tienes documentos pendientes de firma", screen);
    }

    [Fact]
    public async Task BrowseAsAGuestLandsOnTheJobOffers()
    {
        await using var host = await JobHost.StartAsync();

        await host.TapAsync("Accede como invitado");

        string screen = await host.Phone.WaitForAsync("Mozo/a de almacén");
        Assert.StartsWith("== //Views_Ofertas_OfertasEmpleoPage | Ofertas de Empleo", screen);
    }
}
