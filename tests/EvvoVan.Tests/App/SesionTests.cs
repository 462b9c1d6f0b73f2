/*
 * Covers two things: the session that SettingsService keeps in secure storage, and the navigation
 * service's refusal to push a page that is already on top. NuevaSesion must run before each
 * SettingsService is built. It gives the device storage a fresh temporary folder, so tests start
 * with no saved session. It also replaces MauiProgram.Services with a provider that holds only the
 * configuration. SettingsService reads its particularities from that configuration, so one setting
 * can change how logout behaves.
 */
using EvvoVan.Models;
using EvvoVan.Services.Navigation;
using EvvoVan.Services.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Stubs.Device;

namespace EvvoVan.Tests.App;

/// <summary>
/// The session kept by SettingsService in secure storage, and the navigation service's guard.
/// </summary>
public class SesionTests
{
    /// <summary>
    /// Runs every dispatched action at once on the calling thread, so shell navigation finishes
    /// before the asserts run. A test that asks for a timer fails with NotSupportedException.
    /// </summary>
    private class DespachadorInmediato : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public IDispatcher GetForCurrentThread() => this;
    }

    private class PaginaPrueba : ContentPage { }
    private class OtraPagina : ContentPage { }

    private static SettingsService NuevaSesion(string sParticularidades)
    {
        // A new folder per call keeps values stored by one test from being read by the next.
        PhoneDevice.Install(Path.Combine(Path.GetTempPath(), "evvovan-sesion-" + Guid.NewGuid().ToString("N")));
        IConfiguration config = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["Settings:Particularidades"] = sParticularidades })
            .Build();
        // The property is set by reflection, so the test can install its own provider regardless
        // of the setter's accessibility.
        typeof(MauiProgram).GetProperty(nameof(MauiProgram.Services))!.SetValue(null, new ServiceCollection().AddSingleton(config).BuildServiceProvider());
        return new SettingsService();
    }

    [Fact]
    public void StoredSessionIsReadBackAndLogoutKeepsSavedSessionsOnRequest()
    {
        var settings = NuevaSesion("");
        settings.SessionActiva = true;
        settings.TokenAcceso = "token-1";
        settings.BBDD = 7;
        settings.TamanyoMaximoSubida = 5_000_000;
        settings.BBDDEmpresasGuardadas = new List<BBDDEmpresa> { new() { BBDD = 7, Empresa = 2, Usuario = "ana" } };

        // A second instance reading the same values shows they come from storage rather than from
        // fields of the first instance.
        var leida = new SettingsService();
        Assert.True(leida.SessionActiva);
        Assert.Equal("token-1", leida.TokenAcceso);
        Assert.Equal(7, leida.BBDD);
        Assert.Equal(5_000_000, leida.TamanyoMaximoSubida);
        Assert.Equal(2, Assert.Single(leida.BBDDEmpresasGuardadas).Empresa);

        // Passing false clears the active session, token and database but keeps the saved database
        // and company list. The asserts read the first instance, so both instances see the same
        // storage.
        leida.LimpiarSesion(false);
        Assert.False(settings.SessionActiva);
        Assert.Equal("", settings.TokenAcceso);
        Assert.Equal(0, settings.BBDD);
        Assert.Single(settings.BBDDEmpresasGuardadas);

        // The default argument also drops the saved list, which then reads back as null.
        leida.LimpiarSesion();
        Assert.Null(settings.BBDDEmpresasGuardadas);
    }

    [Fact]
    public void LogoutKeepsDatabaseAndCompanyForVeltarenInternos()
    {
        // With this particularity, logout keeps the database and the company but still empties the
        // token.
        var settings = NuevaSesion("VELTARENINTERNOS");
        settings.BBDD = 7;
        settings.Empresa = 2;
        settings.TokenAcceso = "token-1";

        settings.LimpiarSesion();

        Assert.Equal(7, settings.BBDD);
        Assert.Equal(2, settings.Empresa);
        Assert.Equal("", settings.TokenAcceso);
    }

    [Fact]
    public async Task NavigatingToThePageOnTopDoesNothing()
    {
        DispatcherProvider.SetCurrent(new DespachadorInmediato());
        // Route registration is global to the process, so the routes carry a test-specific prefix
        // to avoid clashing with other routes.
        Routing.RegisterRoute("Pruebas_Guarda_PaginaPrueba", typeof(PaginaPrueba));
        Routing.RegisterRoute("Pruebas_Guarda_OtraPagina", typeof(OtraPagina));
        var shell = new Shell();
        shell.Items.Add(new ShellContent { Route = "Inicio", Content = new ContentPage() });
        var app = new Application { MainPage = shell };
        ((IApplication)app).CreateWindow(null);
        var navegacion = new MauiNavigationService(NuevaSesion(""));

        await navegacion.NavigateToAsync("Pruebas_Guarda_PaginaPrueba", null, true);
        await navegacion.NavigateToAsync("Pruebas_Guarda_PaginaPrueba", null, true);
        // The stack holds the root page plus one pushed page: the second request for the same
        // route pushed nothing.
        Assert.Equal(2, shell.Navigation.NavigationStack.Count);

        await navegacion.NavigateToAsync("Pruebas_Guarda_OtraPagina", null, true);
        Assert.IsType<OtraPagina>(shell.Navigation.NavigationStack.Last());
    }
}
