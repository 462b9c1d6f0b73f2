/*
 * Drives the app through a JobHost for each account job, tapping, typing and answering alerts on
 * its Phone and reading the backend's data through host.Store, which some tests also change
 * directly. Each test starts its own host with await using, sometimes with a Particularidades
 * setting that changes the start-up flow, and waits for text on screen before the next step.
 * Several tests call host.Restart and log in again, checking that a change made before it (a new
 * password, the chosen company, the accepted steps, the theme, a cleared session) still holds.
 * Shared helpers sign with the PIN the backend sent, log in to a company by index, open the
 * preferences, and poll a condition for about ten seconds.
 */
namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The account jobs: recover or change the password, choose the database and company, browse as
/// a guest, register as a candidate, the mandatory steps after log-in, log out, switch to another
/// saved session, select a contract, the preferences (notifications, dark mode, delete the
/// account) and verify the e-mail.
/// </summary>
public class AccountJobsTests
{
    /// <summary>
    /// The recovery link is tapped twice: with the Usuario field empty it only raises an alert
    /// asking for it, and once the user is typed the same tap reports the recovery mail as sent.
    /// </summary>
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

    /// <summary>
    /// This account's log-in lands on the forced Cambio de contraseña page instead of the main
    /// page, so SubmitLogInAsync is used and the page's own save has to succeed first.
    /// </summary>
    [Fact]
    public async Task ChangeThePasswordWhenForcedAfterLogIn()
    {
        await using var host = await JobHost.StartAsync();
        await host.SubmitLogInAsync("pedro.sanchez@correo.es", "Pedro12345");
        await host.Phone.WaitForAsync("Cambio de contraseña");
        host.Type("Nueva contraseña:", "nueva");
        await host.TapAsync("Guardar");
        // The short lowercase password is not saved; the field shows the hint to tap its icon for
        // details instead.
        await host.Phone.WaitForAsync("(Pulse el icono para ver más detalles.)");

        // After a refused password the confirmation is still checked.
        host.Type("Nueva contraseña:", "Nueva1234");
        host.Type("Confirmación nueva contraseña:", "Nueva1235");
        await host.TapAsync("Guardar");
        // Tapping the confirmation field's icon opens the detail that names the mismatch between
        // Nueva1234 and Nueva1235.
        await host.TapAsync("Confirmación nueva contraseña: \"*********\" (Pulse el icono");
        await host.Phone.WaitForAsync("La contraseña y su confirmación no coinciden");
        await host.TapAsync("Aceptar");

        host.Type("Confirmación nueva contraseña:", "Nueva1234");
        await host.TapAsync("Guardar");
        // Reaching MainPage shows that the matching pair was accepted and saved.
        await host.Phone.WaitForAsync("== //MainPage | ");

        // After the restart the new password must log in without bringing the Cambio de contraseña
        // page back, so the forced change is not asked twice.
        host.Restart();
        await host.LogInAsync("pedro.sanchez@correo.es", "Nueva1234");
        Assert.DoesNotContain("Cambio de contraseña", host.Phone.Read());
    }

    /// <summary>
    /// Registration runs in steps: credentials first, where the all-lowercase password is refused
    /// with the same message RegisterViewModel.ReglasContraseña gives, then personal data, where
    /// the NIF is checked before the account is created.
    /// </summary>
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
        await host.TapAsync("button Continuar");
        await host.Phone.WaitForAsync("La contraseña debe incluir mayúsculas, minúsculas y números.");

        host.Type("Contraseña:", "Nuria1234");
        host.Type("Confirmación Contraseña:", "Nuria1234");
        await host.TapAsync("button Continuar");
        await host.Phone.WaitForAsync("Datos Personales");
        // Typing starts only once the size hint of the personal-data form is on screen, not just
        // its title.
        await host.Phone.WaitForAsync("(Tamaño máximo: 5,0");
        host.Type("Nombre*:", "Nuria");
        host.Type("Apellido 1*:", "Gil");
        host.Type("Apellido 2*:", "Soler");
        // Index 0 of the Tipo Ident. combo is picked before the NIF is typed.
        host.Phone.Pick(host.Phone.Find("Tipo Ident.*:"), 0);
        host.Type("NIF*:", "87654321A");
        host.Type("Tlf. Móvil*:", "34600111222");
        await host.TapAsync("¡Registrarme!");
        // The first NIF is refused with NIF incorrecto.; the same digits with another letter are
        // accepted below.
        await host.Phone.WaitForAsync("NIF incorrecto.");

