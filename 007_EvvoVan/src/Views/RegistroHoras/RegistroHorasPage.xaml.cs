using EvvoVan.Controls;
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.Services.Interfaces;
using EvvoVan.ViewModels.RegistroHoras;
using CommunityToolkit.Maui.Views;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Dispatching;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EvvoVan.Views.RegistroHoras;

public partial class RegistroHorasPage : ContentPage, IQueryAttributable
{
	#region Variables y constantes Privados
	private CancellationTokenSource cts = new CancellationTokenSource();
	private FuncionesGlobales fg = new FuncionesGlobales();
	private ILocSettings locationSettings;
	private IDataPresencias dataPresencias;
	private Models.Login login;
	private AppShell MainPage;

    private Boolean bMostrarError = false;
	private String sError = "Inténtalo de nuevo más tarde";
    private RegistroHorasViewModel viewModel;
    #endregion

    #region Constructor
    public RegistroHorasPage()
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageRegistroHoras.PageTitle;

            //Obtenemos el acceso al servicio de ubicación
            locationSettings = MauiProgram.Services.GetService<ILocSettings>();

            //Obtenemos el acceso al servicio de datos de presencias
            dataPresencias = MauiProgram.Services.GetService<IDataPresencias>();

            // Inicializar el ViewModel y personalizar el menú inferior
            this.BindingContext = viewModel = new RegistroHorasViewModel();
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, 3);
            // The default error text is cleared once the page has finished building.
            sError = "";
        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Procedimientos y Funciones Privados
    async void btnFichaje_Clicked(System.Object sender, System.EventArgs e)
	{
        ObservableCollection<ContratoActivo>? contratos = new ObservableCollection<ContratoActivo>();
        IDictionary<string, object> routeParameters = new Dictionary<string, object>();
        Boolean permiteFichar = false;

        try
		{
			//Se carga el Spinner de Cargando...			
			IsBusy = true;
			lblMensaje.Text = "Un segundo...";
			lottieNoData.IsVisible = false;
			lottieCargando.IsVisible = true;
			popUpCargando.IsOpen = true;
			popUpCargando.CloseOnScrimTap = false;

            //Se verifica si hay GPS habilitado
#if ANDROID
			if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() == PermissionStatus.Granted)
#else
			// net10.0 has no permission prompt: location access counts as granted.
			if (true)
#endif
			{
				if (!locationSettings.isGpsAvailable())
				{
					if (await DisplayAlert("Habilitar GPS", "Se solicita la ubicación para poder fichar. ¿Quieres habilitar el GPS?", "Sí, habilitar ahora", "No"))
					{
						locationSettings.OpenSettings();
					}
					// Opening the settings does not go on to clock in. The user has to press the
					// button again after enabling GPS.
					permiteFichar = false;
				}
				else
					permiteFichar = true;

			}
			else {
				// Only the permission request happens here. permiteFichar stays false, so the
				// method returns below, and the user must tap again once access is granted.
				await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                IsBusy = false;
				popUpCargando.IsOpen = false;
            }

            //Si hay GPS se procede a realizar el fichaje
            if (permiteFichar)
			{
				//Obtengo los contratos para saber si debo insertar fichajes de forma directula o preguntar que contratot fichar
				contratos = await dataPresencias.GetSeleccionContrato(App.miMainPage.SettingsService.BBDD.ToString(), 
					System.Convert.ToInt32(App.miMainPage.SettingsService.Empresa), System.Convert.ToInt32(App.miMainPage.SettingsService.Trabajador), 2);

				//Si devuelve error se muestra el error
				if (contratos.Count == 1 && contratos[0].Mensaje != null && contratos[0].Mensaje.Contains("KO"))
				{
					// An error arrives as a single contract whose Mensaje contains "KO". The text
					// after the first '-' is shown, so "KO-Sin conexión" gives "Sin conexión".
					// With no '-' the index throws and the outer catch reports it. Any further '-'
					// cuts the text short.
					sError = contratos[0].Mensaje.Split('-')[1];
                    IsBusy = false;
                    // The popup is closed and then reopened so it switches from the loading
                    // animation to the no-data state with the error text.
                    popUpCargando.IsOpen = false;
                    lblMensaje.Text = sError;
                    lottieNoData.IsVisible = true;
                    lottieCargando.IsVisible = false;
                    popUpCargando.IsOpen = true;
                    popUpCargando.CloseOnScrimTap = true;
                    await DisplayAlert("Atención", "Se ha producido un imprevisto al obtener los contratos: " + sError, "Ok");
                    return;
                }
			}
			else
			{
				IsBusy = false;
				popUpCargando.IsOpen = false;
				return;
			}
            

			IsBusy = false;
			popUpCargando.IsOpen = false;

            // With several contracts the user picks one on the selection page, and TIPO "2" is that
            // page's clocking mode (it opens GPS capture). With exactly one contract it goes
            // straight to GPS capture.
            if (contratos.Count > 1)
			{
				//Lanzamos el fichar cogiendo el GPS en la página de selección de contratos
				routeParameters.Add("CONTRATOS", contratos);
				routeParameters.Add("TIPO", "2");   //1-FICHAR MARCAJES, 2-GRABAR PARTES, 3-CONSULTAR PARTES, 4-CONSULTAR MARCAJES
				await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaSeleccione.PageRoute, routeParameters, true);
            }
            else if (contratos.Count == 1)
			{
				//Lanzamos el fichar cogiendo el GPS en la página de captura de GPS
				routeParameters.Add("CONTRATO", contratos[0]);				
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaMarcaje.PageRoute, routeParameters, true);
            }
			else
			{				
				// An empty list with no KO message means the worker has no active contract. This
				// is shown in the popup and in an alert.
				sError = "¡No existen contratos activos!";
                IsBusy = false;
                popUpCargando.IsOpen = false;
                lblMensaje.Text = sError;
                lottieNoData.IsVisible = true;
                lottieCargando.IsVisible = false;
                popUpCargando.IsOpen = true;
                popUpCargando.CloseOnScrimTap = true;
                await DisplayAlert("Atención", sError, "Ok");
            }

        }
		catch (Exception ex)
		{
            await DisplayAlert("Atención", "Se ha producido un imprevisto al acceder a fichajes: " + ex.Message, "Ok");
            IsBusy = false;
            popUpCargando.IsOpen = false;
        }

        finally
        {
            // This runs on every path, including the early returns, so the bottom menu comes back,
            // since its DataTrigger hides it while IsBusy is true. An error popup left open stays
            // dismissable because IsBusy is already false.
            IsBusy = false;
        }
    }

    async void btnPartes_Clicked(System.Object sender, System.EventArgs e)
    {
        try
        {
            //Se carga el Spinner de Cargando...			
            App.miMainPage.popup = new PopupContentView("Accediendo a Grabar Partes...", false, false, false);			
			this.ShowPopup(App.miMainPage.popup);
			// The short delay gives the popup time to draw before navigation starts.
			await Task.Delay(120);


			// Only the "CRIT" particularity needs a contract to be chosen first. Every other value
			// navigates straight to the reports page without parameters.
			if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT")
			{
				IDictionary<string, object> routeParameters = new Dictionary<string, object>();
				ObservableCollection<ContratoActivo> contratos = await dataPresencias.GetSeleccionContrato
					(App.miMainPage.SettingsService.BBDD.ToString(), App.miMainPage.SettingsService.Empresa, App.miMainPage.SettingsService.Trabajador, 3);
				// Same error convention as in clocking: a single contract whose Mensaje contains
				// "KO" carries the error text after the first '-'.
				if (contratos.Count == 1 && contratos[0].Mensaje != null && contratos[0].Mensaje.Contains("KO"))
				{
					App.miMainPage.popup?.CloseAsync();
					App.miMainPage.popup = null;
					await App.miMainPage.DisplayAlert("¡Atención!", "No se han podido recuperar los contratos: " + contratos[0].Mensaje.Split('-')[1], "Ok");
					return;
				}
				else
				{
					if (contratos.Count > 1) //tiene más de un contrato tiene que seleccionar el contrato con el que quiere hacer fichajes o consultar fichajes hechos
					{
						routeParameters.Add("TIPO", "3"); //1-FICHAR MARCAJES, 2-GRABAR PARTES, 3-CONSULTAR PARTES, 4-CONSULTAR MARCAJES
						routeParameters.Add("CONTRATOS", contratos);
						routeParameters.Add("ORIGEN", "PARTES");
						await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageCapturaSeleccione.PageRoute, routeParameters, true);
					}
					else if (contratos.Count == 1) //si tiene un solo contrato directamente le saca el contrato para el que va a consultar fichajes u operaciones
					{
						// Exactly one contract is passed as CONTRATOUNICO, so the reports page can
						// skip the selection step.
						routeParameters.Add("CONTRATOUNICO", contratos[0]);
						await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaPartes.PageRoute, routeParameters, true);
					}
					else
					{
						App.miMainPage.popup?.CloseAsync();
						App.miMainPage.popup = null;
						await App.miMainPage.DisplayAlert("¡Atención!", "No puede grabar nuevos partes, porque no tiene ningún contrato activo", "Ok");
						return;
					}
				}
			}
			else
			{
                //Navegamos directamente a Grabar Partes
                await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaPartes.PageRoute, null, true);
            }
            
        }

        catch (Exception ex)
        {
            App.miMainPage.popup?.CloseAsync();
            App.miMainPage.popup = null;
            await DisplayAlert("Atención", "Se ha producido un imprevisto al acceder a partes: " + ex.Message, "Ok");
        }
    }

    async void btnConsultaMarcajes_Clicked(System.Object sender, System.EventArgs e)
    {
        try
        {
            //Se carga el Spinner de Cargando...			
            App.miMainPage.popup = new PopupContentView("Accediendo a Consulta de Marcajes...", false, false, false);
            this.ShowPopup(App.miMainPage.popup);
			await Task.Delay(120);

            //Navegamos directamente a Consulta de Marcajes
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresConsultaMarcajes.PageRoute, null, true);
            
        }

        catch (Exception ex)
        {
        }
    }
    async void btnValidaPresencias_Clicked(System.Object sender, System.EventArgs e)
    {
        try
        {
            //Se carga el Spinner de Cargando...			
            App.miMainPage.popup = new PopupContentView("Accediendo a Validación de Presencias...", false, false, false);			
			this.ShowPopup(App.miMainPage.popup);
			await Task.Delay(120);

			//Navegamos directamente a Validación de Presencias
			await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PagePresValidacionPresencias.PageRoute, null, true);
        }

        catch (Exception ex)
        {
        }
    }
    void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            // Closing is cancelled while IsBusy is true, so the popup cannot be dismissed during a
            // load. The error paths set IsBusy to false before they reopen the popup with
            // CloseOnScrimTap enabled, which lets the user dismiss it.
            if (IsBusy) e.Cancel = true;

        }
        catch (Exception ex)
        {
        }
    }
    #endregion

    #region Eventos
    /// <summary>
    /// Habilita las opciones de la página según la configuración del usuario
    /// </summary>
    private void Grid_Loaded(object? sender, EventArgs e)
    {
        try
        {
			//Habilitamos los botones                      
			viewModel.EsVisibleFichaje = App.miMainPage.SettingsService.HayFichajes;
			viewModel.EsVisiblePartes = App.miMainPage.SettingsService.HayPartes;
			viewModel.EsVisibleConsultaMarcajes = App.miMainPage.SettingsService.HayConsultaFichajes;
			viewModel.EsVisibleValidaPresencias = App.miMainPage.SettingsService.HayValidaPresencias;
			
			//Al finalizar de cargar ocultamos el Spinner de Cargando...
            if (App.miMainPage.popup != null)
            {
				// The popup kept on App.miMainPage is closed without awaiting. The reference is
				// cleared at once, so a later load does not try to close it again.
				App.miMainPage.popup.CloseAsync();
				App.miMainPage.popup = null;
            }
			
		}
		catch (Exception ex)
        {
        }
    }

    #endregion

    #region Métodos públicos del IQueryAttributable para poder recibir parámetros en la ruta desde el App Shell
    public void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		try
        {						
            // The null check comes before the cast so that a missing key does not throw.
            if (CastHelper.GetValueOrDefault(query, "FICHAJE") != null && (bool)CastHelper.GetValueOrDefault(query, "FICHAJE"))
            {
				// The handler never reads its EventArgs, so passing null is enough here.
				btnFichaje_Clicked(btnFichaje, null);
                // Clearing the query stops the same FICHAJE flag from starting another clocking if
                // the attributes are applied again.
                query.Clear();
            }						
		}
		catch (Exception ex)
		{
		}
	}
    #endregion
}
