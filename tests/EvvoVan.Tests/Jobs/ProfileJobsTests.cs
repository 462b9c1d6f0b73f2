/*
 * The alias reaches the backend's assembly, whose Pdf builder makes a real PDF for the CV job.
 * ProfileJobsTests logs in, opens the profile hub, drives each tile's page through the screen
 * listing, and checks the Store after saving, and again on a revisit where the page must reload
 * it. AnswerAsync here waits for the text anywhere on screen and answers, without checking that it
 * is the dialog. UntilAsync polls the store for work the app finishes in the background.
 * ProfileRulesTests calls an ascendant's view model validation and the calendar control directly,
 * with no host.
 */
extern alias Backend;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// My profile: the hub reached by the bottom bar's "Mi Perfil", and the pages its tiles open.
/// </summary>
public class ProfileJobsTests
{
    /// <summary>Logs in and opens the profile hub from the bottom bar.</summary>
    static async Task<JobHost> OpenProfileAsync(string user = "ana.garcia@correo.es", string password = "Ana12345")
    {
        var host = await JobHost.StartAsync();
        await host.LogInAsync(user, password);
        await host.TapAsync("Mi Perfil");
        // Waiting for the first tile makes sure the hub has loaded before a test taps on it.
        await host.Phone.WaitForAsync("Datos generales");
        return host;
    }

    /// <summary>Waits for the dialog holding text and answers it.</summary>
    static async Task AnswerAsync(JobHost host, string text, string answer)
    {
        await host.Phone.WaitForAsync(text);
        host.Phone.Answer(answer);
    }

