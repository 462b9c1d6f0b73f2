/*
 * Runs the time and attendance screens from end to end. Each test logs in, drives the phone by the
 * text on its screen, and checks both what the screen shows and what the backend's Store recorded.
 * Some tests seed or change the Store before the flow, and take its Lock where they do. The last
 * class tests the clocking and report view models directly, after installing a phone device with
 * or without a location. Shared values fix today's date as cards print it and a phone position
 * near the first centre.
 */
extern alias Backend;

using EvvoVan.Models;
using EvvoVan.ViewModels.RegistroHoras;
using Stubs.Device;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// Time and attendance as the worker Ana reaches it from the main page: clocking in and out, her
/// work reports, her clock-ins by date, validating her attendance records, and production reports.
/// </summary>
public class TimeJobsTests
{
    /// <summary>A few metres from the centre of her first contract (Almacén Zaragoza, 300 m); about 800 m from the second.</summary>
    static readonly Location EnElAlmacen = new(41.6490, -0.8890);

    /// <summary>
    /// Cards and items print dates as dd/MM/yyyy, so today's cards are found by this text.
    /// </summary>
    static readonly string Hoy = DateTime.Today.ToString("dd/MM/yyyy");

    /// <summary>Logs in as Ana and opens Registro de horas from the main page.</summary>
    static async Task<JobHost> RegistroHorasAsync(Location? location = null)
    {
        // A location matters only for clocking; without one the phone is started with none.
        var host = await JobHost.StartAsync(location: location);
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("Registro de horas");
        await host.Phone.WaitForAsync("button Fichaje");
        return host;
    }

    [Fact]
    public async Task ClockingInAndOutAtTheCentreShowsTheLastRecord()
    {
        await using var host = await RegistroHorasAsync(EnElAlmacen);
        await host.TapAsync("button Fichaje");
        await host.TapAsync("button Almacén Zaragoza");

        // The slider's text is tapped to clock in. Its exit counterpart shows once the entry is
        // confirmed.
        await host.TapAsync("¡Desliza para entrar!");
        await host.Phone.WaitForAsync("¡Has entrado al centro de trabajo!");
        await host.TapAsync("¡Desliza para salir!");

        string screen = await host.Phone.WaitForAsync("¡Has salido del centro de trabajo!");
        Assert.Contains(DateTime.Today.ToLongDateString(), screen);
        // The Store must hold, for this worker today, exactly one entry followed by one exit, in
        // that order.
        Assert.Equal(new[] { "E", "S" }, host.Store.Fichajes.Where(f => f.Trabajador == 501 && f.FechaHora.Date == DateTime.Today).Select(f => f.Tipo));
    }

    [Fact]
    public async Task ClockingIsRefusedFarFromTheCentreAndWithoutAnActiveContract()
    {
        await using var host = await RegistroHorasAsync(EnElAlmacen);
        await host.TapAsync("button Fichaje");
        // The phone stands by the first centre, so choosing the second is refused with the
        // distance message and no slider.
        await host.TapAsync("button Tienda Centro");

        string screen = await host.Phone.WaitForAsync("Estás demasiado lejos del centro de trabajo.");
        Assert.DoesNotContain("Desliza", screen);

        // Two Backs return to the Registro de horas page. Ending every contract of the worker
        // yesterday, under the Store's Lock, leaves none active for the next Fichaje tap.
        host.Phone.Back();
        host.Phone.Back();
        lock (host.Store.Lock)
            host.Store.Contratos.Where(c => c.Trabajador == 501).ToList().ForEach(c => c.FechaFinReal = DateTime.Today.AddDays(-1));
        await host.TapAsync("button Fichaje");
        await host.Phone.WaitForAsync("¡No existen contratos activos!");
    }

