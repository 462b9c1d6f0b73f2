/*
 * Each job starts a fresh host, logs in, and drives the app through the phone's screen listing. It
 * taps, types into and picks from lines found by their text, and waits for text to appear.
 * Outcomes are then checked in the host's Store, whose records the app's calls change.
 * PhoneDevice.Opened records files the app opens; tests note its count before an action and wait
 * for it to grow. Pin, Envio and Pick turn store messages, dates and unstable combos into the
 * exact strings and steps the screen needs.
 */
using System.Globalization;
using Stubs.Device;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The document and signing jobs from the start, through the host against the backend stand-in:
/// browse and upload documents, sign an envío with the PIN from the backend's outbox, accept or
/// reject a document or the medical exam, and sign the IRPF % and IBAN change requests.
/// </summary>
public class DocumentJobsTests
{
    /// <summary>
    /// The before callback runs after the host starts but before login, so store changes made there
    /// shape the login flow and the first pages.
    /// </summary>
    static async Task<JobHost> LogInAsync(string user = "ana.garcia@correo.es", string password = "Ana12345", Action<JobHost>? before = null)
    {
        var host = await JobHost.StartAsync();
        before?.Invoke(host);
        await host.LogInAsync(user, password);
        return host;
    }

    /// <summary>The envío's line on the signing list: its start date, as the card shows it.</summary>
    static string Envio(int days) => DateTime.Today.AddDays(days).ToString("dd MMMM yyyy", new CultureInfo("es-ES"));

    /// <summary>The code of the last signing PIN the backend sent.</summary>
    static string Pin(JobHost host) => host.Store.Enviados.Last(e => e.Texto.Contains("código de firma")).Texto[^6..];

    /// <summary>Opens the envío starting in three days from the signing list and views all its documents.</summary>
    static async Task OpenTheEnvioAndViewItsDocumentsAsync(JobHost host)
    {
        await host.TapAsync("button Firmar");
        // The envío's line text is its card's label texts joined by " | ", ending with the start
        // date as Envio formats it.
        await host.TapAsync("button PIN | Contrato: 007001 | Mozo de almacén | Almacén Zaragoza | Fecha inicio: |  " + Envio(3));
        // The count is taken before the tap so the wait below succeeds only on a file opened by
        // this tap.
        int opened = PhoneDevice.Opened.Count;
        await host.TapAsync("Visualizar todos los documentos");
        await WaitAsync(() => PhoneDevice.Opened.Count > opened);
    }

    static async Task AnswerAsync(JobHost host, string dialog, string answer)
    {
        await host.Phone.WaitForAsync(dialog);
        // Checking the dialog itself, not just the screen, makes sure the answer goes to the
        // dialog that holds the text.
        Assert.Contains(dialog, host.Phone.Dialog);
        host.Phone.Answer(answer);
    }

    static async Task TapAndAnswerFileAsync(JobHost host, string button, string path)
    {
        // The tap opens a file prompt, which is answered with the path.
        await host.TapAsync(button);
        await AnswerAsync(host, "Path of the file", path);
    }

    static string File(string name)
    {
        // A GUID prefix keeps paths unique across runs while keeping the given name as the suffix,
        // which the screen and store checks look for.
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
        // Text positions in the screen listing show the order: the Prevención item must come
        // before Normas.
        Assert.True(screen.IndexOf("item Prevención") < screen.IndexOf("item Normas"));
        await host.TapAsync("Carpeta: Prevención de riesgos");
        // The folder opens the same page on its second route, shown in the header as the "_1"
        // suffix.
        screen = await host.Phone.WaitForAsync("ActDocumentosPage_1");
        Assert.DoesNotContain("Manual de acogida", host.Phone.Settle());
        int opened = PhoneDevice.Opened.Count;
        await host.TapAsync("button Prevención de riesgos");
        // Skip restricts the check to files opened after the tap.
        await WaitAsync(() => PhoneDevice.Opened.Skip(opened).Any(x => x.EndsWith("Plan de prevención.pdf")));

        host.Phone.Back();
        // Back returns to the page's first route, whose header still carries the Doc. Empresa
        // title.
        await host.Phone.WaitForAsync("ActDocumentosPage | Doc. Empresa");
        await host.TapAsync("button Filtros");
        // Index 6 in the type combo's listed choices is a type with no documents, so filtering
        // must end on the empty message.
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
        // Uploading with nothing filled in fails as a whole first. The field errors are then shown
        // one by one.
        await AnswerAsync(host, "No se ha podido guardar. ¡Revisa los datos introducidos!", "Ok");
        await host.Phone.WaitForAsync("El documento a anexar es obligatorio.");
        await host.TapAsync("combo Tipo*");
        // Tapping the invalid field brings up its message, which Aceptar closes.
        await host.Phone.WaitForAsync("El tipo de documento es obligatorio.");
        await host.TapAsync("button Aceptar");

        Pick(host, "combo Tipo*", 3);
        // The attach control is an image button, so its line is its file name in parentheses.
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
        // The step preselects the one missing type, which is its only choice.
        await host.Phone.WaitForAsync("combo Tipo*: \"Documento de identidad\" {0 Documento de identidad}");
        await TapAndAnswerFileAsync(host, "(cvclip.png)", File("dni.pdf"));
        await host.Phone.WaitForAsync("dni.pdf");
        await host.TapAsync("Subir");

        // The main page header, with its empty title, shows that the documents step has ended.
        await host.Phone.WaitForAsync("== //MainPage | ");
        Assert.Contains(host.Store.Documentos, d => d.CodTrabajador == 502 && d.TipoDocumento.Codigo == "DNI");
    }