    static string TempFile(string name, byte[] bytes)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
        // The bytes are written as given, so tests can compare the stored data with them exactly.
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>Waits until the backend's data holds what the job left there.</summary>
    static async Task UntilAsync(Func<bool> condition)
    {
        // The condition is polled up to 100 times, 100 ms apart, so about ten seconds. The final
        // assert checks again, so a late success still passes.
        for (int i = 0; i < 100 && !condition(); i++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task TheProfileHubShowsTheSessionsTilesAndEachOpensItsPage()
    {
        await using var host = await OpenProfileAsync();

        string screen = host.Phone.Settle();
        // The listing starts with the header, so this checks the hub's route.
        Assert.StartsWith("== //Views_Datos_MisDatosPage", screen);
        Assert.Contains("tap Vestuario", screen);
        Assert.Contains("tap Datos IRPF", screen);

        await host.TapAsync("tap Idiomas");
        screen = await host.Phone.WaitForAsync("Habla: Medio");
        Assert.Contains("Views_Datos_IdiomasPage", screen);
    }

    [Fact]
    public async Task APhotoIsOnlyAJpegAndIsSavedAndDeleted()
    {
        await using var host = await OpenProfileAsync();
        var cuenta = host.Store.Usuarios.First(u => u.Usuario == "ana.garcia@correo.es" && u.Empresa == 1);
        // The same bytes are used for both attempts. Only the file name's extension changes
        // between the refused and the accepted one.
        byte[] foto = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Cambiar fotografía");
        await AnswerAsync(host, "Path of the file", TempFile("foto.png", foto));
        await host.Phone.WaitForAsync("Formatos permitidos: .JPG|.JPEG");
        // The refused file must leave the account's image unset.
        Assert.Null(cuenta.Imagen);
        await host.TapAsync("Aceptar");

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Cambiar fotografía");
        await AnswerAsync(host, "Path of the file", TempFile("foto.jpg", foto));
        // The store keeps the image as base64 of exactly the bytes chosen.
        await UntilAsync(() => cuenta.Imagen == Convert.ToBase64String(foto));

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Eliminar fotografía");
        await UntilAsync(() => cuenta.Imagen == null);
    }

    [Fact]
    public async Task GeneralDataAreValidatedSavedAndShownOnTheNextVisit()
    {
        await using var host = await OpenProfileAsync("carmen.lopez@correo.es", "Carmen123");
        await host.TapAsync("tap Datos generales");
        await host.Phone.WaitForAsync("edit Nombre *: \"CARMEN\"");
        await host.Phone.WaitForAsync("combo Sexo: \"Femenino\"");

        host.Type("edit Nombre *", "");
        // An empty name and a bad NIF are saved together. Each field's error is then viewed by
        // tapping the field.
        host.Type("edit NIF *", "12345678A");
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos!", "Ok");
        await host.TapAsync("edit Nombre *");
        await host.Phone.WaitForAsync("El nombre es obligatorio.");
        await host.TapAsync("Aceptar");
        await host.TapAsync("edit NIF *");
        await host.Phone.WaitForAsync("NIF incorrecto.");
        await host.TapAsync("Aceptar");

        host.Type("edit Nombre *", "CARMEN ROSA");
        // This NIF passes the format check but is refused as already registered.
        host.Type("edit NIF *", "12345678Z");
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos!", "Ok");
        await host.TapAsync("edit NIF *");
        await host.Phone.WaitForAsync("NIF ya registrado.");
        await host.TapAsync("Aceptar");

        host.Type("edit NIF *", "34567890V");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Datos actualizados correctamente!");
        Assert.Equal("CARMEN ROSA", host.Store.Candidatos.First(c => c.Codigo == 1003).Nombre);

        // Going back and opening the page again must show the saved name, not the one entered
        // earlier.
        host.Phone.Back();
        await host.TapAsync("tap Datos generales");
        await host.Phone.WaitForAsync("edit Nombre *: \"CARMEN ROSA\"");
    }

    [Fact]
    public async Task ANewCvIsPickedWithinTheSizeLimitAndSaved()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Currículum");
        await host.Phone.WaitForAsync("CV_Ana_Garcia.pdf");

        await host.TapAsync("(cvclip_secondary.png)");
        // A 6 MiB file of zeros is over the limit. The message shows its size with a comma
        // decimal, and the file is deleted right after.
        string grande = TempFile("grande.pdf", new byte[6 * 1024 * 1024]);
        await AnswerAsync(host, "Path of the file", grande);
        await host.Phone.WaitForAsync("El archivo seleccionado tiene 6,00");
        File.Delete(grande);
        await host.TapAsync("Aceptar");

        // The CV is a real PDF built by the backend, and its bytes must come back unchanged from
        // the store.
        byte[] cv = Backend::EvvoVan.Backend.Pdf.Create("Currículum", new[] { "Ana García Pérez. Carretillera." });
        await host.TapAsync("(cvclip_secondary.png)");
        await AnswerAsync(host, "Path of the file", TempFile("CV_Ana_2025.pdf", cv));
        await host.Phone.WaitForAsync("CV_Ana_2025.pdf");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Currículum actualizado correctamente!");

        var guardado = host.Store.CVs.Single(x => x.Candidato == 1001);
        Assert.EndsWith("CV_Ana_2025.pdf", guardado.Nombre);
        Assert.Equal(cv, guardado.CV);
    }

    [Fact]
    public async Task AStudyIsAddedEditedAndDeleted()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Estudios");
        await host.TapAsync("Nuevo Estudio");
        // Cancelar closes a new form without saving, before a second one is opened.
        await host.TapAsync("button Cancelar");
        await host.TapAsync("Nuevo Estudio");
        await host.Phone.WaitForAsync("Nivel de estudios *: \"Selecciona\"");

        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
        await host.TapAsync("combo Nivel de estudios *");
        await host.Phone.WaitForAsync("El nivel de estudio es obligatorio.");
        await host.TapAsync("Aceptar");

        // Picking a level loads its titles. The wait for one of them makes sure the title combo
        // has choices before it is picked.
        host.Phone.Pick(host.Phone.Find("combo Nivel de estudios *"), 4);
        await host.Phone.WaitForAsync("Grado en Administración de Empresas");
        host.Phone.Pick(host.Phone.Find("combo Título *"), 1);
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Estudio guardado correctamente!");
        await host.TapAsync("Continuar");
        await host.TapAsync("button Grado en Administración de Empresas");

        await host.Phone.WaitForAsync("edit Horas: \"0\"");
        // The page loads on a background thread; where the level's own check comes after the load
        // (a fast backend on a busy machine), it reloads the titles and the title is chosen again.
        if (host.Phone.Settle().Contains("combo Título *: \"Selecciona\""))
            host.Phone.Pick(host.Phone.Find("combo Título *"), 1);
        host.Type("edit Especialidad", "Finanzas");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Estudio guardado correctamente!");
        // The study saved with title code "41" now holds the typed specialty.
        Assert.Equal("Finanzas", host.Store.Estudios.Single(e => e.Titulo == "41").Especialidad);
        await host.TapAsync("Continuar");

        // The study's button text now includes its specialty line.
        await host.TapAsync("button Grado en Administración de Empresas | Especialidad: Finanzas");
        await host.TapAsync("button Eliminar");
        await AnswerAsync(host, "Se eliminará el estudio, ¿estás seguro?", "Sí");
        await host.Phone.WaitForAsync("¡Estudio eliminado correctamente!");
        Assert.DoesNotContain(host.Store.Estudios, e => e.Titulo == "41");
    }