    [Fact]
    public async Task AWorkReportIsAddedEditedAndDeleted()
    {
        await using var host = await RegistroHorasAsync();
        await host.TapAsync("button Grabar Partes");
        await host.TapAsync("button Nuevo parte");
        await host.Phone.WaitForAsync("button Tienda Centro");
        Assert.Single(host.Phone.Settle().Split('\n'), l => l.Contains("button Almacén Zaragoza"));
        await host.TapAsync("button Almacén Zaragoza");
        await host.Phone.WaitForAsync("Horas normales");

        // Saving an empty report is refused. Each editor's line then shows its value in quotes and
        // its error in brackets.
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Revisa los datos introducidos!");
        host.Phone.Answer("Ok");
        Assert.Contains("Entrada 1: \"\" (Entrada 1, obligatoria)", host.Phone.Read());
        host.Type("Entrada 1", "08:00");
        host.Type("Salida 1", "13:00");
        // The second pair of times shows only after Mostrar más horas.
        await host.TapAsync("button Mostrar más horas");
        host.Type("Entrada 2", "16:00");
        host.Type("Salida 2", "17:00");
        // 8 to 13 plus 16 to 17 add up to the 6 normal hours typed.
        host.Type("Horas normales", "6");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Parte guardado correctamente!");
        host.Phone.Answer("No");

        await host.TapAsync($"button {Hoy} | Almacén Zaragoza | 6 horas");
        // Times are shown in the current culture's short format. They are built here from midnight
        // plus the hour, so the test matches any culture.
        await host.Phone.WaitForAsync("Salida 1: \"" + DateTime.MinValue.AddHours(13).ToString("t"));
        await host.Phone.WaitForAsync("Salida 2: \"" + DateTime.MinValue.AddHours(17).ToString("t"));
        // Its concepts load last: the page takes the change once they show.
        await host.Phone.WaitForAsync("Horas normales: \"6,00\"");
        // Moving the first exit to 14:00 makes the day 6 plus 1 hours, so the saved card is then
        // found as 7 horas.
        host.Type("Salida 1", "14:00");
        await host.TapAsync("button Modificar");
        await host.TapAsync($"button {Hoy} | Almacén Zaragoza | 7 horas");
        await host.TapAsync("button Eliminar");
        await host.Phone.WaitForAsync("¿Seguro que quieres borrar este parte?");
        host.Phone.Answer("Sí");
        await host.Phone.WaitForAsync("¡Parte eliminado correctamente!");
        await host.TapAsync("button Continuar");

        // Once the report is deleted, today's card is gone from the list and the Store holds no
        // report for this worker today.
        Assert.DoesNotContain(Hoy, await host.Phone.WaitForAsync("Horas totales: 7"));
        Assert.DoesNotContain(host.Store.Partes, p => p.Trabajador == 501 && p.FechaParte == DateTime.Today);
    }

    [Fact]
    public async Task UnderCritAReportByConceptsIsSavedForTheChosenContract()
    {
        // The client's settings name CRIT, and no database or company.
        await using var host = await JobHost.StartAsync(settings: new Dictionary<string, string> { ["Particularidades"] = "CRIT" });
        // The backend's user record gets the same CRIT value, so the app and the backend agree
        // before the log-in.
        host.Store.Usuarios.Where(u => u.Usuario == "ana.garcia@correo.es").ToList().ForEach(u => u.Modulos.Particularidades = "CRIT");
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("Registro de horas");
        await host.TapAsync("button Grabar Partes");
        // Under CRIT the centre is chosen before Nuevo parte, and the new report's form lists
        // concepts such as Reposición nocturna.
        await host.TapAsync("button Tienda Centro");
        await host.TapAsync("button Nuevo parte");
        await host.Phone.WaitForAsync("Reposición nocturna");

        host.Type("Entrada 1", "22:00");
        host.Type("Salida 1", "23:30");
        // The 5 hours go on a concept rather than on normal hours. The card shows them as 5 horas,
        // and the Store keeps a report by concepts on the chosen contract, with concept 31 at
        // quantity 5.
        host.Type("Reposición nocturna", "5");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("¡Parte guardado correctamente!");
        host.Phone.Answer("No");

        await host.Phone.WaitForAsync($"button {Hoy} | Tienda Centro | 5 horas");
        Assert.Contains(host.Store.Partes, p => p.PorConceptos && p.Contrato == 7002 && p.Conceptos.Any(c => c.Codigo == 31 && c.Cantidad == 5));

        await host.TapAsync($"button {Hoy} | Tienda Centro | 5 horas");
        await host.TapAsync("button Eliminar");
        await host.Phone.WaitForAsync("¿Seguro que quieres borrar este parte?");
        host.Phone.Answer("Sí");
        await host.Phone.WaitForAsync("¡Parte eliminado correctamente!");
    }

    [Fact]
    public async Task AnIncidenceOnAWorkReportNeedsItsMessage()
    {
        await using var host = await RegistroHorasAsync();
        await host.TapAsync("button Grabar Partes");
        await host.TapAsync("tap Incidencia");

        // Sending with no message is refused first. Once sent, the incidence lands on the Store's
        // report coded 1.
        await host.TapAsync("button Enviar");
        await host.Phone.WaitForAsync("¡Mensaje obligatorio!");
        host.Phone.Answer("Ok");
        host.Type("Mensaje", "Olvidé fichar la salida");
        await host.TapAsync("button Enviar");

        await host.Phone.WaitForAsync("¡Incidencia grabada correctamente!");
        Assert.Contains("Olvidé fichar la salida", host.Store.Partes.Single(p => p.Codigo == 1).Incidencias);
    }