    [Fact]
    public async Task SignAnEnvioWithThePinFromTheOutboxAfterTheCodeChecks()
    {
        await using var host = await LogInAsync();
        await OpenTheEnvioAndViewItsDocumentsAsync(host);
        await host.TapAsync("Aceptar o rechazar todos");
        await host.TapAsync("He leído, he entendido y acepto");
        await host.TapAsync("Aceptar Todos Docs");
        await host.Phone.WaitForAsync("¿Quieres solicitar ahora el código de firma?");
        await host.TapAsync("button Sí");

        // Signing with an empty code shows the field's bottom text in parentheses, as the screen
        // prints editor errors.
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("(Introduce el código de firma.)");
        // A wrong code must be refused before the real PIN is typed.
        host.Type("edit Código de firma", "000000");
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("(El código de firma no es correcto.)");
        // Pin reads the latest PIN message in the outbox, so a new code sent in the meantime is
        // the one used.
        host.Type("edit Código de firma", Pin(host));
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("¡Documentos firmados correctamente!");
        Assert.True(host.Store.Envios.Single(e => e.IdDoc == "ENV-1").EnvioFirmado);

        await host.TapAsync("button Continuar");
        // The wait needs the later envío to be shown and the signed one to be gone from the list.
        Assert.DoesNotContain(Envio(3), await host.WaitForAsync(Envio(30), gone: Envio(3)));
    }

    [Fact]
    public async Task WithTheSigningAssistantAcceptingAllAsksForTheCodeOnceItIsStored()
    {
        await using var host = await LogInAsync(before: h =>
        {
            // The assistant flag must be on before login for the acceptance tick to ask for the
            // code.
            var ana = h.Store.Usuarios.First(u => u.Usuario == "ana.garcia@correo.es");
            ana.Modulos.AsistenteFirma.Activo = true;
            // A code was sent a moment ago, for signing her other envío.
            h.Store.GenerarPin(ana, "FIRMADOCS");
        });
        await OpenTheEnvioAndViewItsDocumentsAsync(host);
        await host.TapAsync("Aceptar o rechazar todos");
        // Ticking the acceptance stores it and then asks for the code once: one code beside the earlier one.
        await host.TapAsync("He leído, he entendido y acepto");
        await host.Phone.WaitForAsync("Claves de Firma");
        host.Phone.Settle();
        // Exactly two messages are expected, the earlier one and the one asked for here, so the
        // code is requested only once.
        Assert.Equal(2, host.Store.Enviados.Count(e => e.Texto.Contains("código de firma")));
    }