    [Fact]
    public async Task ALanguageNeedsItsLevelsAndIsAddedEditedAndDeleted()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Idiomas");
        await host.TapAsync("Agregar Idioma");
        await host.Phone.WaitForAsync("combo Idioma *: \"Español\"");
        host.Phone.Pick(host.Phone.Find("combo Idioma *"), 2);

        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
        await host.TapAsync("combo Habla *");
        await host.Phone.WaitForAsync("El nivel de habla es obligatorio.");
        await host.TapAsync("Aceptar");

        foreach (string nivel in new[] { "Habla *", "Escribe *", "Traduce *", "Lee *" })
            host.Phone.Pick(host.Phone.Find("combo " + nivel), 3);
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Idioma guardado correctamente!");
        await host.TapAsync("Continuar");
        await host.TapAsync("button Francés");

        await host.Phone.WaitForAsync("combo Lee *: \"Medio\"");
        // Index 5 is stored as Lee 4 and comes back as "Muy alto" on the next visit.
        host.Phone.Pick(host.Phone.Find("combo Lee *"), 5);
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Idioma guardado correctamente!");
        Assert.Equal(4, host.Store.Idiomas.Single(i => i.Idiom == "FR").Lee);
        await host.TapAsync("Continuar");

        await host.TapAsync("button Francés");
        await host.Phone.WaitForAsync("combo Lee *: \"Muy alto\"");
        await host.TapAsync("button Eliminar");
        await AnswerAsync(host, "Se eliminará el idioma, ¿estás seguro?", "Sí");
        await host.Phone.WaitForAsync("¡Idioma eliminado correctamente!");
        Assert.DoesNotContain(host.Store.Idiomas, i => i.Idiom == "FR");
    }

    [Fact]
    public async Task AnExperienceEndsAfterItStartsAndIsAddedAndDeleted()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Experiencia");
        await host.TapAsync("Nueva Experiencia");
        // Eliminar on a new, unsaved form just closes it.
        await host.TapAsync("button Eliminar");
        await host.TapAsync("Nueva Experiencia");
        await host.Phone.WaitForAsync("combo Puesto *: \"Selecciona\"");

        // Dates are typed through the date editor's parse in the current culture. Here the end
        // comes before the start, which must be refused.
        host.Type("date Fecha desde *", "01/03/2021");
        host.Type("date Fecha hasta", "01/02/2021");
        host.Type("edit Empresa *", "Transportes Aragón");
        host.Phone.Pick(host.Phone.Find("combo Sector *"), 1);
        host.Phone.Pick(host.Phone.Find("combo Área funcional *"), 1);
        host.Phone.Pick(host.Phone.Find("combo Puesto *"), 2);
        host.Type("edit Funciones *", "Carga y descarga con carretilla");
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
        await host.TapAsync("date Fecha hasta");
        await host.Phone.WaitForAsync("La fecha hasta debe ser posterior a la fecha desde");
        await host.TapAsync("Aceptar");

        host.Type("date Fecha hasta", "30/06/2022");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Experiencia guardada correctamente!");
        await host.TapAsync("Continuar");
        await host.TapAsync("button Transportes Aragón");
        await host.Phone.WaitForAsync("edit Funciones *: \"Carga y descarga con carretilla\"");

        // Still working there: the end date is cleared and saved as none.
        await host.Phone.WaitForAsync("combo Puesto *: \"Carretillero\"");
        // Typing an empty string clears the date editor to null.
        host.Type("date Fecha hasta", "");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Experiencia guardada correctamente!");
        Assert.Null(host.Store.Experiencias.Single(e => e.NombreEmpresa == "Transportes Aragón").FechaFin);
        await host.TapAsync("Continuar");
        await host.TapAsync("button Transportes Aragón");
        await host.Phone.WaitForAsync("edit Funciones *: \"Carga y descarga con carretilla\"");

        await host.TapAsync("button Eliminar");
        await AnswerAsync(host, "Se eliminará la experiencia, ¿estás seguro?", "Sí");
        await host.Phone.WaitForAsync("¡Experiencia eliminada correctamente!");
        Assert.DoesNotContain(host.Store.Experiencias, e => e.NombreEmpresa == "Transportes Aragón");
    }

    [Fact]
    public async Task TheClassificationNeedsAllItsFieldsAndIsSaved()
    {
        await using var host = await OpenProfileAsync("carmen.lopez@correo.es", "Carmen123");
        await host.TapAsync("tap Clasificación");
        // The level starts empty, and its choices are listed after it.
        await host.Phone.WaitForAsync("combo Nivel de Experiencia*: \"\" {0 Sin experiencia");

        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "¡Debes proporcionar, todos los campos de la clasificación!", "Ok");

        foreach (string campo in new[] { "Área Funcional*", "Sector*", "Puesto*", "Nivel de Experiencia*" })
            host.Phone.Pick(host.Phone.Find("combo " + campo), 1);
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Clasificación actualizada correctamente!");
        var guardada = host.Store.Clasificaciones.Single(c => c.Codigo == 1003);
        // Index 1 of each combo is saved as code "2" for area and sector.
        Assert.Equal(("2", "2"), (guardada.AreaFun, guardada.Sector));
    }

    [Fact]
    public async Task UniformSizesAreSavedAndShownOnTheNextVisit()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Vestuario");
        await host.Phone.WaitForAsync("combo Talla: \"M\"");

        // The garment combo is found by the start of its choices list rather than by its label.
        // Index 2 is the size stored as "42".
        host.Phone.Pick(host.Phone.Find("{0 38 |"), 2);
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "¿Deseas continuar con la solicitud?", "Cancelar");
        // Cancelling the confirmation must leave no size saved.
        Assert.DoesNotContain(host.Store.Tallas, t => t.Candidato == 1001 && t.IdPrenda == "PAN");
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "¿Deseas continuar con la solicitud?", "Ok");
        await host.Phone.WaitForAsync("¡Tallas del vestuario, actualizadas correctamente!");
        Assert.Equal("42", host.Store.Tallas.Single(t => t.Candidato == 1001 && t.IdPrenda == "PAN").IdTalla);

        await host.TapAsync("Continuar");
        await host.TapAsync("tap Vestuario");
        await host.Phone.WaitForAsync("combo Talla: \"42\"");
    }

    [Fact]
    public async Task TheCalendarShowsTheMonthAndADaysDetail()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        // Here the menu is opened through its "tap" line, not by a looser text match.
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Mi Calendario Laboral");
        // The events header carries the current month's name in Spanish.
        await host.Phone.WaitForAsync("label EVENTOS (" + DateTime.Today.ToString("MMMM", System.Globalization.CultureInfo.GetCultureInfo("es-ES")));

        // The first weekday of the month is a working day. The first Sunday, always within the
        // first seven days, is a day off.
        var mes = Enumerable.Range(1, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month)).Select(d => new DateTime(DateTime.Today.Year, DateTime.Today.Month, d)).ToList();
        int laborable = mes.First(d => d.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)).Day;
        int festivo = mes.First(d => d.DayOfWeek == DayOfWeek.Sunday).Day;

        // Each day button's text is its day number.
        await host.TapAsync("button " + laborable);
        await host.Phone.WaitForAsync("Jornada en Almacén Zaragoza | 08:00 - 15:00");
        await host.TapAsync("button " + festivo);
        string screen = await host.Phone.WaitForAsync("item Sin jornada laboral");
        Assert.DoesNotContain("Jornada en Almacén Zaragoza", screen);
    }

    [Fact]
    public async Task IrpfDataWithDescendantsAndAscendantsAreSignedWithTheModelo145Pin()
    {
        await using var host = await OpenProfileAsync();
        await host.TapAsync("tap Datos IRPF");
        // The data load ends in read mode, so Modificar waits for it.
        await host.Phone.WaitForAsync("edit Año de nacimiento: \"1990\"");
        // Settling after the load lets read mode take hold before Modificar is tapped.
        host.Phone.Settle();
        await host.TapAsync("button Modificar");

        await host.TapAsync("Nuevo descendiente");
        // Saving a new descendant with no year is refused first. The field's message is viewed by
        // tapping it.
        await host.TapAsync("Guardar y continuar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos!", "Ok");
        await host.TapAsync("edit Año nacimiento");
        await host.Phone.WaitForAsync("Año de nacimiento obligatorio (no puede ser superior al año actual)");
        await host.TapAsync("Aceptar");
        host.Type("edit Año nacimiento", "2015");
        await host.TapAsync("Guardar y continuar");
        await host.TapAsync("Nuevo ascendiente");
        await host.Phone.WaitForAsync("edit Año nacimiento");
        host.Type("edit Año nacimiento", "1950");
        await host.TapAsync("Guardar y continuar");
        await host.Phone.WaitForAsync("button Descendiente nacido en 2015");
        await host.Phone.WaitForAsync("button Ascendiente nacido en 1950");

        await host.TapAsync("Firmar y enviar");
        await host.TapAsync("button Enviar y Firmar");
        await AnswerAsync(host, "No se ha podido firmar. ¡Rellena todos los campos!", "Ok");
        await host.TapAsync("edit Código de firma");
        await host.Phone.WaitForAsync("El código de firma no puede estar en blanco");
        await host.TapAsync("Aceptar");

        // The PIN comes from the message tagged "(N4MI)" and not from the general signing message.
        string pin = host.Store.Enviados.Last(e => e.Texto.Contains("(N4MI)")).Texto[^6..];
        host.Type("edit Código de firma", pin);
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("¡Datos y Modelo 145 de IRPF guardado y enviado correctamente por e-mail!");
        var firmado = host.Store.DatosIRPF.Single(d => d.Candidato == 1001);
        // Each list must hold exactly one person, with the typed birth year.
        Assert.Equal((short?)2015, Assert.Single(firmado.Descencientes).FechaNacimiento);
        Assert.Equal((short?)1950, Assert.Single(firmado.Ascencientes).FechaNacimiento);
        // Signed from the phone's own address.
        Assert.Contains("Modelo 145 firmado por ana.garcia@correo.es desde " + await new EvvoVan.Helpers.FuncionesGlobales().GetIP(), host.Store.Registro);

        await host.TapAsync("Continuar");
        // Going back and opening the tile again must show the saved descendant.
        host.Phone.Back();
        await host.TapAsync("tap Datos IRPF");
        await host.Phone.WaitForAsync("button Descendiente nacido en 2015");
    }

    [Fact]
    public async Task AForcedDigitalCertificateNeedsMatchingPasswordsAndIsCreated()
    {
        await using var host = await JobHost.StartAsync();
        // Only the login form is submitted, because this user still faces the mandatory steps. The
        // consent tick comes first.
        await host.SubmitLogInAsync("luis.martin@correo.es", "Luis12345");
        await host.TapAsync("check [ ] He leído");
        await host.TapAsync("button Guardar");
        string screen = await host.Phone.WaitForAsync("Crear Mi Certificado Digital y continuar");
        // No cancel button means the certificate step cannot be skipped.
        Assert.DoesNotContain("button Cancelar", screen);

        host.Type("edit Contraseña", "Clave123");
        host.Type("edit Repetición contraseña", "Clave124");
        // The mismatch message appears while typing, before any submit.
        await host.Phone.WaitForAsync("La contraseña y su repetición no coinciden");
        await host.TapAsync("Crear Mi Certificado Digital y continuar");
        await host.Phone.WaitForAsync("No se ha podido crear el certificado. ¡Revisa los datos introducidos!");
        var luis = host.Store.Usuarios.First(u => u.Usuario == "luis.martin@correo.es");
        // A failed attempt must store no certificate password.
        Assert.Null(luis.ClavePFX);

        host.Type("edit Repetición contraseña", "Clave123");
        await host.TapAsync("Crear Mi Certificado Digital y continuar");
        await AnswerAsync(host, "¡Tu certificado digital se ha creado correctamente!", "Continuar");
        // After creation the app moves on to the redirect route under the main page.
        await host.Phone.WaitForAsync("== //MainPage/Views_Otros_RedirectPage |");
        Assert.Equal("Clave123", luis.ClavePFX);
    }
}