    [Fact]
    public async Task MyClockInsAreListedByDateRange()
    {
        await using var host = await RegistroHorasAsync();
        string ayer = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy"), anteayer = DateTime.Today.AddDays(-2).ToString("dd/MM/yyyy");
        await host.TapAsync("button Consulta de Marcajes");
        await host.Phone.WaitForAsync("item " + anteayer);

        await host.TapAsync("toolbar Filtros");
        // The first editor whose line holds "date " is the start date. It takes the current
        // culture's short date, and Hasta is left as it is.
        host.Type("date ", DateTime.Today.AddDays(-1).ToString("d"));
        await host.TapAsync("button Actualizar");

        await host.Phone.WaitForAsync("Filtro activado: " + ayer);
        // The list may still show the day before yesterday while it reloads. The wait therefore
        // holds until yesterday shows and that day is gone.
        string screen = await host.WaitForAsync("item " + ayer, gone: anteayer);
        Assert.Contains("item " + ayer, screen);
        Assert.DoesNotContain(anteayer, screen);
        await host.TapAsync("button " + ayer);
        await host.Phone.WaitForAsync("Día: " + ayer);
        Assert.Contains("07:58", host.Phone.Read());

        await host.TapAsync("toolbar Filtros");
        host.Type("date ", DateTime.Today.AddYears(-1).ToString("d"));
        // The end-date editor has no text of its own, so it is reached as the element listed just
        // after the Hasta label.
        host.Phone.Type(host.Phone.Find("label Hasta") + 1, DateTime.Today.AddYears(-1).AddDays(4).ToString("d"));
        await host.TapAsync("button Actualizar");
        // A five-day range a year back holds no clock-ins, so the list shows its empty text and no
        // items.
        Assert.DoesNotContain("item ", await host.Phone.WaitForAsync("Sin datos para mostrar"));
    }

    [Fact]
    public async Task MyAttendanceRecordIsOpenedSelectedAndSignedWithThePin()
    {
        await using var host = await RegistroHorasAsync();
        // A second pending record of the same month, already seen and left unticked.
        lock (host.Store.Lock)
        {
            // A round trip through JSON makes an independent copy of record 101, so changing its
            // counter and Visualizado leaves the original untouched.
            var otra = Newtonsoft.Json.JsonConvert.DeserializeObject<Backend::EvvoVan.Backend.PresenciaSeed>(Newtonsoft.Json.JsonConvert.SerializeObject(host.Store.Presencias.Single(p => p.Contador == 101)));
            (otra.Contador, otra.Visualizado) = (103, "S");
            host.Store.Presencias.Add(otra);
        }
        await host.TapAsync("button Validación de presencias");
        await host.TapAsync("button Período: " + DateTime.Today.AddMonths(-1).ToString("MM-yyyy"));

        await host.TapAsync("button Validar");
        await host.Phone.WaitForAsync("Es necesario seleccionar algún registro de jornada.");
        host.Phone.Answer("Ok");
        // Validar with nothing ticked is refused. Ticking the first unticked box selects record
        // 101, and the copy 103 stays unticked.
        await host.TapAsync("check [ ]");
        await host.TapAsync("button Validar");
        await host.Phone.WaitForAsync("Código de firma");
        string pin;
        lock (host.Store.Lock)
            pin = host.Store.Pins.Single(p => p.Key.EndsWith("|PRESENCIAS")).Value.Pin;
        host.Type("Código de firma", pin);
        await host.TapAsync("button Enviar y Validar");

        await host.Phone.WaitForAsync("¡Presencias validadas correctamente!");
        // Only the ticked record is validated: 101 reads S and 103 stays N.
        Assert.Equal("S", host.Store.Presencias.Single(p => p.Contador == 101).Validado);
        Assert.Equal("N", host.Store.Presencias.Single(p => p.Contador == 103).Validado);
    }

    [Fact]
    public async Task AWorkersProductionIsSavedAndShownAgain()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Producción");
        await host.TapAsync("button Partes de Producción");
        await host.TapAsync("button LUIS MARTÍN RUIZ");
        await host.Phone.WaitForAsync("Pedidos preparados");

        host.Type("Horas normales", "8");
        // Pick takes the absence type by its index in the picker. The screen later shows it as
        // Ausencia justificada.
        host.Phone.Pick(host.Phone.Find("Otra ausencia"), 1);
        // A negative amount is refused on save with its own dialog. The sheet saves once the
        // amount is changed to 2.
        host.Type("edit Horas:", "-2");
        host.Type("Pedidos preparados", "120");
        await host.TapAsync("button Guardar");
        await host.Phone.WaitForAsync("Las cantidades no pueden ser negativas.");
        host.Phone.Answer("Aceptar");
        host.Type("edit Horas:", "2");
        await host.TapAsync("button Guardar");
        // The worker's card then sums the sheet: 8 h of presence, 2 h of absence and 120 produced.
        await host.Phone.WaitForAsync("Presencia: 8 h | Ausencia: 2 h | Producción: 120");
        await host.TapAsync("button ANA GARCÍA PÉREZ");
        await host.Phone.WaitForAsync("label ANA GARCÍA PÉREZ");
        string ana = host.Phone.Settle();
        // The other worker's sheet stays unfilled, with 0 h of presence and the absence editor
        // shown once.
        Assert.Contains("Total presencia: 0 h", ana);
        Assert.Single(ana.Split('\n'), l => l.Contains("edit Ausencia justificada"));

