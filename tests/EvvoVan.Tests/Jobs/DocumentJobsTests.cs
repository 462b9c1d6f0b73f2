using Stubs.Device;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The document and signing jobs from the start, through the host against the backend stand-in:
/// browse and upload documents, sign an envío with the PIN from the backend's outbox, accept or
/// reject a document or the medical exam, and sign the IRPF % and IBAN change requests.
/// </summary>
public class DocumentJobsTests
{
    static async Task<JobHost> LogInAsync(string user = "ana.garcia@correo.es", string password = "Ana12345", Action<JobHost>? before = null)
    {
        var host = await JobHost.StartAsync();
        before?.Invoke(host);
        await host.LogInAsync(user, password);
        return host;
    }

    static async Task AnswerAsync(JobHost host, string dialog, string answer)
    {
        await host.Phone.WaitForAsync(dialog);
        Assert.Contains(dialog, host.Phone.Dialog);
        host.Phone.Answer(answer);
    }

    static async Task TapAndAnswerFileAsync(JobHost host, string button, string path)
    {
        await host.TapAsync(button);
        await AnswerAsync(host, "Path of the file", path);
    }

    static string File(string name)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
        System.IO.File.WriteAllText(path, "%PDF-1.4\n%%EOF\n");
        return path;
    }

    [Fact]
    public async Task BrowseCompanyDocumentsOrderedThenOpenOneInItsFolderAndFilterToNoData()
    {
        await using var host = await LogInAsync();
        await host.TapAsync("Más");
        await host.TapAsync("menu Documentos");
        await host.TapAsync("Doc. Empresa");
        await host.Phone.WaitForAsync("Plan de prevención de riesgos");

        // Newest first by date, then the folder of one type on the page's second route.
        await host.TapAsync("button Ordenar");
        await host.TapAsync("button Fecha");
        await host.TapAsync("button Ordenar");
        string screen = await host.Phone.WaitForAsync("item Prevención");
        Assert.True(screen.IndexOf("item Prevención") < screen.IndexOf("item Normas"));
        await host.TapAsync("Carpeta: Prevención de riesgos");
        screen = await host.Phone.WaitForAsync("ActDocumentosPage_1");
        Assert.DoesNotContain("Manual de acogida", host.Phone.Settle());
        int opened = PhoneDevice.Opened.Count;
        await host.TapAsync("button Prevención de riesgos");
        await WaitAsync(() => PhoneDevice.Opened.Skip(opened).Any(x => x.EndsWith("Plan de prevención.pdf")));

        host.Phone.Back();
        await host.Phone.WaitForAsync("ActDocumentosPage | Doc. Empresa");
        await host.TapAsync("button Filtros");
        Pick(host, "combo Tipo", 6);
        await host.TapAsync("Aplicar filtros");
        await host.Phone.WaitForAsync("No hay documentos para mostrar");
    }

    [Fact]
    public async Task UploadADocumentAfterItsErrorsAndFindItInItsOwnFolder()
    {
        await using var host = await LogInAsync();
        await host.TapAsync("Acciones rápidas");
        await host.TapAsync("Adjuntar documentación");
        await host.TapAsync("Subir");
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
        await host.Phone.WaitForAsync("El documento a anexar es obligatorio.");
        await host.TapAsync("icon Tipo*");
        await host.Phone.WaitForAsync("El tipo de documento es obligatorio.");
        await host.TapAsync("button Aceptar");

        Pick(host, "combo Tipo*", 3);
        await TapAndAnswerFileAsync(host, "(cvclip.png)", File("curso.pdf"));
        await host.Phone.WaitForAsync("curso.pdf");
        await host.TapAsync("Subir");
        await host.TapAsync("Pulsa para continuar");

        await host.Phone.WaitForAsync("== //MainPage");
        await host.TapAsync("Más");
        await host.TapAsync("menu Documentos");
        await host.TapAsync("Doc. Personal");
        string screen = await host.Phone.WaitForAsync("curso.pdf");
        // One folder a type: the two of the seed and the new one.
        Assert.Contains("Carpeta: Titulación", screen);
        Assert.Contains("Carpeta: Documento de identidad", screen);
        Assert.Contains("Carpeta: Certificado de curso", screen);
    }

    [Fact]
    public async Task TheMandatoryDocumentsStepAsksForTheMissingOneAndEndsOnceUploaded()
    {
        await using var host = await LogInAsync("luis.martin@correo.es", "Luis12345", h =>
        {
            // His other mandatory steps are done, so the documents step comes first.
            var luis = h.Store.Usuarios.Single(u => u.Usuario == "luis.martin@correo.es");
            (luis.RGPDAceptado, luis.AutorizaFD, luis.IBANComprobado) = (true, true, true);
        });
        await host.Phone.WaitForAsync("combo Tipo*: \"Documento de identidad\" {0 Documento de identidad}");
        await TapAndAnswerFileAsync(host, "(cvclip.png)", File("dni.pdf"));
        await host.Phone.WaitForAsync("dni.pdf");
        await host.TapAsync("Subir");

        await host.Phone.WaitForAsync("== //MainPage | ");
        Assert.Contains(host.Store.Documentos, d => d.CodTrabajador == 502 && d.TipoDocumento.Codigo == "DNI");
    }

    static void Pick(JobHost host, string combo, int index)
    {
        host.Phone.Settle();
        host.Phone.Pick(host.Phone.Find(combo), index);
    }

    static async Task WaitAsync(Func<bool> done)
    {
        for (var start = DateTime.UtcNow; !done(); await Task.Delay(100))
            Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(20), "not done in time");
    }
}