    [Fact]
    public async Task SigningSelectedEnviosNeedsOneWaivingAMandatoryExamCancelsItAndTheRestSignWithOnePin()
    {
        await using var host = await LogInAsync(before: h =>
        {
            // The user's signing method and ENV-2's mandatory exam flag are set before login, so
            // the list and the exam step follow them.
            h.Store.Usuarios.First(u => u.Usuario == "ana.garcia@correo.es").Modulos.MetodoFirma = "3";
            h.Store.Envios.Single(e => e.IdDoc == "ENV-2").RecObligatorio = true;
        });
        await host.TapAsync("button Firmar");
        await host.Phone.WaitForAsync("SELECCIÓN");
        host.Phone.Settle();
        await host.TapAsync("button Firmar");
        // Signing with nothing selected is refused by a dialog.
        await AnswerAsync(host, "¡Selecciona al menos un documento!", "Ok");

        // The envío with the exam ticked and signed: waiving its exam rejects it.
        await host.TapAsync("SELECCIÓN DESACTIVADA");
        await host.Phone.WaitForAsync("SELECCIÓN ACTIVADA");
        // Find gives the envío item's line, and the line after it is the item's own tick control,
        // which the screen walks right after the item.
        host.Phone.Tap(host.Phone.Find("item PIN | Contrato: 007001 | Mozo de almacén | Almacén Zaragoza | Fecha inicio: |  " + Envio(30)) + 1);
        await host.TapAsync("button Firmar");
        await host.TapAsync("RENUNCIO al reconocimiento médico");
        await host.TapAsync("Guardar selección");
        await AnswerAsync(host, "¡Proceso de firma cancelado!", "Ok");
        // Waiving a mandatory exam cancels signing and leaves every document of that envío
        // rejected.
        Assert.All(host.Store.Envios.Single(e => e.IdDoc == "ENV-2").Docs, d => Assert.Equal("Rechazado", d.Estado));

        // The other envío ticked and signed with the PIN: the result page stays until Continuar.
        await host.TapAsync("SELECCIÓN DESACTIVADA");
        await host.TapAsync("Seleccionar todos");
        await host.TapAsync("button Firmar");
        await host.Phone.WaitForAsync("Claves de Firma");
        host.Type("edit Código de firma", Pin(host));
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("¡Todos los Documentos firmados correctamente!");
        Assert.True(host.Store.Envios.Single(e => e.IdDoc == "ENV-1").EnvioFirmado);
        await host.TapAsync("button Continuar");
        // The wait needs selection mode back and the signed envío's line gone.
        await host.WaitForAsync("SELECCIÓN DESACTIVADA", gone: Envio(3));
    }

    [Fact]
    public async Task WaivingAnOptionalExamStillAcceptsAndSignsTheSelectedEnvios()
    {
        await using var host = await LogInAsync(before: h => h.Store.Usuarios.First(u => u.Usuario == "ana.garcia@correo.es").Modulos.MetodoFirma = "3");
        await host.TapAsync("button Firmar");
        await host.TapAsync("SELECCIÓN DESACTIVADA");
        await host.TapAsync("Seleccionar todos");
        await host.TapAsync("button Firmar");
        await host.TapAsync("RENUNCIO al reconocimiento médico");
        await host.TapAsync("Guardar selección");

        await host.Phone.WaitForAsync("Claves de Firma");
        host.Type("edit Código de firma", Pin(host));
        await host.TapAsync("button Enviar y Firmar");
        await host.Phone.WaitForAsync("¡Todos los Documentos firmados correctamente!");
        // With the exam optional, waiving it leaves both envíos signed with one code.
        Assert.All(host.Store.Envios.Where(e => e.IdDoc == "ENV-1" || e.IdDoc == "ENV-2"), e => Assert.True(e.EnvioFirmado));
    }

    [Fact]
    public async Task RejectADocumentOnlyWithItsCause()
    {
        await using var host = await LogInAsync();
        await host.TapAsync("button Firmar");
        await host.TapAsync("button PIN | Contrato: 007001 | Mozo de almacén | Almacén Zaragoza | Fecha inicio: |  " + Envio(3));
        await host.TapAsync("Contrato de trabajo temporal");
        await host.TapAsync("Visualizar documento en formato PDF");
        await host.TapAsync("No estoy de acuerdo con el documento");
        await host.TapAsync("Rechazar documento");
        // Rejecting without a cause shows the cause field's message instead of rejecting.
        await host.Phone.WaitForAsync("(Indica la causa por la cual rechazas el presente documento)");

        host.Type("Indico la causa del rechazo", "Falta la jornada");
        await host.TapAsync("Rechazar documento");
        await host.Phone.WaitForAsync("Estado: Rechazado");
        var documento = host.Store.Envios.Single(e => e.IdDoc == "ENV-1").Docs.Single(d => d.IdDoc == "D-1-1");
        // The rejected state and the typed cause are stored together on that one document.
        Assert.Equal(("Rechazado", "Falta la jornada"), (documento.Estado, documento.Observaciones));
    }

    [Fact]
    public async Task AcceptTheMedicalExamOnlyWithAnOptionChosen()
    {
        await using var host = await LogInAsync();
        await host.TapAsync("button Firmar");
        await host.TapAsync("button PIN | Contrato: 007001 | Mozo de almacén | Almacén Zaragoza | Fecha inicio: |  " + Envio(30));
        await host.Phone.WaitForAsync("El reconocimiento médico es voluntario para tu puesto.");
        await host.TapAsync("Guardar selección");
        // Saving with no exam option chosen is refused.
        await AnswerAsync(host, "¡Debe seleccionar una opción!", "Ok");

        await host.TapAsync("ACEPTO el reconocimiento médico");
        await host.TapAsync("Guardar selección");
        await host.Phone.WaitForAsync("Prórroga del contrato");
        // Accepting stores "A" as the envío's exam option, and the flow moves on to the next
        // document.
        Assert.Equal("A", host.Store.Envios.Single(e => e.IdDoc == "ENV-2").OpcionRecMedico);
    }

