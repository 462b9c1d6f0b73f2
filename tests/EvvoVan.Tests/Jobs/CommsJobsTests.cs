/*
 * Runs the communication and module jobs end to end through JobHost: chat from the notifications,
 * a chat opened from a tapped push, job offers for candidates and guests, videos, the contact form
 * and the other modules. Effects outside the screen are read back where they land: the backend's
 * Store for contacts and registered devices, and PhoneDevice.Opened for addresses handed to the
 * launcher. The helpers open the offers with the town filter cleared, open a menu entry from Más,
 * and poll for a value for about ten seconds.
 */
using Shiny.Hosting;
using Shiny.Push;
using Stubs.Device;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// Notifications and chat, opening the app from a push, job offers, videos, contact and the other
/// modules: each from the log-in, through the main page or the menu.
/// </summary>
public class CommsJobsTests
{
    [Fact]
    public async Task AChatOpenedFromTheNotificationsShowsTheMessageSentAndIsRead()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");

        await host.TapAsync("button Tienes notificaciones pendientes");
        await host.TapAsync("tap Reconocimiento médico");
        await host.Phone.WaitForAsync("item Tienes cita para el reconocimiento médico");
        // The first ➤ tap brings up the empty message box; the second sends what was typed.
        await host.TapAsync("button ➤");
        await host.Phone.WaitForAsync("(¡Escribe un mensaje!)");
        host.Type("Escribe tu mensaje", "Allí estaré");
        await host.TapAsync("button ➤");
        await host.Phone.WaitForAsync("item Allí estaré");

