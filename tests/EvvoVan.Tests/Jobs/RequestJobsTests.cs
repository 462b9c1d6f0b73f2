/*
 * Runs requests from end to end through the phone and backend, then checks the request form's
 * rules directly on its view model. The job tests share helpers: one logs in and opens the
 * worker's own request list, another opens a new vacation request on the second centre and types
 * its dates, and a third reopens a sent request from the authorisations menu to decide it. Every
 * date hangs on Lunes, a Monday seven to thirteen days ahead, so each request lies in the future
 * whatever day the tests run.
 */
using EvvoVan.Models;
using EvvoVan.ViewModels.Solicitudes;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// Requests as the worker Ana (who also authorises them) makes them from the menu: a new vacation
/// request sent and seen pending, its error messages, a pending one cancelled, and a request
/// authorised (rejected with its reason) and seen by its requester.
/// </summary>
public class RequestJobsTests
{
    /// <summary>The next Monday at least a week away, so the request lies ahead.</summary>
    static readonly DateTime Lunes = DateTime.Today.AddDays(7 + ((8 - (int)DateTime.Today.DayOfWeek) % 7));

    /// <summary>Logs in as Ana and opens her requests by the menu.</summary>
    static async Task<JobHost> MisSolicitudesAsync()
    {
        var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Solicitudes");
        await host.TapAsync("Consulta de Solicitudes");
        // Waiting for Nueva solicitud makes sure the list page has loaded before the helper hands
        // the host back.
        await host.Phone.WaitForAsync("Nueva solicitud");
        return host;
    }

    /// <summary>Opens a new request on Ana's second contract (working-day vacations, 22 a year) and fills it in.</summary>
    static async Task RellenarVacacionesAsync(JobHost host, DateTime inicio, DateTime fin)
    {
        await host.TapAsync("Nueva solicitud");
        await host.TapAsync("button Tienda Centro");
        await host.Phone.WaitForAsync("0 Vacaciones");
        host.Phone.Settle();
        // The type picker is filled only once its first entry shows, and the screen is settled
        // before picking by index. The balance line (disponibles) shows only once a type is taken.
        host.Phone.Pick(host.Phone.Find("Tipo de solicitud"), 0);
        await host.Phone.WaitForAsync("disponibles");
        host.Type("date Fecha inicio", inicio.ToString("yyyy-MM-dd"));
        host.Type("date Fecha fin", fin.ToString("yyyy-MM-dd"));
    }

    [Fact]
    public async Task AVacationRequestIsSentAndShowsPendingInTheList()
    {
        await using var host = await MisSolicitudesAsync();
        // Monday to Friday of that week gives five working days, which the form shows as Días "5"
        // before the request is sent.
        await RellenarVacacionesAsync(host, Lunes, Lunes.AddDays(4));
        await host.Phone.WaitForAsync("Días: \"5\"");

        await host.TapAsync("Enviar solicitud");
        await host.Phone.WaitForAsync("Tu solicitud queda pendiente de autorizar.");
        host.Phone.Answer("Aceptar");

        string screen = await host.Phone.WaitForAsync("Estado: Pendiente");
        Assert.StartsWith("== //Views_Solicitudes_SolicitudesPage |", screen);
        // Answering the confirmation closes the dialog, and the list then shows the new card with
        // today's recording date.
        Assert.Contains("Vacaciones | Estado: Pendiente | Fecha Grabación: " + DateTime.Today.ToString("dd/MM/yyyy") + " | Contrato: 007002", screen);
    }