    [Fact]
    public async Task SignAnIrpfChangeRequestOnlyWithItsPin()
    {
        await using var host = await LogInAsync();
        await NewRequestAsync(host, 3);
        // The current rate is shown with a comma decimal, as the page formats it.
        await host.Phone.WaitForAsync("IRPF actual (%): \"12,5\"");
        host.Type("IRPF solicitado", "18");
        await host.TapAsync("Enviar solicitud");

        // Once the page has asked for the PIN.
        await host.Phone.WaitForAsync("que se te ha enviado por SMS");
        host.Phone.Settle();
        await host.TapAsync("button Enviar y Firmar");
        // Signing with an empty code is refused first, and the field's message is then viewed by
        // tapping it.
        await AnswerAsync(host, "No se ha podido firmar. ¡Rellena todos los campos!", "Ok");
        await host.TapAsync("edit Código de firma");
        await host.Phone.WaitForAsync("El código de firma no puede estar en blanco");
        await host.TapAsync("button Aceptar");
        host.Type("edit Código de firma", Pin(host));
        await host.TapAsync("button Enviar y Firmar");
        await host.TapAsync("Continuar");

        await host.Phone.WaitForAsync("Ejercicio: " + DateTime.Today.Year);
        // The stored request must carry the typed rate and at least one authoriser.
        Assert.Contains(host.Store.Solicitudes, s => s.TipoSolicitud == "N4CM" && s.IrpfSolicitado == 18 && s.Autorizadores.Count > 0);
        await NewRequestAsync(host, 3);
        // A second request of the same type is blocked while the first is pending.
        await AnswerAsync(host, "Ya tienes una solicitud de cambio de IRPF pendiente.", "Aceptar");
    }

    [Fact]
    public async Task SignAnIbanChangeWithItsDocumentAndTheNewIbanIsKept()
    {
        await using var host = await LogInAsync();
        await NewRequestAsync(host, 4);
        await host.Phone.WaitForAsync("edit IBAN");
        host.Type("edit IBAN", "ES9121000418450200051332");
        // Declaring that the user is not the holder requires the proof document attached next.
        await host.TapAsync("No soy titular de la cuenta");
        await TapAndAnswerFileAsync(host, "Añadir justificante", File("dni.pdf"));
        await host.Phone.WaitForAsync("dni.pdf");
        await host.TapAsync("Enviar solicitud");

        await host.Phone.WaitForAsync("que se te ha enviado por SMS");
        host.Phone.Settle();
        host.Type("edit Código de firma", Pin(host));
        await host.TapAsync("button Enviar y Firmar");
        await host.TapAsync("Ya puedes seguir revisando tus datos");

        await host.Phone.WaitForAsync("item Cambio de IBAN | Estado: Pendiente");
        // The new IBAN is already on the candidate while the request itself stays pending.
        Assert.Equal("ES9121000418450200051332", host.Store.Candidatos.First(c => c.Codigo == 1001).IBAN);
        Assert.Contains(host.Store.Documentos, d => d.Ambito == "IBAN" && d.NombreFichero.EndsWith("dni.pdf"));
    }

    /// <summary>From the menu: a new request on the first contract, of the type at that index.</summary>
    static async Task NewRequestAsync(JobHost host, int tipo)
    {
        await host.TapAsync("Más");
        await host.TapAsync("menu Solicitudes");
        await host.TapAsync("Consulta de Solicitudes");
        await host.TapAsync("Nueva solicitud");
        await host.TapAsync("button Almacén Zaragoza");
        await host.Phone.WaitForAsync("Tipo de solicitud");
        Pick(host, "combo Tipo de solicitud", tipo);
    }

    static void Pick(JobHost host, string combo, int index)
    {
        // Settling first makes Find work on the current screen and not a stale one.
        host.Phone.Settle();
        host.Phone.Pick(host.Phone.Find(combo), index);
        // Lists the page is still loading on a busy machine empty the choice: it is made again, as the user would.
        for (int i = 0; i < 3 && host.Phone.Settle().Contains(combo + ": \"\""); i++)
            host.Phone.Pick(host.Phone.Find(combo), index);
    }

    static async Task WaitAsync(Func<bool> done)
    {
        // The condition is checked before each 100 ms pause, and the test fails once 20 seconds
        // pass without it being met.
        for (var start = DateTime.UtcNow; !done(); await Task.Delay(100))
            Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(20), "not done in time");
    }
}