        host.Type("NIF*:", "87654321X");
        await host.TapAsync("¡Registrarme!");
        await host.Phone.WaitForAsync("Registro finalizado con éxito.");
        await host.TapAsync("Volver A Inicio");

        // Logging in with the new credentials closes the loop: the registered account exists in
        // the backend.
        await host.LogInAsync("nuria.gil@correo.es", "Nuria1234");
    }

    [Fact]
    public async Task ChooseDatabaseAndCompanyBeforeLogIn()
    {
        // With this Particularidades value the start-up asks for a connection first, and tapping
        // Aceptar with nothing chosen raises the database alert.
        await using var host = await JobHost.StartAsync(settings: new Dictionary<string, string> { ["Particularidades"] = "VELTARENINTERNOS" });
        await host.TapAsync("Aceptar");
        await host.Phone.WaitForAsync("¡Selecciona una base de datos!");

        host.Phone.Pick(host.Phone.Find("Base de Datos:"), 0);
        host.Phone.Pick(host.Phone.Find("Empresa:"), 1);
        await host.TapAsync("Aceptar");

        // After the restart the connection page is not shown again, so the chosen database and
        // company were kept, and the log-in into company index 1 has no documents pending
        // signature.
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
        // A guest lands straight on the offers page, shown by its route and title at the start of
        // the screen text.
        Assert.StartsWith("== //Views_Ofertas_OfertasEmpleoPage | Ofertas de Empleo", screen);

        // The side menu, from the navigation bar's button: its header leads the guest to the log-in.
        host.Phone.Answer("No");
        host.Phone.Menu();
        await host.TapAsync("tap Iniciar sesión");
        await host.Phone.WaitForAsync("/Views_Login_LoginPage | Inicio de sesión");
    }

    /// <summary>
    /// A user with every mandatory step pending logs in after another user of the same run has
    /// logged out, and is taken through the privacy consent, certificate creation, two PIN
    /// signatures and finally the pending document.
    /// </summary>
    [Fact]
    public async Task TheMandatoryStepsAfterLogIn()
    {
        await using var host = await JobHost.StartAsync();
        // An earlier user of the same run, whose main page loads again (Mi Perfil and back), logs out.
        await host.LogInAsync("carmen.lopez@correo.es", "Carmen123");
        await host.TapAsync("tap Mi Perfil");
        await host.Phone.WaitForAsync("== //Views_Datos_MisDatosPage");
        await host.TapAsync("tap Inicio");
        await host.Phone.WaitForAsync("== //MainPage | ");
        // Settle is called once the main page is back, before its bottom bar is used for the
        // log-out.
        host.Phone.Settle();
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Cierre de sesión");
        await host.TapAsync("button Cerrar sesión");
        await host.Phone.WaitForAsync("== //Views_Inicio_SplashPage | ");

        // Cancelling the privacy consent asks for confirmation; answering Si returns to the splash
        // without a session.
        await host.SubmitLogInAsync("luis.martin@correo.es", "Luis12345");
        await host.Phone.WaitForAsync("Aceptación de RGPD");
        await host.TapAsync("Cancelar");
        await host.Phone.WaitForAsync("Es obligatorio aceptar la Política de Privacidad y Aviso Legal. ¿Estás seguro de que quieres salir?");
        host.Phone.Answer("Si");
        await host.Phone.WaitForAsync("== //Views_Inicio_SplashPage | ");

        // Accepting the privacy policy and saving moves on to the digital signature, which needs a
        // certificate first.
        await host.SubmitLogInAsync("luis.martin@correo.es", "Luis12345");
        await host.Phone.WaitForAsync("Aceptación de RGPD");
        await host.TapAsync("conforme con la Política de Privacidad");
        await host.TapAsync("Guardar");
        // Advanced signing without a certificate: it is created first.
        await host.Phone.WaitForAsync("Nuevo Certificado de Firma Digital");
        host.Type("Contraseña :", "Cert1234");
        host.Type("Repetición contraseña :", "Cert1234");
        await host.TapAsync("Crear Mi Certificado Digital y continuar");
        await host.Phone.WaitForAsync("¡Certificado creado!");
        host.Phone.Answer("Continuar");

        // The signature authorization and then the IBAN confirmation are each signed with a fresh
        // PIN through FirmarConPinAsync.
        await host.TapAsync("conforme con lo anteriormente especificado en la Autorización de la Firma Digital");
        await host.TapAsync("Guardar");
        await FirmarConPinAsync(host);
        await host.TapAsync("He leído, he entendido y confirmo el IBAN");
        await FirmarConPinAsync(host);
        // The main page goes on to his last step: the document he still has to hand in.
        await host.Phone.WaitForAsync("== //MainPage/Views_Documentos_ActSubDocumentosPage | ");

        // After the restart the log-in no longer opens the Antes de continuar... page, so each
        // accepted step was kept.
        host.Restart();
        Assert.DoesNotContain("Antes de continuar...", await host.LogInAsync("luis.martin@correo.es", "Luis12345"));
    }

    /// <summary>Signs on the PIN page with the PIN the backend sent and the certificate's key.</summary>
    static async Task FirmarConPinAsync(JobHost host)
    {
        await host.Phone.WaitForAsync("Claves de Firma");
        // The PIN is the last space-separated word of the last message in Store.Enviados, so a
        // text ending in "... 4821" types 4821; Last throws when nothing was sent.
        host.Type("Código de firma", host.Store.Enviados.Last().Texto.Split(' ').Last());
        // Cert1234 is the password the certificate was created with earlier in
        // TheMandatoryStepsAfterLogIn.
        host.Type("Contraseña del Certificado: \"", "Cert1234");
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("¡Documentos firmados correctamente!");
        await host.TapAsync("button Continuar");
    }

    /// <summary>
    /// A session kept at log-in is dropped again by logging out, and the tabs a previous user left
    /// open do not carry over to the next one.
    /// </summary>
    [Fact]
    public async Task LogOutClearsTheKeptSession()
    {
        // A client naming no company: the log-out stores database and company 0 for the next log-in.
        await using var host = await JobHost.StartAsync(settings: new Dictionary<string, string> { ["Particularidades"] = "PERSONAL7" });
        // An earlier worker of the same run opens Contactar and logs out from Chats.
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Contactar");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Chats");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Cierre de sesión");
        await host.TapAsync("button Cerrar sesión");

        // The candidate after her finds each tab at its root page, with her own bottom bar.
        await host.LogInAsync("carmen.lopez@correo.es", "Carmen123", keepSession: true);
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Chats");
        await host.Phone.WaitForAsync("== //Views_Notificaciones_NotificacionesPage | ");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Contactar");
        await host.Phone.WaitForAsync("== //Views_Configuracion_ContactarPage | ");
        Assert.DoesNotContain("tap Firma", host.Phone.Settle());

        await host.TapAsync("tap Más");
        await host.TapAsync("menu Cierre de sesión");
        await host.TapAsync("button Cerrar sesión");
        await host.Phone.WaitForAsync("== //Views_Inicio_SplashPage | ");

        // Although this log-in asked to keep the session, the log-out cleared it: after the
        // restart the app stays on the splash page rather than opening the main page.
        host.Restart();
        await host.Phone.WaitForAsync("Inicia sesión");
        Assert.StartsWith("== //Views_Inicio_SplashPage | ", host.Phone.Settle());
    }

    [Fact]
    public async Task SwitchToAnotherSavedSession()
    {
        // A client whose users log in to one of their companies: each log-in is kept as a session.
        await using var host = await JobHost.StartAsync(settings: new Dictionary<string, string> { ["Particularidades"] = "TELSAZO" });
        // Each log-in picks a company by combo index, so logging in to index 0, logging out and
        // logging in to index 1 leaves two saved sessions to choose between.
        await LogInToCompanyAsync(host, 0);
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Cierre de sesión");
        await host.TapAsync("button Cerrar sesión");
        await LogInToCompanyAsync(host, 1);
        // The session of the second log-in shows no documents pending signature, unlike the
        // session switched to below.
        Assert.DoesNotContain("Tienes documentos pendientes de firma", host.Phone.Settle());

        await host.TapAsync("tap Más");
        await host.TapAsync("menu Cambiar empresa");
        // Accepting without a session selected raises the alert; a session has to be tapped before
        // Aceptar switches.
        await host.TapAsync("button Aceptar");
        await host.Phone.WaitForAsync("Debe seleccionar una sesión válida, para poder cambiar de conexión");
        host.Phone.Answer("Aceptar");
        await host.TapAsync("tap 0001 | |  Trabajo Temporal Demo S.L.");
        await host.TapAsync("button Aceptar");

        // The worker's session of company 1 again: its dashboard and its modules in the side menu.
        await host.Phone.WaitForAsync("Tienes documentos pendientes de firma");
        await host.TapAsync("tap Más");
        await host.Phone.WaitForAsync("menu Firma de Documentos");

        // A new connection opens the log-in page and stays there.
        await host.TapAsync("menu Cambiar empresa");
        // Nueva conexión leaves the saved sessions alone and opens the log-in page inside
        // MainPage, where it stays after settling.
        await host.TapAsync("button Nueva conexión");
        await host.Phone.WaitForAsync("Views_Login_LoginPage | Inicio de sesión");
        Assert.StartsWith("== //MainPage/Views_Login_LoginPage | ", host.Phone.Settle());
    }

    /// <summary>
    /// Submits the log-in, picks the company by its index on the Me voy a conectar a... page and
    /// waits until MainPage shows.
    /// </summary>
    static async Task LogInToCompanyAsync(JobHost host, int empresa)
    {
        await host.SubmitLogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.Phone.WaitForAsync("Me voy a conectar a...");
        host.Phone.Pick(host.Phone.Find("combo Empresa:"), empresa);
        await host.TapAsync("button Aceptar");
        await host.Phone.WaitForAsync("== //MainPage | ");
    }

    [Fact]
    public async Task SelectAContractForANewRequest()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Solicitudes");
        await host.TapAsync("Consulta de Solicitudes");
        await host.TapAsync("Nueva solicitud");

        await host.Phone.WaitForAsync("Selecciona tu contrato");
        // Both contracts are offered as buttons with their workplace, company and start date; the
        // second one is chosen.
        Assert.Contains("button Tienda Centro | Supermercados Sur S.A. | Inicio del contrato:", host.Phone.Settle());
        await host.TapAsync("button Almacén Zaragoza | Logística Norte S.L.");
        await host.Phone.WaitForAsync("0 Vacaciones");
        host.Phone.Settle();
        // Index 0 of Tipo de solicitud is picked only after 0 Vacaciones shows and the screen has
        // settled.
        host.Phone.Pick(host.Phone.Find("Tipo de solicitud"), 0);

        // The first contract's vacations: 30 calendar days, 5 taken.
        await host.Phone.WaitForAsync(": 30 días, 5 disfrutados");
    }

    /// <summary>Logs in and opens the preferences from the notifications page (2: notifications switch, 4: dark mode).</summary>
    static async Task PreferenciasAsync(JobHost host, string user, string password, bool keepSession = false)
    {
        await host.LogInAsync(user, password, keepSession);
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Chats");
        await host.TapAsync("button Configuración");
        await host.Phone.WaitForAsync("Preferencias");
    }

    /// <summary>Waits until what a job changes out of sight (the backend's data, the theme) holds.</summary>
    static async Task UntilAsync(Func<bool> done)
    {
        // Polls up to 100 times, 100 ms apart, about ten seconds; the loop does not check done
        // after its last delay, so the Assert reads it once more and a condition that became true
        // then still passes.
        for (int i = 0; i < 100 && !done(); i++)
            await Task.Delay(100);
        Assert.True(done());
    }

    [Fact]
    public async Task TurnNotificationsOffAndAFailingSwitchReverts()
    {
        await using var host = await JobHost.StartAsync();
        await PreferenciasAsync(host, "carmen.lopez@correo.es", "Carmen123");

        // Tap(2) flips the notifications switch, and the backend's user record is polled until
        // RecibeNotificaciones is false.
        host.Phone.Tap(2);
        await UntilAsync(() => !host.Store.Usuarios.First(u => u.Usuario == "carmen.lopez@correo.es").RecibeNotificaciones);
        // After the restart the preferences show the switch off, read back from the backend rather
        // than from the page left behind.
        host.Restart();
        await PreferenciasAsync(host, "carmen.lopez@correo.es", "Carmen123");
        Assert.Contains("2. switch [off]", host.Phone.Settle());

        // With the backend stopped the toggle fails: the alert appears and the switch returns to
        // off instead of keeping the tapped state.
        await host.StopBackendAsync();
        host.Phone.Tap(2);
        await host.Phone.WaitForAsync("Lo sentimos, no se ha podido cambiar el estado en este momento, inténtalo de nuevo más tarde.");
        host.Phone.Answer("Aceptar");
        Assert.Contains("2. switch [off]", host.Phone.Settle());
    }

    [Fact]
    public async Task DarkModeChangesTheThemeAndSurvivesARestart()
    {
        await using var host = await JobHost.StartAsync();
        await PreferenciasAsync(host, "carmen.lopez@correo.es", "Carmen123", keepSession: true);

        // Tap(4) turns on dark mode, and the theme is polled until the application's UserAppTheme
        // is Dark.
        host.Phone.Tap(4);
        await UntilAsync(() => Application.Current!.UserAppTheme == AppTheme.Dark);

        // Because the session was kept, the restart logs in by itself and the Ofertas button
        // shows, with the dark theme still set.
        host.Restart();
        // The kept session logs in again before the main page loads its buttons.
        await host.Phone.WaitForAsync("button Ofertas");
        Assert.Equal(AppTheme.Dark, Application.Current!.UserAppTheme);
        host.Phone.Settle();
    }

    [Fact]
    public async Task DeleteMyAccountLogsOut()
    {
        await using var host = await JobHost.StartAsync();
        await PreferenciasAsync(host, "carmen.lopez@correo.es", "Carmen123");

        // Taps the delete button, confirms the question, waits for the given notice and dismisses
        // it, so one helper serves both the failing and the succeeding attempt.
        async Task EliminarAsync(string aviso)
        {
            await host.TapAsync("button Eliminar mi cuenta");
            await host.Phone.WaitForAsync("¿Estás seguro de que quieres eliminar tu cuenta?");
            host.Phone.Answer("Sí, eliminar");
            await host.Phone.WaitForAsync(aviso);
            host.Phone.Answer("Aceptar");
        }

        // Gone meanwhile (deleted from a second phone): the backend refuses the call and the session stays.
        var cuenta = host.Store.Usuarios.Single(u => u.Usuario == "carmen.lopez@correo.es");
        // Single throws unless the account is in Store exactly once; the same object is removed so
        // that the backend refuses the deletion, and then added back.
        host.Store.Usuarios.Remove(cuenta);
        await EliminarAsync("No se ha podido eliminar el usuario. Ha ocurrido un problema inesperado");
        host.Store.Usuarios.Add(cuenta);

        // With the record restored the second attempt deletes the account and names its user in
        // the notice.
        await EliminarAsync("Usuario carmen.lopez@correo.es eliminado con éxito.");

        // A log-in with the deleted account is answered with El usuario no existe., so the
        // deletion reached the backend.
        await host.SubmitLogInAsync("carmen.lopez@correo.es", "Carmen123");
        await host.Phone.WaitForAsync("El usuario no existe.");

        // The next user of the phone: Chats, which the deleted account left on its Preferencias,
        // opens anew and loads her chats with her own token.
        host.Phone.Answer("OK");
        await host.TapAsync("button Cancelar");
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Chats");
        await host.Phone.WaitForAsync("Reconocimiento médico");
    }

    /// <summary>
    /// This account starts with the forced password change, so it is saved first before the profile
    /// can show the unverified e-mail.
    /// </summary>
    [Fact]
    public async Task VerifyMyEmailFromTheProfile()
    {
        await using var host = await JobHost.StartAsync();
        await host.SubmitLogInAsync("pedro.sanchez@correo.es", "Pedro12345");
        await host.Phone.WaitForAsync("Cambio de contraseña");
        host.Type("Nueva contraseña:", "Nueva1234");
        host.Type("Confirmación nueva contraseña:", "Nueva1234");
        await host.TapAsync("Guardar");
        await host.TapAsync("tap Mi Perfil");

        await host.Phone.WaitForAsync("Correo electrónico sin verificar");
        await host.TapAsync("button (emoji3.png)");
        await host.Phone.WaitForAsync("¿Quieres verificarlo ahora?");
        host.Phone.Answer("SÍ");
        await host.Phone.WaitForAsync("¡Correo de verificación enviado con éxito!");
        // The verification mail went to the account's own address, read from the last entry of
        // Store.Enviados.
        Assert.Equal("pedro.sanchez@correo.es", host.Store.Enviados.Last().Destino);
        host.Phone.Answer("Aceptar");

        // With the backend stopped the same request fails and shows the retry message instead of
        // the success notice.
        await host.StopBackendAsync();
        await host.TapAsync("button (emoji3.png)");
        await host.Phone.WaitForAsync("¿Quieres verificarlo ahora?");
        host.Phone.Answer("SÍ");
        await host.Phone.WaitForAsync("No se ha podido enviar el correo de verificación. Inténtalo de nuevo más tarde.");
    }
}