        host.Phone.Back();
        // Back on the list, the conversation shows the sent text as its latest message.
        await host.Phone.WaitForAsync("tap Reconocimiento médico | Allí estaré");
        await host.TapAsync("tap Inicio");
        await host.Phone.WaitForAsync("== //MainPage");
        // The main page no longer flags pending notifications, so opening the chat marked it read.
        Assert.DoesNotContain("Tienes notificaciones pendientes", host.Phone.Settle());
    }

    [Fact]
    public async Task TappingAPushOpensItsChatAndTheDeviceTokenIsRegistered()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345", keepSession: true);
        // Until returns the push token only once it is set and not empty; the device list is then
        // polled for an entry starting with the fixed prefix and the phone's DeviceId and ending
        // with that token.
        string token = await Until(() => EvvoVan.App.miMainPage.SettingsService.TokenNotificaciones);
        await Until(() => host.Store.Dispositivos.FirstOrDefault(d => d.StartsWith("1|1|1001|" + PhoneDevice.DeviceId) && d.EndsWith(token)));

        // The app is opened by tapping the push.
        host.Restart(() => ((PushManager)Host.Current.Services.GetService(typeof(IPushManager))!).Tap(new PushNotification(
            new Dictionary<string, string> { ["baseDatos"] = "1", ["empresa"] = "1", ["codCandidato"] = "1001", ["codigoconversacion"] = "1" },
            new Notification("Reconocimiento médico", "Tienes cita el lunes a las 9:00"))));

        // The chat reached from the push's data opens on the chat page, not on the notifications
        // list.
        string chat = await host.Phone.WaitForAsync("item Tienes cita para el reconocimiento médico");
        Assert.Contains("Views_Notificaciones_NotificacionesChatPage", chat);
    }

    [Fact]
    public async Task ACandidateFiltersTheOffersSignsUpAndWithdraws()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("carmen.lopez@correo.es", "Carmen123");
        // The main page's offers map is the image the backend sends (a PNG in Base64).
        ((IVisualTreeElement)Shell.Current.CurrentPage).GetVisualTreeDescendants().OfType<Image>().Single(i => i.Source is StreamImageSource);
        await OpenOffersAsync(host);

        // The offer's label carries today's date as dd/MM/yyyy, so the item is named from
        // DateTime.Today.
        await host.TapAsync("item Zaragoza | " + DateTime.Today.ToString("dd/MM/yyyy") + " | Mozo/a de almacén");
        await host.TapAsync("button Inscribirse");
        await host.TapAsync("button Desinscribirse");
        await host.Phone.WaitForAsync("button Filtros");

        await host.TapAsync("button Filtros");
        await host.TapAsync("check [ ] Mis ofertas");
        await host.TapAsync("button Actualizar");
        // After the withdrawal Mis ofertas leaves out the withdrawn offer: the wait holds until
        // that title is gone and a Zaragoza item is shown, and the other offer stays listed.
        string mine = await host.WaitForAsync("item Zaragoza", gone: "Mozo/a de almacén");
        Assert.Contains("Carretillero/a", mine);
    }

    [Fact]
    public async Task AGuestWhoSignsUpForAnOfferIsSentToTheWelcomePage()
    {
        await using var host = await JobHost.StartAsync();
        await host.TapAsync("Accede como invitado");
        await OpenOffersAsync(host, fromMainPage: false);

        await host.TapAsync("Mozo/a de almacén");
        await host.TapAsync("button Inscribirse");

        // Signing up as a guest does not register anything but sends the guest to the splash page.
        await host.Phone.WaitForAsync("== //Views_Inicio_SplashPage");
    }

    [Fact]
    public async Task SigningUpTwiceShowsTheBackendsAnswer()
    {
        // The phone is in Zaragoza: the offers open filtered by the user's town.
        Environment.SetEnvironmentVariable("PHONE_LOCATION", "41.6490,-0.8890,Zaragoza");
        await using var host = await JobHost.StartAsync();
        // The variable is process-wide, so it is cleared right after start-up to keep it from
        // reaching tests started later.
        Environment.SetEnvironmentVariable("PHONE_LOCATION", null);
        await host.LogInAsync("carmen.lopez@correo.es", "Carmen123");
        await host.TapAsync("button Ofertas");
        // The offers open filtered by the phone's town, so offers from another town are not
        // listed.
        Assert.DoesNotContain("Huesca", await host.Phone.WaitForAsync("Mi Localidad: Zaragoza/Zaragoza"));
        await host.TapAsync("Mozo/a de almacén");
        await host.Phone.WaitForAsync("button Inscribirse");

        // Meanwhile the same candidate signs up for it on another device.
        Assert.Equal("OK", await new Services.Data.DataOfertas().AddInscripcion("1", 1, 1, 1, 1003));
        // The sign-up made directly through DataOfertas means this tap gets the backend's refusal,
        // shown as is.
        await host.TapAsync("button Inscribirse");

        await host.Phone.WaitForAsync("Ya estás inscrito en esta oferta.");
    }

    [Fact]
    public async Task AVideoOpensInTheLauncherAndLeavesThePendingList()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await OpenMenuAsync(host, "menu Vídeos");

        await host.TapAsync("button Prevención de riesgos en el almacén");
        await host.TapAsync("button Abrir en el navegador");
        await Opened("https://videos.example/prl");

        // Tapping the same video again fails because the backend already has it as watched.
        await host.TapAsync("button Prevención de riesgos en el almacén");
        await host.Phone.WaitForAsync("No se ha podido, actualizar el estado del vídeo a visualizado: El vídeo ya estaba visualizado.");
        host.Phone.Answer("Ok");
        await host.TapAsync("tap Inicio");
        await OpenMenuAsync(host, "menu Vídeos");
        // After leaving the module and reopening it, the watched video is no longer listed as
        // pending.
        await host.Phone.WaitForAsync("Sin datos para mostrar");
    }

    [Fact]
    public async Task AMessageToTheCompanyIsSentOnceItHasADescription()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await OpenMenuAsync(host, "menu Contactar");

        await host.TapAsync("tap LinkedIn");
        await Opened("https://www.linkedin.com/company/empresa-example");
        // Sending the empty form is refused before anything reaches the backend.
        await host.TapAsync("button Enviar");
        await host.Phone.WaitForAsync("No se ha podido guardar. ¡Revisa los datos introducidos!");
        host.Phone.Answer("Ok");
        // Her log-in's client (PERSONAL7) lets a reason ask for an attachment: a PDF is picked.
        host.Phone.Pick(host.Phone.Find("combo Motivo"), 1);
        await host.TapAsync("button Examinar");
        await host.Phone.WaitForAsync("Path of the file");
        // A GUID in the name keeps parallel runs from picking the same temporary file.
        string pdf = Path.Combine(Path.GetTempPath(), "nomina-" + Guid.NewGuid().ToString("N") + ".pdf");
        // The content %PDF-1.4 is 8 characters, which is the Adjunto length checked at the end.
        File.WriteAllText(pdf, "%PDF-1.4");
        host.Phone.Answer(pdf);
        await host.Phone.WaitForAsync("label " + Path.GetFileName(pdf));
        // The file is deleted once its label shows, yet the sent attachment still has 8 bytes, so
        // its content was taken when it was picked.
        File.Delete(pdf);
        host.Type("Descripción", "Quisiera cambiar mi turno");
        host.Type("Email de contacto", "ana.garcia@correo.es");
        host.Type("Teléfono de contacto", "600111222");
        await host.TapAsync("button Enviar");

        await host.Phone.WaitForAsync("¡Solicitud enviada correctamente!");
        // Motivo index 1 is the reason Duda sobre mi nómina, and the stored contact carries it
        // with the description and the attachment.
        Assert.Contains(host.Store.Contactos, c => c.Descripcion == "Quisiera cambiar mi turno" && c.Motivo.Nombre == "Duda sobre mi nómina" && c.Adjunto.Length == 8);
    }

    [Fact]
    public async Task EachOtherModuleOpensItsAddressInTheBrowser()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await OpenMenuAsync(host, "menu Otros módulos");

        await host.TapAsync("button Portal del empleado");
        // Portal del empleado goes straight to the launcher, while Formularios RRHH opens an
        // embedded page with its own browser button.
        await Opened("https://portal.example/CANDI/CANDIOTROSMODULOS.ASPX?FILE=portal");
        await host.TapAsync("button Formularios RRHH");
        await host.Phone.WaitForAsync("== //Views_Otros_EmbeddedPage/Views_Otros_ActEmbeddedPage | Formularios RRHH");
        await host.TapAsync("button Abrir en navegador");
        await Opened("https://portal.example/formularios");
    }

    /// <summary>
    /// The offers page asks for the GPS first (answered no, so "Mi localidad" matches nothing); the
    /// town filter set to "Sin especificar" shows the offers of the month.
    /// </summary>
    static async Task OpenOffersAsync(JobHost host, bool fromMainPage = true)
    {
        if (fromMainPage)
            await host.TapAsync("button Ofertas");
        await host.Phone.WaitForAsync("Habilitar GPS");
        host.Phone.Answer("No");
        await host.TapAsync("button Filtros");
        await host.Phone.WaitForAsync("combo Localidad");
        // Index 0 of the Localidad combo is Sin especificar, which lifts the town filter that GPS
        // refusal left matching nothing.
        host.Phone.Pick(host.Phone.Find("combo Localidad"), 0);
        await host.TapAsync("button Actualizar");
        await host.Phone.WaitForAsync("item Zaragoza");
    }

    static async Task OpenMenuAsync(JobHost host, string entry)
    {
        await host.TapAsync("tap Más");
        await host.TapAsync(entry);
    }

    /// <summary>
    /// Polls PhoneDevice.Opened until the exact address appears, failing with TimeoutException
    /// after about ten seconds.
    /// </summary>
    static Task<string> Opened(string url) => Until(() => PhoneDevice.Opened.FirstOrDefault(x => x == url));

    /// <summary>
    /// Polls up to 100 times, 100 ms apart: null fails the type test and an empty string the second
    /// one, so only a real value returns.
    /// </summary>
    static async Task<T> Until<T>(Func<T> value) where T : class
    {
        for (int i = 0; i < 100; i++, await Task.Delay(100))
            if (value() is T found && found is not "")
                return found;
        throw new TimeoutException();
    }
}
