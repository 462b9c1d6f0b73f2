using EvvoVan.Models;
using EvvoVan.ViewModels.Solicitudes;

namespace EvvoVan.Tests.Jobs;

/// <summary>
/// The rules the request form rests on: how many days a request takes, and its date check.
/// </summary>
public class RequestRulesTests
{
    [Fact]
    public void DaysCountBothEndsAndWorkingDaysLeaveWeekendsOut()
    {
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
