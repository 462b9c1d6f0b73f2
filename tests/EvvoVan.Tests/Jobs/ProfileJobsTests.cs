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
        await host.Phone.WaitForAsync("Datos generales");
        return host;
    }

    [Fact]
    public async Task TheProfileHubShowsTheSessionsTilesAndEachOpensItsPage()
    {
        await using var host = await OpenProfileAsync();

        string screen = host.Phone.Settle();
        Assert.StartsWith("== //Views_Datos_MisDatosPage", screen);
        Assert.Contains("tap Vestuario", screen);
        Assert.Contains("tap Datos IRPF", screen);

        await host.TapAsync("tap Idiomas");
        screen = await host.Phone.WaitForAsync("Habla: Medio");
        Assert.Contains("Views_Datos_IdiomasPage", screen);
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
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public async Task APhotoIsOnlyAJpegAndIsSavedAndDeleted()
    {
        await using var host = await OpenProfileAsync();
        var cuenta = host.Store.Usuarios.First(u => u.Usuario == "ana.garcia@correo.es" && u.Empresa == 1);
        byte[] foto = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Cambiar fotografía");
        await AnswerAsync(host, "Path of the file", TempFile("foto.png", foto));
        await host.Phone.WaitForAsync("Formatos permitidos: .JPG|.JPEG");
        Assert.Null(cuenta.Imagen);
        await host.TapAsync("Aceptar");

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Cambiar fotografía");
        await AnswerAsync(host, "Path of the file", TempFile("foto.jpg", foto));
        for (int i = 0; i < 100 && cuenta.Imagen == null; i++)
            await Task.Delay(100);
        Assert.Equal(Convert.ToBase64String(foto), cuenta.Imagen);

        await host.TapAsync("tap Fotografía");
        await host.TapAsync("Eliminar fotografía");
        for (int i = 0; i < 100 && cuenta.Imagen != null; i++)
            await Task.Delay(100);
        Assert.Null(cuenta.Imagen);
    }

    [Fact]
    public async Task GeneralDataAreValidatedSavedAndShownOnTheNextVisit()
    {
        await using var host = await OpenProfileAsync("carmen.lopez@correo.es", "Carmen123");
        await host.TapAsync("tap Datos generales");
        await host.Phone.WaitForAsync("edit Nombre *: \"CARMEN\"");

        host.Type("edit Nombre *", "");
        await host.TapAsync("button Guardar");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos!", "Ok");
        await host.TapAsync("edit Nombre *");
        await host.Phone.WaitForAsync("El nombre es obligatorio.");
        await host.TapAsync("Aceptar");

        host.Type("edit Nombre *", "CARMEN ROSA");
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
        await AnswerAsync(host, "Path of the file", TempFile("grande.pdf", new byte[6 * 1024 * 1024]));
        await host.Phone.WaitForAsync("El archivo seleccionado tiene 6,00");
        await host.TapAsync("Aceptar");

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
}