        host.Phone.Back();
        await host.TapAsync("button Partes de Producción");
        await host.TapAsync("button LUIS MARTÍN RUIZ");
        // Reopening the first worker's sheet shows the saved values, the picker's choice included.
        string screen = await host.Phone.WaitForAsync("Pedidos preparados: \"120\"");
        Assert.Contains("Otra ausencia: \"Ausencia justificada\"", screen);
    }

    [Fact]
    public async Task WithTwoProductionCentresTheCentreIsChosenFirst()
    {
        await using var host = await JobHost.StartAsync();
        var almacen = host.Store.Produccion[0];
        // A second production centre is added with the same presences and lines but only the first
        // listed worker. With two centres, the app must ask for a centre before showing any
        // worker.
        host.Store.Produccion.Add(new() { Empresa = 1, Centro = 1, Cliente = 302, NombreCliente = "Supermercados Sur S.A.", CentroCliente = 1, NombreCentroCliente = "Tienda Centro",
            Responsable = 501, Trabajadores = almacen.Trabajadores.Take(1).ToList(), Presencias = almacen.Presencias, Lineas = almacen.Lineas });
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Producción");
        await host.TapAsync("button Partes de Producción");

        await host.TapAsync("button Tienda Centro");

        string screen = await host.Phone.WaitForAsync("button ANA GARCÍA PÉREZ");
        Assert.Contains("Parte de producción Tienda Centro", screen);
        // Only the second centre's single worker is listed, so no other worker's name shows.
        Assert.DoesNotContain("LUIS", screen);
    }
}

/// <summary>
/// The rules the clocking and report forms rest on: the centre's distance, and the chain of a
/// report's entry and exit times.
/// </summary>
public class TimeRulesTests
{
    [Fact]
    public async Task ClockingNeedsToBeStrictlyInsideTheRadiusOfAnOpenCentre()
    {
        // The phone sits 0.001 degrees south of the centre at the same longitude, between 111 and
        // 112 m away. A 112 m radius therefore lets it clock, and 111 m does not.
        PhoneDevice.Install(Path.Combine(Path.GetTempPath(), "evvovan-rules"), new Location(41.6488, -0.8891));
        // A thousandth of a degree of latitude north: about 111 m.
        var centro = new InfoFichaje { Coordenadas = new Geolocalizacion(41.6498, -0.8891), Metros = 112 };
        var vm = new CapturaMarcajeViewModel(null) { InfoFichaje = centro };

        await vm.GetCurrentLocation();
        Assert.True(vm.PermiteFichar);

        centro.Metros = 111;
        await vm.GetCurrentLocation();
        Assert.False(vm.PermiteFichar);
        Assert.Equal("Estás demasiado lejos del centro de trabajo.", vm.Mensaje);

        (centro.Metros, centro.Bloqueado) = (112, true);
        // A blocked centre is refused even inside the radius, with its own message in place of the
        // distance one.
        await vm.GetCurrentLocation();
        Assert.False(vm.PermiteFichar);
        Assert.Equal("No se permite el fichaje. Contacta con tu delegación.", vm.Mensaje);
    }

    [Fact]
    public async Task AReportsTimeRangesFollowEachOtherAndComeInPairs()
    {
        PhoneDevice.Install(Path.Combine(Path.GetTempPath(), "evvovan-rules"));
        // Entrada 2 at 13:00 comes before Salida 1 at 14:00, so the second range is refused with
        // the error on Entrada 2. Moving it to 15:00 passes.
        var vm = new CapturaPresenciaViewModel(null);
        (vm.Entrada1.Value, vm.Salida1.Value) = (TimeSpan.FromHours(8), TimeSpan.FromHours(14));
        (vm.Entrada2.Value, vm.Salida2.Value) = (TimeSpan.FromHours(13), TimeSpan.FromHours(18));

        Assert.False(await vm.Validar());
        Assert.Equal("Salida 1 < Entrada 2", vm.Entrada2.Error);

        vm.Entrada2.Value = TimeSpan.FromHours(15);
        Assert.True(await vm.Validar());

        // An entry with no exit is not a pair, so clearing Salida 2 fails again, this time on that
        // field.
        vm.Salida2.Value = null;
        Assert.False(await vm.Validar());
        Assert.Equal("Salida 2, no válida", vm.Salida2.Error);
    }
}