    [Fact]
    public async Task APendingRequestIsCancelledAndShowsCancelled()
    {
        await using var host = await MisSolicitudesAsync();
        await RellenarVacacionesAsync(host, Lunes, Lunes.AddDays(1));
        await host.TapAsync("Enviar solicitud");
        await host.Phone.WaitForAsync("Tu solicitud queda pendiente de autorizar.");
        host.Phone.Answer("Aceptar");

        await host.TapAsync("button Vacaciones | Estado: Pendiente");
        await host.Phone.WaitForAsync("toolbar Anular");
        host.Phone.Settle();
        // Cancelling asks for confirmation first. Only after Sí does the success dialog show, and
        // the card then reads Anulada with no pending card left.
        await host.TapAsync("toolbar Anular");
        await host.Phone.WaitForAsync("Se anulará la solicitud, ¿estás seguro?");
        host.Phone.Answer("Sí");
        await host.Phone.WaitForAsync("¡Solicitud anulada!");
        host.Phone.Answer("Aceptar");

        string screen = await host.Phone.WaitForAsync("Estado: Anulada");
        Assert.StartsWith("== //Views_Solicitudes_SolicitudesPage |", screen);
        Assert.DoesNotContain("Estado: Pendiente", screen);
    }

    /// <summary>
    /// From any page, opens the pending requests Ana authorises, then the one whose card holds
    /// card, and takes her decision (1 Autorizar, 2 Rechazar) with its notes in her sheet.
    /// </summary>
    static async Task DecidirAsync(JobHost host, string card, int decision, string notas)
    {
        // Opens the card's detail, then its authorisers list, then the worker's entry that is
        // still pending (Estado: P). There the decision picker takes the decision as its index.
        await host.TapAsync("tap Más");
        await host.TapAsync("menu Solicitudes");
        await host.TapAsync("Autorizaciones");
        await host.TapAsync("button " + card);
        await host.Phone.WaitForAsync("button Autorizadores");
        host.Phone.Settle();
        await host.TapAsync("button Autorizadores");
        await host.TapAsync("ANA GARCÍA PÉREZ | Estado: P");
        await host.Phone.WaitForAsync("Decisión");
        host.Phone.Pick(host.Phone.Find("Decisión"), decision);
        host.Type("edit Notas", notas);
        // Find returns a position in the screen's list of elements, so adding one taps the element
        // listed just after Cancelar in the sheet.
        host.Phone.Tap(host.Phone.Find("button Cancelar") + 1);
        await host.TapAsync("button Guardar");
    }

    [Fact]
    public async Task AnAuthoriserRejectsARequestWithItsReasonAndTheRequesterSeesItRejected()
    {
        await using var host = await MisSolicitudesAsync();
        await RellenarVacacionesAsync(host, Lunes, Lunes.AddDays(2));
        await host.TapAsync("Enviar solicitud");
        await host.Phone.WaitForAsync("Tu solicitud queda pendiente de autorizar.");
        host.Phone.Answer("Aceptar");

        // Decision 2 rejects the request. The notes supply the reason, so the save goes through.
        await DecidirAsync(host, "Vacaciones | Estado: Pendiente", 2, "Inventario de fin de año");
        await host.Phone.WaitForAsync("¡Autorización guardada correctamente!");
        host.Phone.Answer("Aceptar");
        // After the save the app is back on the authorisations list, pushed over the global
        // requests page.
        await host.Phone.WaitForAsync("== //Views_Solicitudes_SolicitudesGlobalPage/Views_Solicitudes_AutorizarSolicitudesPage |");

        // Back returns to the global requests page, from which the worker's own list is reopened
        // to see the outcome.
        host.Phone.Back();
        await host.TapAsync("Consulta de Solicitudes");
        string screen = await host.Phone.WaitForAsync("Vacaciones | Estado: Rechazada");
        Assert.DoesNotContain("Estado: Pendiente", screen);
    }

    [Fact]
    public async Task RejectingWithoutAReasonIsNotSaved()
    {
        await using var host = await JobHost.StartAsync();
        await host.LogInAsync("ana.garcia@correo.es", "Ana12345");

        // No request is created first: the seeded pending Permiso retribuido card is decided, with
        // empty notes.
        await DecidirAsync(host, "Permiso retribuido | Estado: Pendiente", 2, "");

        await host.Phone.WaitForAsync("Indica la causa por la cual rechazas la solicitud");
        host.Phone.Answer("Aceptar");
        // The save is refused, so the app stays on the decision page instead of going back to the
        // list.
        Assert.StartsWith("== //Views_Solicitudes_SolicitudesGlobalPage/Views_Solicitudes_AutorizarSolicitudesPage/Views_Solicitudes_ActAutorizarSolicitudesPage |", host.Phone.Settle());
    }

