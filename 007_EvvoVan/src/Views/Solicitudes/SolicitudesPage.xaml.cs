namespace EvvoVan.Views.Solicitudes;

using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using EvvoVan.Services.Data;
using EvvoVan.Models;
using EvvoVan.ViewModels.Solicitudes;
using CommunityToolkit.Maui.Core.Extensions;
using Newtonsoft.Json;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using EvvoVan.Services.Interfaces;
using EvvoVan.Helpers;

/// <summary>
/// Lista soliitudes de vacaciones
/// </summary>
public partial class SolicitudesPage : ContentPage
{
    private SolicitudesVacacionesViewModel viewModel;
    private IDataMisDatos dataMisDatos;
    /// <summary>
    /// Set on the first Loaded of the new-request button, so the initial load runs only once even
    /// if Loaded fires again.
    /// </summary>
    private bool bYaHePasado = false;
    /// <summary>
    /// False until the first OnAppearing, so the first appearance leaves the initial load to the
    /// Loaded handler and later appearances reload.
    /// </summary>
    private bool bRecargar = false;

    /// <summary>
    /// Constructora
    /// </summary>
    public SolicitudesPage()
    {
        try
        {
            this.InitializeComponent();
            collectionView.ItemTemplate = SolicitudItemTemplate;
            Title = RoutesHelper.PageSolicitudes.PageTitle;
            dataMisDatos = DependencyService.Get<IDataMisDatos>() ?? new DataMisDatos();
            BindingContext = viewModel = new SolicitudesVacacionesViewModel();
            // The filter popup is given the full screen width.
            popUpFiltros.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;

            // The bottom menu is configured by whether the user is an employee.
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, -1);
        }
        catch (Exception)
        {
        }
    }/* Fin Constructora */

    /// <summary>
    /// Al aparecer
    /// </summary>
    protected override void OnAppearing()
    {
        try
        {
            // Skips the first appearance, since the initial load already runs from
            // btnNuevaSolicitud_Loaded; coming back from a form reloads the list.
            if (bRecargar == true)
            {
                this.Dispatcher.Dispatch(async () =>
                {
                    // Loading runs off the UI thread so the page can show while data arrives.
                    _ = Task.Run(() =>
                    {
                        viewModel.CargaDatos();
                    });
                });
            }
            else
                bRecargar = true;
        }
        catch (Exception)
        {
        }

        base.OnAppearing();
    }/* CIerra OnAppearing */

    /// <summary>
    /// Al desaparecer
    /// </summary>
    protected override void OnDisappearing()
    {
        try
        {
            // Cancels any load still running when the page is left, so it does not keep updating a
            // hidden page.
            if (viewModel.TokenSource != null)
            {
                viewModel.TokenSource.Cancel();
            }

            base.OnDisappearing();
        }
        catch (Exception)
        {
        }
    }/* Cierra OnDisappearing */

    /// <summary>
    /// Boton fecha desde
    /// </summary>
    private void btnFechaDesde_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            (((DatePicker)dpFechaDesde).Handler as IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaDesde.Focus();
        }
        catch (Exception)
        {
        }
    }/* Cierra btnFechaDesde_Clicked */

    /// <summary>
    /// Boton fecha hasta
    /// </summary>
    private void btnFechaHasta_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            (((DatePicker)dpFechaHasta).Handler as IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaHasta.Focus();
        }
        catch (Exception)
        {
        }
    }/* Cierra btnFechaHasta_Clicked */

    /// <summary>
    /// Cancela el filtro
    /// </summary>
    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }/* Cierra btnCancelar_Clicked */

    /// <summary>
    /// Aplica refrescar los datos
    /// </summary>
    private async void btnActualizar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Filtering runs in the background and the popup closes at once without waiting for
            // the result.
            _ = Task.Run(() =>
            {
                viewModel.CargaDatos();
            });

            popUpFiltros.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }/* Cierra btnActualizar_Clicked */

    /// <summary>
    /// Muestra los filtros
    /// </summary>
    private void Filtros_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception)
        {
        }
    }/* Filtros_Clicked */

    /// <summary>
    /// Muestra los filtros
    /// </summary>
    private void FiltroTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception)
        {
        }
    }/* FiltroTapGestureRecognizer_Tapped */

    /// <summary>
    /// Nueva solicitud de vacaciones
    /// </summary>
    private async void btnNuevaSolicitud_Clicked(object sender, EventArgs e)
    {
        IDictionary<string, object> routeParameters = new Dictionary<string, object>();

        try
        {
            viewModel.TextoCargar = "Nueva solicitud...";
            viewModel.IsBusy = true;


            var response = await dataMisDatos.GetContratosActivos(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa,
                                                                  App.miMainPage.SettingsService.Trabajador);

            // Going straight to the form needs exactly one active contract and no message on it;
            // any other case, including a null response, goes through contract selection.
            if (response != null && response.Count == 1 && response[0].Mensaje == null)
            {
                routeParameters.Add("EMPRESA", response[0].Empresa);
                routeParameters.Add("SUCURSAL", response[0].CentroxContra);
                routeParameters.Add("CONTRATO", response[0].Contrato);
                // Tells the request form that the contract was chosen here and the employee never
                // saw the selection page.
                routeParameters.Add("SINSELECCIONCONTRATO", true);

                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActSolicitudes.PageRoute, routeParameters, true, false);
            }
            else
            {
                // The selection page gets the form route so it can continue to the form after a
                // contract is picked.
                routeParameters.Add("ROUTE", RoutesHelper.PageActSolicitudes.PageRoute);
                // The contract list travels as JSON text, so the selection page must deserialize
                // it back into the same type.
                routeParameters.Add("CONTRATOS", JsonConvert.SerializeObject((response)));

                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageSeleccionaContrato.PageRoute, routeParameters, true, false);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Clears the busy indicator whether navigation succeeds or throws.
            viewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Modificar solicitud
    /// </summary>
    private async void btnModificar_Clicked(object sender, EventArgs e)
    {
        IDictionary<string, object> routeParameters = new Dictionary<string, object>();

        try
        {
            viewModel.TextoCargar = "Accediendo a la solicitud...";
            viewModel.IsBusy = true;

            // The button's binding context is the list row, so it gives the request to be changed.
            SolicitudVacaciones active = (SolicitudVacaciones)((SimpleButton)sender).BindingContext;

            // "N" marks an existing request, so the form opens it for changes and does not create
            // a new one.
            routeParameters.Add("NUEVO", "N");
            routeParameters.Add("SOLICITUD", active);

            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActSolicitudes.PageRoute, routeParameters, true, false);
        }
        catch (Exception)
        {
        }
        finally
        {
            viewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Boton carga datos
    /// </summary>
    private void btnNuevaSolicitud_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (viewModel != null && bYaHePasado == false)
            {
                Task.Run(() =>
                {
                    viewModel.CargaDatos();
                });
            }

            // Closes any popup the main page left open once this page's content is loaded.
            if (App.miMainPage.popup != null)
            {
                App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }

            bYaHePasado = true;
        }
        catch (Exception)
        {
        }
    }
}/*Cierra Clase */