/// <summary>
/// The rules the profile jobs rest on: an ascendant's birth year, and the calendar's days.
/// </summary>
public class ProfileRulesTests
{
    /// <summary>
    /// An empty year must give the required message, 1753 must give the lower-bound message, and
    /// 1950 must give no error.
    /// </summary>
    [Theory]
    [InlineData("", "Año de nacimiento obligatorio (no puede ser superior al año actual)")]
    [InlineData("1753", "Año de nacimiento debe ser superior a 1753")]
    [InlineData("1950", "")]
    public void AnAscendantsBirthYearIsAPastYearAfter1753(string anyo, string error)
    {
        var vm = new EvvoVan.ViewModels.MisDatos.ActAscendienteViewModel();
        vm.FechaNacimiento.Value = anyo;

        // Validation runs only when called, not when the value is set.
        vm.ValidateFechaNacimiento();

        Assert.Equal(error, vm.FechaNacimiento.Error);
        // IsValid must be true exactly when the error is empty.
        Assert.Equal(error == "", vm.FechaNacimiento.IsValid);
    }

    [Fact]
    public void TheCalendarShowsItsMonthsDaysStyledByItsHandlerAndATapSelectsOne()
    {
        // Without trailing days, only the displayed month's own days are day buttons. This
        // February has 28 of them.
        var calendar = new DevExpress.Maui.Editors.DXCalendar { DisplayDate = new DateTime(2025, 2, 10), ShowTrailingDays = false };
        DateTime? elegido = null;
        calendar.SelectedDateChanged += (s, e) => elegido = e.NewValue;
        // The handler bolds only the 14th. Returning null for the other days must leave them with
        // no font attributes.
        calendar.CustomDayCellAppearance += (s, e) => e.FontAttributes = e.Date.Day == 14 ? FontAttributes.Bold : null;
        calendar.SelectedDate = new DateTime(2025, 2, 1);

        // The calendar's only visual child is the layout of the month.
        var mes = (Layout)((IVisualTreeElement)calendar).GetVisualChildren().Single();
        // Only buttons whose text is a number count as days, and they come in day order.
        var dias = mes.Children.OfType<Button>().Where(b => int.TryParse(b.Text, out _)).ToList();
        Assert.Equal(28, dias.Count);
        // Index 13 is the 14th because the list starts at day 1.
        Assert.Equal(FontAttributes.Bold, dias[13].FontAttributes);
        Assert.Equal(FontAttributes.None, dias[12].FontAttributes);

        ((IButton)dias[13]).Clicked();
        // Clicking the 14th's button must raise SelectedDateChanged and replace the preset
        // selected date.
        Assert.Equal(new DateTime(2025, 2, 14), elegido);
        Assert.Equal(new DateTime(2025, 2, 14), calendar.SelectedDate);
    }
}