    [Fact]
    public async Task AnEndBeforeTheStartAndDaysOverTheBalanceAreNotSent()
    {
        await using var host = await MisSolicitudesAsync();
        // An end three days before the start (the Friday before) is caught only on sending. The
        // field's own message shows after the general dialog is answered.
        await RellenarVacacionesAsync(host, Lunes, Lunes.AddDays(-3));

        await host.TapAsync("Enviar solicitud");
        await host.Phone.WaitForAsync("No se ha podido guardar. ¡Revisa los datos introducidos!");
        host.Phone.Answer("Ok");
        await host.Phone.WaitForAsync("(La fecha fin debe ser posterior a la fecha de inicio.)");

        // From Lunes to Lunes plus 32 is 33 calendar days. Four full weeks give 20 working days
        // and the last five days, Monday to Friday, give 5 more. Días therefore reads 25, which is
        // over the balance of 22.
        host.Type("date Fecha fin", Lunes.AddDays(32).ToString("yyyy-MM-dd"));
        await host.TapAsync("Enviar solicitud");
        await host.Phone.WaitForAsync("No se ha podido guardar. ¡Revisa los datos introducidos!");
        host.Phone.Answer("Ok");
        string screen = await host.Phone.WaitForAsync("(Solo te quedan 22 días de vacaciones disponibles.)");
        Assert.Contains("Días: \"25\"", screen);
        Assert.StartsWith("== //Views_Solicitudes_SolicitudesPage/Views_Solicitudes_ActSolicitudesPage |", screen);
    }
}

/// <summary>
/// The rules the request form rests on: how many days a request takes, and its date check.
/// </summary>
public class RequestRulesTests
{
    [Fact]
    public void DaysCountBothEndsAndWorkingDaysLeaveWeekendsOut()
    {
        // The date is a Monday. ContarDias counts both ends, and with true counts only Monday to
        // Friday: Monday to the Sunday after is 7 days or 5 working days. A Saturday and Sunday
        // alone give 0 working days, and an end before the start gives 0.
        var lunes = new DateTime(2025, 3, 3);
        Assert.Equal(7, ActSolicitudesVacacionesViewModel.ContarDias(lunes, lunes.AddDays(6), false));
        Assert.Equal(5, ActSolicitudesVacacionesViewModel.ContarDias(lunes, lunes.AddDays(6), true));
        Assert.Equal(1, ActSolicitudesVacacionesViewModel.ContarDias(lunes, lunes, true));
        Assert.Equal(0, ActSolicitudesVacacionesViewModel.ContarDias(lunes.AddDays(5), lunes.AddDays(6), true));
        Assert.Equal(0, ActSolicitudesVacacionesViewModel.ContarDias(lunes.AddDays(1), lunes, false));
    }

    [Fact]
    public void EndDateMayEqualTheStartButNotComeBeforeIt()
    {
        // A pending paid-leave request with its type and leave type set, so that the dates decide
        // the outcome. The same day passes. The day before fails, with the error on FechaFin only.
        var vm = new ActSolicitudesVacacionesViewModel { Solicitud = new SolicitudVacaciones { Estado = "P" } };
        vm.SelectedTipo.Value = new ClaseGenerica("P", "Permiso retribuido");
        vm.SelectedTipoPermiso.Value = new TipoPermiso { Codigo = 3 };
        vm.FechaInicio.Value = new DateTime(2025, 3, 10);
        vm.FechaFin.Value = new DateTime(2025, 3, 10);
        Assert.True(vm.Validar());

        vm.FechaFin.Value = new DateTime(2025, 3, 9);
        Assert.False(vm.Validar());
        Assert.Equal("La fecha fin debe ser posterior a la fecha de inicio.", vm.FechaFin.Error);
        Assert.True(vm.FechaInicio.IsValid);
    }
}
